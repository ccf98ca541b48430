/*
 * On every enable, copies the presenter's float into this object's Slider. It also sets the fill
 * image's pixels-per-unit multiplier, 3.2 on mobile and 4 elsewhere.
 */
using Calrorio.DataConnection.Presenter;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class BookProgressBar : MonoBehaviour
    {
        public FloatPresenter progressPresenter;

        private void OnEnable()
        {
            Slider slider = GetComponent<Slider>();
            // If either the Slider or the presenter is missing, the method returns before anything
            // is changed, including the fill image.
            if (slider == null)
            {
                return;
            }

            if (progressPresenter == null)
            {
                return;
            }

            slider.value = progressPresenter.GetPropertyValue<float>();

            float pixelsPerUnityMult = 4f;
            if (Mobile.IsMobile())
            {
                pixelsPerUnityMult = 3.2f;
            }

            // The ?. skips the Image lookup when the slider has no fillRect assigned.
            Image fillImage = slider.fillRect?.GetComponent<Image>();
            if (fillImage != null)
            {
                fillImage.pixelsPerUnitMultiplier = pixelsPerUnityMult;
            }
        }
    }
}
