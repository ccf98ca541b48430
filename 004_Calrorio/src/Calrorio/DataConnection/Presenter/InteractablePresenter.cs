/*
 * Sets the interactable state of a Button on the same GameObject from the bound boolean, negated
 * when inverseValue is set; without a Button the refresh does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {

	[AddComponentMenu("Presenter/Interactable Presenter")]
	public class InteractablePresenter : Presenter {

		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Interactable)]
		public PresenterPropertyProperty interactableSource;

		/// <summary>
		/// When true, a bound true disables the button and false enables it.
		/// </summary>
		public bool inverseValue = false;

		public override PresenterPropertyProperty GetSourceProperty() {
			return interactableSource;
		}
		public override void AddStateChangedAction() { }
		protected override void UIRefreshDerived() {
			Button button = this.transform.GetComponent<Button>();

			if (button != null)
				button.interactable = inverseValue ? !GetPropertyValue<bool>() : GetPropertyValue<bool>();
			
		}
	}
}
