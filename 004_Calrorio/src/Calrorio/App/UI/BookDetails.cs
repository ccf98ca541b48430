/*
 * Sizes a book details layout to the screen aspect and records the id of the book last shown. Each
 * time the object is enabled, a coroutine looks up the parent UIScaler once and waits until the
 * end of the frame. It then picks mMinHeight when the scaler's Ratio is above 16:9 and mMaxHeight
 * otherwise, applies that size to the three containers, and forces every listed layout to rebuild.
 * On disable, the id presenter's current value is stored in LastBookViewed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
    public class BookDetails : MonoBehaviour
    {
        UIScaler mScaler;
        bool mInitialized;

        public RectTransform mContainer;
        public RectTransform mImageContainer;
        public RectTransform mDetailsContainer;
        public List<RectTransform> mLayouts = new List<RectTransform>();
        public float mMinHeight = 647;
        public float mMaxHeight = 750;

        public StringPresenter mIdPresenter;

        public string LastBookViewed { get; private set; }

        void Init()
        {
            // The guard makes the parent UIScaler lookup happen only once, however many times the
            // object is enabled.
            if (mInitialized) return;

            mInitialized = true;

            mScaler = this.gameObject.GetComponentInParent<UIScaler>();
        }

        void OnEnable()
        {
            StartCoroutine(UpdateLayouts());
        }

        void OnDisable()
        {
            if(mIdPresenter != null)
            {
                LastBookViewed = mIdPresenter.GetPropertyValue<string>();
            }
        }

        private IEnumerator UpdateLayouts()
        {
            if (!mInitialized)
            {
                Init();
            }

            // Sizing and rebuilding run at the end of the frame in which the object was enabled,
            // not inside OnEnable itself.
            yield return new WaitForEndOfFrame();

            if (mScaler != null)
            {
                // With the default fields, a Ratio of 2.0 (above 16/9 ≈ 1.7778) gives 647, and a
                // Ratio of 1.5 gives 750. Without a UIScaler the sizes are left as they are, but
                // the layouts are still rebuilt.
                float size = mScaler.Ratio > 1.7777777777f ? mMinHeight : mMaxHeight;
                // The image container becomes a square: sizeDelta takes the x and y of the scaled
                // Vector3, for example 647 by 647.
                mImageContainer.sizeDelta = size * Vector3.one;
                mDetailsContainer.sizeDelta = new Vector2(mDetailsContainer.sizeDelta.x, size);
                mContainer.sizeDelta = new Vector2(mContainer.sizeDelta.x, size);
            }

            foreach (RectTransform layout in mLayouts)
            {
                if (layout != null)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(layout);
                }
            }
        }
    }
}
