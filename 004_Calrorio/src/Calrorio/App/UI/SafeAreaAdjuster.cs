/*
 * Insets a RectTransform by the UIScaler's safe-area margins on the sides chosen by the four
 * flags. Start captures the authored offsets once. Refresh runs at start and on every
 * EventSafeAreaChanged, and it always starts from those base offsets, so the margins never add up
 * across refreshes.
 */
using UnityEngine;

namespace Calrorio.App.UI
{
    public class SafeAreaAdjuster : MonoBehaviour
    {
        private RectTransform mTransform = null;

        private Vector2 mOffsetMin = Vector2.zero;
        private Vector2 mOffsetMax = Vector2.zero;

        public bool mLeft = false;
        public bool mRight = false;
        public bool mBottom = false;
        public bool mTop = false;

        private void Start()
        {
            if (UIScaler.Instance != null)
            {
                UIScaler.Instance.EventSafeAreaChanged += Refresh;
            }

            if (mTransform == null)
            {
                mTransform = GetComponent<RectTransform>();
            }

            // The base offsets are captured before the first Refresh.
            mOffsetMin = mTransform.offsetMin;
            mOffsetMax = mTransform.offsetMax;
            
            Refresh();
        }

        private void OnDestroy()
        {
            if (UIScaler.Instance != null)
            {
                UIScaler.Instance.EventSafeAreaChanged -= Refresh;
            }
        }

        private void Refresh()
        {
            Vector2 min = mOffsetMin;
            Vector2 max = mOffsetMax;

            if (mLeft)
            {
                // For example, with base offsetMin.x of 0 and SafeAreaLeft of 40, offsetMin.x
                // becomes 40.
                min.x += UIScaler.Instance.SafeAreaLeft;
            }

            if(mRight)
            {
                // Right and top margins are subtracted from offsetMax, so the edge moves inward; a
                // SafeAreaRight of 40 on a base of 0 gives -40.
                max.x -= UIScaler.Instance.SafeAreaRight;
            }

            if (mBottom)
            {
                min.y += UIScaler.Instance.SafeAreaBottom;
            }

            if (mTop)
            {
                max.y -= UIScaler.Instance.SafeAreaTop;
            }

            mTransform.offsetMin = min;
            mTransform.offsetMax = max;
        }
    }
}
