/*
 * Waits for a mobile refresh event, then on the next Update rebuilds this object's layout and sets
 * its Image's pixels-per-unit multiplier by device type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI {
    public class LevelSelectorLayout : MonoBehaviour, IMobileRefreshEvent {

        //the images scale value on mobile
        public float imPPUMMobile = 1f;

        //the images scale value on tablet
        public float imPPUMTablet = 1f;

        private Image image;
        
        /// <summary>
        /// Starts true, so nothing rebuilds until OnMobileRefresh clears it, and several refresh
        /// calls in one frame cause only one rebuild.
        /// </summary>
        private bool refreshed = true;

        private void Awake() {
            image = GetComponent<Image>();
        }
        public void OnMobileRefresh() {
            refreshed = false;
        }
        private void Update() {
            if (!refreshed) {
                LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
                // A missing Image skips only the multiplier, because the layout rebuild has
                // already run.
                if(image != null) {
                    image.pixelsPerUnitMultiplier = Mobile.IsMobile() ? imPPUMMobile : imPPUMTablet;
                }
                refreshed = true;
            }
        }

        
    }
}
