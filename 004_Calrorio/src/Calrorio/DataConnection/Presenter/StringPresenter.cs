using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
	/// <summary>
	/// Shows a text property in the Text (or InputField) on its object; other scripts read the
	/// value through GetPropertyValue.
	/// </summary>
	[AddComponentMenu("Presenter/String Presenter")]
	public class StringPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Text)]
		public PresenterPropertyProperty stringSource;

		public override void AddStateChangedAction()
		{
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return stringSource;
		}

		protected override void UIRefreshDerived()
		{
			// Text also takes int and float values, shown as text.
			string value = GetPropertyValue<object>()?.ToString() ?? "";
			Text text = GetComponent<Text>();
			if (text != null)
			{
				text.text = value;
				return;
			}
			InputField input = GetComponent<InputField>();
			if (input != null)
			{
				input.text = value;
			}
		}
	}
}
