using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
	/// <summary>
	/// A list whose items carry a Toggle and a ToggleIdPresenter; gives the toggles' states by id.
	/// </summary>
	[AddComponentMenu("Presenter/Select List Presenter")]
	public class SelectListPresenter : ListPresenter
	{
		public Dictionary<string, bool> GetToggleStates()
		{
			var states = new Dictionary<string, bool>();
			foreach (Toggle toggle in GetComponentsInChildren<Toggle>(true))
			{
				ToggleIdPresenter toggleId = toggle.GetComponent<ToggleIdPresenter>();
				string id = toggleId != null ? toggleId.GetPropertyValue<string>() : null;
				if (id != null)
				{
					states[id] = toggle.isOn;
				}
			}
			return states;
		}
	}
}
