/*
 * Each time the object is enabled, scrolls its ScrollRect back to the set normalized positions,
 * only on axes that ScrollRect allows. The defaults 0 and 1 mean the left edge and the top.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI {
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectReset : MonoBehaviour
    {
        ScrollRect mScrollRect;

        public float mDefautHorizontalPos = 0;
        public float mDefaultVerticalPos = 1;

        void OnEnable()
        {
            if (mScrollRect == null)
            {
                mScrollRect = GetComponent<ScrollRect>();
            }

            if (mScrollRect.horizontal)
            {
                mScrollRect.horizontalNormalizedPosition = mDefautHorizontalPos;
            }

            if (mScrollRect.vertical)
            {
                mScrollRect.verticalNormalizedPosition = mDefaultVerticalPos;
            }

        }
    }
}
