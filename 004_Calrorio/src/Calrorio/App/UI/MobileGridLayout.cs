/*
 * Stores two sets of GridLayoutGroup settings for the same object, one for tablet and one for
 * mobile. The CopyTo methods snapshot the grid's current settings into a new wrapper. The Apply
 * methods copy a stored wrapper back onto the grid. OnMobileRefresh rebuilds the layout once
 * MobileLayoutMain has applied the views, and all four overrides do nothing when the object has no
 * GridLayoutGroup.
 */
namespace Calrorio.App.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("Mobile Layout/Mobile Grid Layout")]
    public class MobileGridLayout : MobileOverride, IMobileRefreshEvent
    {
        /// <summary>
        /// A serializable holder for the grid fields that differ between views. cellSize is a
        /// Vector3 here but a Vector2 on the grid, so z is set to 0 when the grid's value is
        /// captured and dropped when the value is applied.
        /// </summary>
        [System.Serializable]
        public class GridLayoutWrapper
        {
            public RectOffset padding;
            public Vector3 cellSize;
            public Vector2 spacing;
            public GridLayoutGroup.Corner startCorner;
            public GridLayoutGroup.Axis startAxis;
            public TextAnchor childAlignment;
            public GridLayoutGroup.Constraint constraint;
            public int constraintCount;
        }

        public GridLayoutWrapper tablet;
        public GridLayoutWrapper mobile;

        public override void CopyToTabletViewDerived()
        {
            var grid = transform.GetComponent<GridLayoutGroup>();
            if (grid != null)
            {
                // A fresh wrapper replaces the previous tablet snapshot instead of updating it in
                // place.
                tablet = Clone(grid);
            }
        }

        public override void CopyToMobileViewDerived()
        {
            var grid = transform.GetComponent<GridLayoutGroup>();
            if (grid != null)
            {
                mobile = Clone(grid);
            }
        }

        public override void ApplyTabletViewDerived()
        {
            var grid = transform.GetComponent<GridLayoutGroup>();
            if (grid != null)
            {
                // Writes every stored tablet field onto the grid, overwriting whatever it had.
                Copy(tablet, grid);
            }
        }

        public override void ApplyMobileViewDerived()
        {
            var grid = transform.GetComponent<GridLayoutGroup>();
            if (grid != null)
            {
                Copy(mobile, grid);
            }
        }

        /// <summary>
        /// Captures the grid into a wrapper. The overload below performs the reverse copy with the
        /// same fields in the same order.
        /// </summary>
        void Copy(GridLayoutGroup source, GridLayoutWrapper destination)
        {
            destination.padding = source.padding;
            destination.cellSize = source.cellSize;
            destination.spacing = source.spacing;
            destination.startCorner = source.startCorner;
            destination.startAxis = source.startAxis;
            destination.childAlignment = source.childAlignment;
            destination.constraint = source.constraint;
            destination.constraintCount = source.constraintCount;
        }

        void Copy(GridLayoutWrapper source, GridLayoutGroup destination)
        {
            destination.padding = source.padding;
            destination.cellSize = source.cellSize;
            destination.spacing = source.spacing;
            destination.startCorner = source.startCorner;
            destination.startAxis = source.startAxis;
            destination.childAlignment = source.childAlignment;
            destination.constraint = source.constraint;
            destination.constraintCount = source.constraintCount;
        }

        /// <summary>
        /// Builds a new wrapper and fills it from the grid through the first Copy overload.
        /// </summary>
        GridLayoutWrapper Clone(GridLayoutGroup aSource)
        {
            GridLayoutWrapper r = new GridLayoutWrapper();
            Copy(aSource, r);
            return r;
        }

        /// <summary>
        /// Rebuilds this RectTransform's layout now rather than at the next layout pass, so new
        /// cell sizes and spacing show straight after a view switch.
        /// </summary>
        public void OnMobileRefresh()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        }
    }
}
