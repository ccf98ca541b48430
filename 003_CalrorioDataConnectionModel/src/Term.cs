/*
 * Database item naming a term, its taxonomy id and its image URLs.
 */
using System;
namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class Term : DatabaseItem
	{
		public string title;
		public string taxonomyId;
		public ImageUrl imageUrls;

	}
}
