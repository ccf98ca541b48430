/*
 * Applies shared scroll settings (elasticity, deceleration rate, scroll sensitivity) to a list of
 * ScrollRects, and sets the global drag threshold, with optional sliders to tune these at run
 * time. When the list is empty, Start fills it from all child ScrollRects, including inactive
 * ones. Start then hooks each assigned slider, seeds the sliders from the current values and
 * applies the settings once. Each slider change stores the new value and reapplies it to the list.
 * The drag threshold instead goes straight to the current EventSystem.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calrorio.App.UI {
    public class ScrollRectSettings : MonoBehaviour
    {
        public List<ScrollRect> mScrollRects = new List<ScrollRect>();
        public RectTransform mRootTransform;

        public Slider mSliderThreshold;

        /// <summary>
        /// Replaced in Start by the current EventSystem's pixelDragThreshold, which is also the
        /// threshold slider's starting value.
        /// </summary>
        public int mDragThreshold = 5;
        public Slider mSliderElasticity;

        public float mElasticity = 0.1f;
        public Slider mSliderDeceleration;

        public float mDecelerationRate = 0.135f;
        public Slider mSliderSensitivity;

        public float mScrollSensitivity = 1f;

        void Start()
        {
            if (mRootTransform == null)
            {
                mRootTransform = GetComponent<RectTransform>();
            }

            // The children are searched only when no list was assigned; if no root RectTransform
            // can be found either, the list stays empty.
            if (mScrollRects.Count == 0 && mRootTransform != null)
            {
                mScrollRects = mRootTransform.GetComponentsInChildren<ScrollRect>(true).ToList();
            }

            if (mSliderThreshold != null)
            {
                mSliderThreshold.onValueChanged.AddListener(OnDragThresholdChanged);
            }

            if (mSliderElasticity != null)
            {
                mSliderElasticity.onValueChanged.AddListener(OnElasticityChanged);
            }

            if (mSliderDeceleration != null)
            {
                mSliderDeceleration.onValueChanged.AddListener(OnDecelerationChanged);
            }

            if (mSliderSensitivity != null)
            {
                mSliderSensitivity.onValueChanged.AddListener(OnSensitivityChanged);
            }

            mDragThreshold = EventSystem.current.pixelDragThreshold;
            if (mSliderThreshold != null)
            {
                // SetValueWithoutNotify keeps the change handlers from firing while seeding, so
                // nothing is applied until Start's final UpdateScrollRects.
                mSliderThreshold.SetValueWithoutNotify(mDragThreshold);
            }

            if (mSliderElasticity != null)
            {
                mSliderElasticity.SetValueWithoutNotify(mElasticity);
            }

            if (mSliderDeceleration != null)
            {
                mSliderDeceleration.SetValueWithoutNotify(mDecelerationRate);
            }

            if (mSliderSensitivity != null)
            {
                mSliderSensitivity.SetValueWithoutNotify(mScrollSensitivity);
            }

            UpdateScrollRects();
        }

        void OnDragThresholdChanged(float aValue)
        {
            // Slider values are truncated to int, so 7.9 becomes a 7-pixel threshold.
            mDragThreshold = (int)aValue;
            EventSystem.current.pixelDragThreshold = mDragThreshold;
        }

        void OnElasticityChanged(float aValue)
        {
            mElasticity = aValue;

            UpdateScrollRects();
        }

        void OnDecelerationChanged(float aValue)
        {
            mDecelerationRate = aValue;

            UpdateScrollRects();
        }

        void OnSensitivityChanged(float aValue)
        {
            mScrollSensitivity = aValue;

            UpdateScrollRects();
        }

        void UpdateScrollRects()
        {
            if (mScrollRects.Count == 0)
            {
                return;
            }

            foreach(ScrollRect lItem in mScrollRects)
            {
                // ScrollRects that carry a Slideshow or SimpleScrollSnap keep their own settings
                // and are skipped.
                if (lItem.GetComponent<Slideshow>() != null)
                {
                    continue;
                }
                if (lItem.GetComponent<DanielLochner.Assets.SimpleScrollSnap.SimpleScrollSnap>() != null)
                {
                    continue;
                }
                lItem.elasticity = mElasticity;
                lItem.decelerationRate = mDecelerationRate;
                lItem.scrollSensitivity = mScrollSensitivity;
            }
        }
    }
}
