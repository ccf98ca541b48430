/*
 * Database item holding a single set of image URLs for an avatar.
 */
using System;
namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class Avatar : DatabaseItem
	{
		public ImageUrl mediaUrls;
	}
}
