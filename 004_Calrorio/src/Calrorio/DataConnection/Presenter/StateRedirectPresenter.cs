using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	/// <summary>
	/// Opens the screen listed for the state its query gives: redirectScreens[state]. An empty
	/// entry, or a state outside the list, stays on the current screen.
	/// </summary>
	[AddComponentMenu("Presenter/State Redirect Presenter")]
	public class StateRedirectPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.RedirectState)]
		public PresenterPropertyProperty stateSource;

		public List<string> redirectScreens = new List<string>();

		public override void AddStateChangedAction()
		{
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return stateSource;
		}

		protected override void UIRefreshDerived()
		{
			int state = GetPropertyValue<int>();
			if (redirectScreens == null || state < 0 || state >= redirectScreens.Count) return;
			if (string.IsNullOrEmpty(redirectScreens[state])) return;
			PresenterNavigator._OpenScreen(redirectScreens[state]);
		}
	}
}
