/*
 * Shows or hides objects depending on whether the UIScaler's Ratio lies inside mVisibilityMinMax,
 * checking at start and on every size change. Inside the range, mTargetTrue becomes active, or
 * this object if no target is set; mTargetFalse gets the opposite state.
 */
using UnityEngine;

namespace Calrorio.App.UI
{
    public class ScreenRatioVisibility : MonoBehaviour
    {
        private UIScaler mScaler = null;

        /// <summary>
        /// x is the inclusive minimum and y the inclusive maximum; with (0, 10), a ratio of 1.5
        /// counts as inside.
        /// </summary>
        public Vector2 mVisibilityMinMax = new Vector2(0, 10);

        public GameObject mTargetTrue = null;
        public GameObject mTargetFalse = null;

        private void Start()
        {
            mScaler = UIScaler.Instance;

            // Without a scaler, nothing subscribes and the objects keep their authored state.
            if(mScaler == null)
            {
                return;
            }

            mScaler.EventSizeChanged += OnScreenChanged;
            OnScreenChanged();
        }

        private void OnDestroy()
        {
            if (mScaler != null)
            {
                mScaler.EventSizeChanged -= OnScreenChanged;
            }
        }

        private void OnScreenChanged()
        {
            float ratio = mScaler.Ratio;

            if (mTargetTrue != null)
            {
                mTargetTrue.SetActive(ratio >= mVisibilityMinMax.x && ratio <= mVisibilityMinMax.y);
            }
        
            else
            {
                this.gameObject.SetActive(ratio >= mVisibilityMinMax.x && ratio <= mVisibilityMinMax.y);
            }

            if (mTargetFalse != null)
            {
                mTargetFalse.SetActive(ratio < mVisibilityMinMax.x || ratio > mVisibilityMinMax.y);
            }
        }
    }
}
