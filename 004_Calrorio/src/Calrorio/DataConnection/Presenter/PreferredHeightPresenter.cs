/*
 * Applies the bound float as height to the RectTransform's sizeDelta.y, keeping its width, and to
 * a LayoutElement's preferredHeight, each only if present on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {

	[AddComponentMenu("Presenter/Preferred Height Presenter")]
	public class PreferredHeightPresenter : Presenter {

		[PresenterProperty(PresenterPropertyAttribute.PropertyType.Float)]
		public PresenterPropertyProperty heightSource;
    public override void AddStateChangedAction() { }
    public override PresenterPropertyProperty GetSourceProperty() {
			return heightSource;
		}
		protected override void UIRefreshDerived() {
			
			
			RectTransform rectTransform = this.transform.GetComponent<RectTransform>();
			LayoutElement layoutElement = this.transform.GetComponent<LayoutElement>();
			if (rectTransform != null) {
				// With vertically stretched anchors, sizeDelta.y is an offset from the parent's
				// height rather than an absolute height.
				rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, GetPropertyValue<float>());
			}
			if (layoutElement != null) {
				layoutElement.preferredHeight = GetPropertyValue<float>();
			}
		}
	}
}
