/*
 * Selects the Dropdown option whose text equals the bound string. Every match is assigned, so the
 * last matching option wins, and no match selects index 0. OnEnable runs it again so a dropdown
 * that is shown again shows the current value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
	[AddComponentMenu("Presenter/Dropdown Presenter")]
	public class DropdownPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Text)]
		public PresenterPropertyProperty textSource;

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return textSource;
		}

		public override void AddStateChangedAction()
		{
		}

		protected override void UIRefreshDerived()
		{
			Dropdown dropdownComponent = transform.GetComponent<Dropdown>();

			if (dropdownComponent == null)
			{
				return;
			}

			string dropdownValue = this.GetPropertyValue<string>();

			bool valueAssigned = false;

			for (int i = 0; i < dropdownComponent.options.Count; i++)
			{
				if (dropdownComponent.options[i].text == dropdownValue)
				{
					dropdownComponent.value = i;
					valueAssigned = true;
				}
			}

			if (!valueAssigned)
			{
				dropdownComponent.value = 0;
			}
		}

		private void OnEnable()
		{
			UIRefreshDerived();
		}
	}
}
