/*
 * Presenter with an Empty-typed source property and no behaviour of its own: no state-changed
 * action and an empty refresh step.
 */
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	public class EmptyPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Empty)]
		public PresenterPropertyProperty emptySource;

		public override void AddStateChangedAction()
		{
			//No implementation
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return emptySource;
		}

		protected override void UIRefreshDerived()
		{
		}
	}
}
