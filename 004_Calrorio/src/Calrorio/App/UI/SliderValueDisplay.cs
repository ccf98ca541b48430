using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    [RequireComponent(typeof(Slider))]
    public class SliderValueDisplay : MonoBehaviour
    {
        private Slider mSlider;
        public Text mTextValue;

        /// <summary>
        /// Formats with "F" plus this count, so 2 shows 1.60 and 0 shows 2.
        /// </summary>
        [Range(0, 2)] public int mDecimals = 1; // Display what float format (e.g. if 1 the value would be 1.6)

        // Start is called before the first frame update
        void Start()
        {
            mSlider = GetComponent<Slider>();
            // The listener is added before the null check, so a missing text field throws on each
            // slider change.
            mSlider.onValueChanged.AddListener(OnSliderValueChanged);

            if (mTextValue == null)
            {
                return;
            }

            mTextValue.text = mSlider.value.ToString("F" + mDecimals.ToString());
        }

        private void OnSliderValueChanged(float aValue)
        {
            mTextValue.text = mSlider.value.ToString("F" + mDecimals.ToString());
        }
    }
}
