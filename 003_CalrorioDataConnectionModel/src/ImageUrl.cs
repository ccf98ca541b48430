/*
 * Database item holding several URL strings for one image, one per named variant or size.
 */
using System;
namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class ImageUrl : DatabaseItem
	{
		public string original;
		public string optimal;
		public string original_xl;
		public string original_m;
		public string original_s;
		public string landscape_m;
	}
}
