/*
 * When the object is enabled, sets the header text to a child's name from the user provider
 * followed by a translated suffix. If the provider returns null, the header is left as it was.
 */
namespace Calrorio.App.UI
{
	using UnityEngine;
	using Calrorio.DataConnection.LocalDb;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;


	public class AddMoreChild : MonoBehaviour
	{
		public Text childNameHeader;

		void OnEnable()
		{
			var childname = "";
			IEnumerable<Calrorio.DataConnection.Model.Child> children = DatabaseTables.userProvider.GetMyChildren();

			if (children != null)
			{
				// Each pass overwrites childname, so only the last child's name is kept. An empty
				// list gives a header with just the translated suffix.
				foreach (Calrorio.DataConnection.Model.Child child in children)
				{
					childname = child.GetName();
				}
				
				childNameHeader.text = childname + Calrorio.DataConnection.TranslationManager._GetTranslation("addchild_header3");
			}
		}
	}
}
