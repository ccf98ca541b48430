/*
 * Exposes a Visibility-typed source property to the presenter system; it adds no state-changed
 * action, and its own refresh step does nothing.
 */
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	[AddComponentMenu("Presenter/Bool Presenter")]
	public class BoolPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Visibility)]
		public PresenterPropertyProperty boolSource;

		public override void AddStateChangedAction()
		{
			//No implement
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return boolSource;
		}

		protected override void UIRefreshDerived()
		{
		}
	}
}
