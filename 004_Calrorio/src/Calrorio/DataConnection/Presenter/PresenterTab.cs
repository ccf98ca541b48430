/*
 * Marks a tab; PresenterScreen writes this tab's position in presenterTabs into index.
 */
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	public class PresenterTab : MonoBehaviour
	{
		public int index = 0;
	}
}
