/*
 * Stores two serialized layouts for this object's RectTransform, one for when rewards are shown
 * and one for when they are not, and applies one of them each time the object is enabled. The two
 * capture methods read the current RectTransform into a RectTransformWrapper, and the two apply
 * methods write a stored wrapper back. OnEnable chooses between the apply methods using the bool
 * read through rewardsShownPresenter. A layout has to be captured into its field before it can be
 * applied.
 */
using System;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using UnityEngine;
using UnityEngine.UI;
using static Calrorio.App.UI.BookRewardsUIController;

namespace Calrorio.App.UI
{
    public class BookRewardsUIController : MonoBehaviour
    {
        /// <summary>
        /// Plain serializable snapshot of the RectTransform values this controller restores, so a
        /// layout can be kept with the component in the scene or prefab data.
        /// </summary>
        [Serializable]
        public class RectTransformWrapper
        {
            public Vector2 anchorMax;
            public Vector2 anchorMin;
            public Vector2 pivot;
            public Vector2 anchoredPosition;
            public Vector3 localPosition;
            public Vector3 localScale;
            public Quaternion localRotation;
            public Vector2 sizeDelta;
        }

        /// <summary>
        /// OnEnable applies this layout when the presenter's bool is true and
        /// rectTransformWithoutRewards when it is false.
        /// </summary>
        public RectTransformWrapper rectTransformWithRewards;
        public RectTransformWrapper rectTransformWithoutRewards;

        public BoolPresenter rewardsShownPresenter;

        /// <summary>
        /// Captures the current layout as the with-rewards snapshot, replacing any earlier one with
        /// a new wrapper; does nothing when the object has no RectTransform.
        /// </summary>
        public void CopyToRewardsView()
        {
            RectTransform rectTransform = transform.GetComponent<RectTransform>();

            if (rectTransform == null)
                return;

            rectTransformWithRewards = CloneRectTransform(rectTransform);
        }

        public void CopyToWithoutRewardsViewDerived()
        {
            RectTransform rectTransform = transform.GetComponent<RectTransform>();

            if (rectTransform == null)
                return;

            rectTransformWithoutRewards = CloneRectTransform(rectTransform);
        }

        public void ApplyWithRewardsView()
        {
            RectTransform rectTransform = transform.GetComponent<RectTransform>();

            if (rectTransform == null)
                return;

            CopyRectTransform(rectTransformWithRewards, rectTransform);
        }

        public void ApplyWithoutRewardsView()
        {
            RectTransform rectTransform = transform.GetComponent<RectTransform>();

            if (rectTransform == null)
                return;

            CopyRectTransform(rectTransformWithoutRewards, rectTransform);
        }

        /// <summary>
        /// Reads the live values into a snapshot; localPosition, localScale and localRotation come
        /// from the Transform of the same object.
        /// </summary>
        private void CopyRectTransform(RectTransform source, RectTransformWrapper destination)
        {
            destination.pivot = new Vector2(source.pivot.x, source.pivot.y);
            destination.anchorMax = new Vector2(source.anchorMax.x, source.anchorMax.y);
            destination.anchorMin = new Vector2(source.anchorMin.x, source.anchorMin.y);
            destination.sizeDelta = new Vector2(source.sizeDelta.x, source.sizeDelta.y);
            destination.localPosition = new Vector3(source.transform.localPosition.x, source.transform.localPosition.y, source.transform.localPosition.z);
            destination.localScale = new Vector3(source.transform.localScale.x, source.transform.localScale.y, source.transform.localScale.z);
            destination.anchoredPosition = new Vector2(source.anchoredPosition.x, source.anchoredPosition.y);
            destination.localRotation = new Quaternion(source.transform.localRotation.x, source.transform.localRotation.y, source.transform.localRotation.z, source.transform.localRotation.w);
        }

        /// <summary>
        /// Pivot, anchors and size go in first, and anchoredPosition is written after
        /// localPosition, so the stored anchoredPosition decides the final x and y while the stored
        /// localPosition only contributes z.
        /// </summary>
        private void CopyRectTransform(RectTransformWrapper source, RectTransform destination)
        {
            destination.pivot = new Vector2(source.pivot.x, source.pivot.y);
            destination.anchorMax = new Vector2(source.anchorMax.x, source.anchorMax.y);
            destination.anchorMin = new Vector2(source.anchorMin.x, source.anchorMin.y);
            destination.sizeDelta = new Vector2(source.sizeDelta.x, source.sizeDelta.y);
            destination.transform.localPosition = new Vector3(source.localPosition.x, source.localPosition.y, source.localPosition.z);
            destination.transform.localScale = new Vector3(source.localScale.x, source.localScale.y, source.localScale.z);
            destination.anchoredPosition = new Vector2(source.anchoredPosition.x, source.anchoredPosition.y);
            destination.transform.localRotation = new Quaternion(source.localRotation.x, source.localRotation.y, source.localRotation.z, source.localRotation.w);
        }

        private RectTransformWrapper CloneRectTransform(RectTransform source)
        {
            RectTransformWrapper clone = new RectTransformWrapper();
            CopyRectTransform(source, clone);
            return clone;
        }

        /// <summary>
        /// The presenter must be assigned, since it is read on every enable before any null check.
        /// </summary>
        private void OnEnable()
        {
            if (rewardsShownPresenter.GetPropertyValue<bool>())
                ApplyWithRewardsView();
            else
                ApplyWithoutRewardsView();
        }
    }

}
