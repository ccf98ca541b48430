/*
 * Database item with a question, its answer and a category string.
 */
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
	public class Faq : DatabaseItem
	{
		public string question;
		public string answer;
		public string category;
	}
}
