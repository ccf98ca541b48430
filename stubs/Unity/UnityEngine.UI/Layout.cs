// Stand-in for UnityEngine.UI's layout components (layout groups, LayoutElement, fitters,
// LayoutRebuilder, LayoutUtility) and UnityEngine.UI.Extensions.FlowLayoutGroup: they hold their
// settings; automatic layout is a no-op. LayoutGroup keeps the helpers a custom group calls.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment;
        readonly List<RectTransform> mRectChildren = new List<RectTransform>();
        readonly Vector2[] layoutInput = new Vector2[2];
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => mRectChildren;
        public float preferredWidth => layoutInput[0].y;
        public float preferredHeight => layoutInput[1].y;

        /// <summary>Gathers the active children that don't ignore layout.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            mRectChildren.Clear();
            foreach (Transform c in transform)
                if (c.gameObject.activeInHierarchy && c is RectTransform r && !(c.GetComponent<LayoutElement>()?.ignoreLayout ?? false)) mRectChildren.Add(r);
        }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        /// <summary>
        /// Only the min and preferred totals are kept and the flexible total is dropped, whereas
        /// Unity also stores the flexible size for the axis.
        /// </summary>
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis) => layoutInput[axis] = new Vector2(totalMin, totalPreferred);
        /// <summary>Places the child from the top-left of this rect along the axis (0 x, 1 y) with that size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.anchorMin = rect.anchorMax = new Vector2(0, 1);
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
            var p = rect.anchoredPosition;
            p[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1 - rect.pivot.y);
            rect.anchoredPosition = p;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class ContentSizeFitter : UIBehaviour { }

    public static class LayoutRebuilder
    {
        /// <summary>No layout runs in the stand-in.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public static class LayoutUtility
    {
        /// <summary>A LayoutElement's preferred size, else a layout group's or text's, else the rect's.</summary>
        public static float GetPreferredWidth(RectTransform rect) => Preferred(rect, 0);
        public static float GetPreferredHeight(RectTransform rect) => Preferred(rect, 1);
        static float Preferred(RectTransform rect, int axis)
        {
            var le = rect.GetComponent<LayoutElement>();
            float v = le == null ? -1 : axis == 0 ? le.preferredWidth : le.preferredHeight;
            if (v >= 0) return v;
            var g = rect.GetComponent<LayoutGroup>();
            if (g != null && (axis == 0 ? g.preferredWidth : g.preferredHeight) > 0) return axis == 0 ? g.preferredWidth : g.preferredHeight;
            var t = rect.GetComponent<Text>();
            if (t != null) return axis == 0 ? t.preferredWidth : t.preferredHeight;
            // With no LayoutElement size, no group size above 0 and no Text, the rect's current
            // size is returned here, whereas Unity gives 0.
            return rect.rect.size[axis];
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    public class FlowLayoutGroup : LayoutGroup
    {
        public float SpacingX { get; set; }
        public float SpacingY { get; set; }
    }
}
