using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
	/// <summary>
	/// Tells a slideshow whether its item is the selected one.
	/// </summary>
	[AddComponentMenu("Presenter/Slideshow Item Presenter")]
	public class SlideshowItemPresenter : Presenter
	{
		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Toggle)]
		public PresenterPropertyProperty selectedSource;

		public bool selected => GetPropertyValue<bool>();

		public override void AddStateChangedAction()
		{
		}

		public override PresenterPropertyProperty GetSourceProperty()
		{
			return selectedSource;
		}

		protected override void UIRefreshDerived()
		{
		}
	}
}
