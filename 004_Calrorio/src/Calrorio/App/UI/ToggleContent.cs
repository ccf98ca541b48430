/*
 * Shows or hides one content object using a show button and a hide button, and rebuilds a layout
 * after each change. OnEnable applies mStartVisible every time the object is enabled. OnDisable
 * hides the content when mResetOnDisable is set. The buttons wired in Start call the same OnShow
 * and OnHide. When mToggleButtons is on, only the button for the opposite action is visible.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class ToggleContent : MonoBehaviour
    {
        public RectTransform mLayoutTransform;
        public GameObject mContent;

        public Button mButtonShow;
        public Button mButtonHide;

        public bool mStartVisible = false;

        public bool mResetOnDisable = false;
        public bool mToggleButtons = true;

        // Start is called before the first frame update
        void Start()
        {
            mButtonShow?.onClick.AddListener(OnShow);
            mButtonHide?.onClick.AddListener(OnHide);
        }

        void OnEnable()
        {
            // Runs on every enable, so the content returns to its start state whenever the object
            // is reactivated, not only the first time.
            if (mStartVisible)
            {
                OnShow();
            }
            else
            {
                OnHide();
            }
        }

        void OnDisable()
        {
            if (mResetOnDisable)
            {
                OnHide();
            }
        }

        private void OnShow()
        {
            mContent?.SetActive(true);

            if (mLayoutTransform != null)
            {
                StartCoroutine(ERebuildLayout());
            }

            if (mToggleButtons)
            {
                mButtonShow?.gameObject.SetActive(false);
                mButtonHide?.gameObject.SetActive(true);
            }
        }

        private void OnHide()
        {
            mContent?.SetActive(false);

            if (mLayoutTransform != null)
            {
                StartCoroutine(ERebuildLayout());
            }

            if (mToggleButtons)
            {
                mButtonShow?.gameObject.SetActive(true);
                mButtonHide?.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds at the end of two consecutive frames. The second pass lets nested layouts that
        /// depend on sizes from the first pass update as well.
        /// </summary>
        private IEnumerator ERebuildLayout()
        {
            yield return new WaitForEndOfFrame();
            // The target is checked again after each wait, because it may have been destroyed in
            // the meantime.
            if (mLayoutTransform != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(mLayoutTransform);
            }

            yield return new WaitForEndOfFrame();
            if (mLayoutTransform != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(mLayoutTransform);
            }
        }
    }
}
