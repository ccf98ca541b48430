using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	/// <summary>
	/// Holds the id of the item its Toggle stands for; the toggle controllers read it.
	/// </summary>
	[AddComponentMenu("Presenter/Toggle Id Presenter")]
	public class ToggleIdPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Text)]
		public PresenterPropertyProperty idSource;

		public override void AddStateChangedAction()
		{
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return idSource;
		}

		protected override void UIRefreshDerived()
		{
		}
	}
}
