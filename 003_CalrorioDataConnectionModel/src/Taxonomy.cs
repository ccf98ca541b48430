/*
 * Taxonomy record with optional sort positions for three screens. mDefault builds a new sample on
 * each access, with the order fields left null.
 */
using System;

namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class Taxonomy : DatabaseItem
	{
		public string title;
		public int? bookDetailsScreenOrder;
		public int? searchScreenOrder;
		public int? discoverScreenOrder;


		public static Taxonomy mDefault
		{
			get
			{
				var t = new Taxonomy
				{
					id = "01",
					title = "default Taxonomy"
				};
				return t;
			}
		}

	}

	
}
