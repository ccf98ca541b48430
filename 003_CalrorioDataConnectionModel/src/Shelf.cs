/*
 * Database item grouping book ids under a title and a screen string.
 */
namespace Calrorio.DataConnection.Model
{
	public class Shelf  : DatabaseItem
	{
		public string title;
		public string[] bookIds;
		public string screen;
	}
}
