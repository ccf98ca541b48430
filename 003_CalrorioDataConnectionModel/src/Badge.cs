/*
 * Badge record with a title, icon URLs, linked book ids and an optional streak.
 */
using System;
namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class Badge:DatabaseItem
	{
		public string title;
		public ImageUrl iconUrls;
		public string[] bookIds;
		public int? streak;

	}
}
