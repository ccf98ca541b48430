/*
 * On each refresh, reads a Color from the bound source property and applies it to the Image on the
 * same GameObject; without an Image, the refresh does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
	[AddComponentMenu("Presenter/Color Presenter")]
	public class ColorPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Color)]
		public PresenterPropertyProperty colorSource;
		public bool inverseValue = false;

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return colorSource;
		}

		public override void AddStateChangedAction()
		{
		}

		protected override void UIRefreshDerived()
		{
			Image img = GetComponent<Image>();

			if (img != null)
			{
				img.color = this.GetPropertyValue<Color>();
			}
		}
	}
}
