/*
 * On each refresh, copies the bound value, read as a float, into the fillAmount of the Image on
 * the same GameObject; without an Image the refresh does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {

    [AddComponentMenu("Presenter/Image Fill Amount Presenter")]
    public class ImageFillAmountPresenter : Presenter {

        [PresenterProperty(PresenterPropertyAttribute.PropertyType.Text)]
        public PresenterPropertyProperty floatSource;
        public override void AddStateChangedAction() { }
        public override PresenterPropertyProperty GetSourceProperty() {
            return floatSource;
        }
        protected override void UIRefreshDerived() {
            Image image = GetComponent<Image>();
            if (image != null) {
                // Unity clamps fillAmount to 0..1, so values outside that range show as empty or
                // full.
                image.fillAmount = GetPropertyValue<float>();
            }
            
        }
    }
}
