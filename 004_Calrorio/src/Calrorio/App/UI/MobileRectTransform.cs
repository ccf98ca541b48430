/*
 * Keeps tablet and mobile snapshots of a RectTransform's anchors, pivot, size, position, scale and
 * rotation, and writes one back when a view is applied. Capturing builds a new wrapper from the
 * current RectTransform, and applying copies the wrapper's fields onto it in a fixed order. All
 * four overrides skip objects without a RectTransform.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;

    [AddComponentMenu("Mobile Layout/Mobile RectTransform")]
    public class MobileRectTransform : MobileOverride
    {
        /// <summary>
        /// Serializable per-view copy of the RectTransform values. localPosition is kept as a
        /// Vector3 so that the z depth survives, which anchoredPosition alone would not keep.
        /// </summary>
        [System.Serializable]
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

        public RectTransformWrapper tabletRectTransform;
        public RectTransformWrapper mobileRectTransform;

        /// <summary>
        /// Replaces the tablet snapshot with a new wrapper built from the current RectTransform.
        /// </summary>
        public override void CopyToTabletViewDerived()
        {
            var rt = GetComponent<RectTransform>();
            if (rt == null)
                return;
            tabletRectTransform = CloneRectTransform(rt);
        }

        /// <summary>
        /// Same as the tablet capture, but stored in mobileRectTransform.
        /// </summary>
        public override void CopyToMobileViewDerived()
        {
            var rt = GetComponent<RectTransform>();
            if (rt == null)
                return;
            mobileRectTransform = CloneRectTransform(rt);
        }

        /// <summary>
        /// Writes the stored tablet snapshot onto the RectTransform, overwriting all eight values.
        /// </summary>
        public override void ApplyTabletViewDerived()
        {
            var rt = GetComponent<RectTransform>();
            if (rt == null)
                return;
            CopyRectTransform(tabletRectTransform, rt);
        }

        public override void ApplyMobileViewDerived()
        {
            var rt = GetComponent<RectTransform>();
            if (rt == null)
                return;
            CopyRectTransform(mobileRectTransform, rt);
        }

        /// <summary>
        /// Reads each value into the wrapper by rebuilding it from its components. Vectors and the
        /// quaternion are structs, so the wrapper holds independent values.
        /// </summary>
        void CopyRectTransform(RectTransform source, RectTransformWrapper destination)
        {
            destination.pivot = new Vector2(source.pivot.x, source.pivot.y);
            destination.anchorMax = new Vector2(source.anchorMax.x, source.anchorMax.y);
            destination.anchorMin = new Vector2(source.anchorMin.x, source.anchorMin.y);
            destination.sizeDelta = new Vector2(source.sizeDelta.x, source.sizeDelta.y);
            destination.localPosition = new Vector3(source.localPosition.x, source.localPosition.y, source.localPosition.z);
            destination.localScale = new Vector3(source.localScale.x, source.localScale.y, source.localScale.z);
            destination.anchoredPosition = new Vector2(source.anchoredPosition.x, source.anchoredPosition.y);
            destination.localRotation = new Quaternion(source.localRotation.x, source.localRotation.y, source.localRotation.z, source.localRotation.w);
        }

        /// <summary>
        /// The order matters. Anchors and pivot are set before the positions, and anchoredPosition
        /// is written after localPosition. It therefore decides the final x and y relative to the
        /// anchors just set, while localPosition supplies the z.
        /// </summary>
        void CopyRectTransform(RectTransformWrapper source, RectTransform destination)
        {
            destination.pivot = new Vector2(source.pivot.x, source.pivot.y);
            destination.anchorMax = new Vector2(source.anchorMax.x, source.anchorMax.y);
            destination.anchorMin = new Vector2(source.anchorMin.x, source.anchorMin.y);
            destination.sizeDelta = new Vector2(source.sizeDelta.x, source.sizeDelta.y);
            destination.localPosition = new Vector3(source.localPosition.x, source.localPosition.y, source.localPosition.z);
            // Scale is written between the two position assignments. It does not depend on either
            // of them.
            destination.localScale = new Vector3(source.localScale.x, source.localScale.y, source.localScale.z);
            destination.anchoredPosition = new Vector2(source.anchoredPosition.x, source.anchoredPosition.y);
            destination.localRotation = new Quaternion(source.localRotation.x, source.localRotation.y, source.localRotation.z, source.localRotation.w);
        }

        /// <summary>
        /// Builds a new wrapper and fills it through the first CopyRectTransform overload.
        /// </summary>
        RectTransformWrapper CloneRectTransform(RectTransform source)
        {
            RectTransformWrapper r = new RectTransformWrapper();
            CopyRectTransform(source, r);
            return r;
        }
    }
}
