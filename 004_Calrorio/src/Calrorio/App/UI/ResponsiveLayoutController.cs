/*
 * Arranges this object's children as a horizontal row on mobile and as a grid elsewhere by
 * swapping the layout group component. The settings come from two inspector-set wrapper classes.
 * OnEnable and OnMobileRefresh call RebuildLayoutGroup, but only while both context and this
 * object are active themselves. RebuildLayoutGroup destroys the unwanted group type, then starts a
 * coroutine that adds the wanted one. Unity does not run coroutines on inactive objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI {
    public class ResponsiveLayoutController : MonoBehaviour, IMobileRefreshEvent {
        /// <summary>
        /// Must be assigned: every rebuild path reads context.gameObject.activeSelf, and nothing is
        /// rebuilt while context is inactive.
        /// </summary>
        public GameObject context;

        /// <summary>
        /// Serializable so its fields show in the inspector; AddGridLayoutGroup copies each field
        /// onto the matching GridLayoutGroup property.
        /// </summary>
        [System.Serializable]
        public class GridLayoutWrapper {
            public RectOffset gridLayoutPadding;

            public Vector2 gridLayoutCellSize;

            public Vector2 gridLayoutSpacing;

            public GridLayoutGroup.Corner gridLayoutStartCorner;

            public GridLayoutGroup.Axis gridLayoutStartAxis;

            public TextAnchor gridLayoutChildAlignment;

            public GridLayoutGroup.Constraint gridLayoutConstraint;

            public int gridLayoutConstraintCount;
        }
        
        /// <summary>
        /// Inspector settings for the HorizontalLayoutGroup added on mobile; useChildScaleWidth and
        /// useChildScaleHeight map to childScaleWidth and childScaleHeight.
        /// </summary>
        [System.Serializable]
        public class HorizontalLayoutWrapper {
            public RectOffset horizontalLayoutPadding;

            public float spacing;

            public TextAnchor horizontalLayoutChildAlignment;

            public bool reverseArrangement;

            public bool childControlWidth;

            public bool childControlHeight;

            public bool useChildScaleWidth;

            public bool useChildScaleHeight;

            public bool childForceExpandWidth;

            public bool childForceExpandHeight;

        }

        [Header("Wrappers")]
        public GridLayoutWrapper gridLayoutProperties;

        public HorizontalLayoutWrapper horizontalLayoutProperties;

        IEnumerator AddGridLayoutGroup()
        {
            if (gameObject.GetComponent<HorizontalLayoutGroup>() != null)
            {
                Destroy(gameObject.GetComponent<HorizontalLayoutGroup>());
            }

            // Destroy takes effect only at the end of the frame, so waiting one frame lets the old
            // horizontal group go before the grid is added.
            yield return null;

            GridLayoutGroup layoutGroup = gameObject.AddComponent<GridLayoutGroup>();
            if (layoutGroup != null)
            {
                layoutGroup.padding = gridLayoutProperties.gridLayoutPadding;
                layoutGroup.cellSize = gridLayoutProperties.gridLayoutCellSize;
                layoutGroup.spacing = gridLayoutProperties.gridLayoutSpacing;
                layoutGroup.startCorner = gridLayoutProperties.gridLayoutStartCorner;
                layoutGroup.startAxis = gridLayoutProperties.gridLayoutStartAxis;
                layoutGroup.childAlignment = gridLayoutProperties.gridLayoutChildAlignment;
                layoutGroup.constraint = gridLayoutProperties.gridLayoutConstraint;
                layoutGroup.constraintCount = gridLayoutProperties.gridLayoutConstraintCount;
            }
        }

        IEnumerator AddHorizontalLayoutGroup()
        {
            if (gameObject.GetComponent<GridLayoutGroup>() != null)
            {
                Destroy(gameObject.GetComponent<GridLayoutGroup>());
            }

            // Same one-frame wait as in AddGridLayoutGroup, here so the grid group is gone before
            // the horizontal group is added.
            yield return null;

            gameObject.AddComponent<HorizontalLayoutGroup>();
            HorizontalLayoutGroup layoutGroup = gameObject.GetComponent<HorizontalLayoutGroup>();

            layoutGroup.padding = horizontalLayoutProperties.horizontalLayoutPadding;
            layoutGroup.spacing = horizontalLayoutProperties.spacing;
            layoutGroup.childAlignment = horizontalLayoutProperties.horizontalLayoutChildAlignment;
            layoutGroup.childControlHeight = horizontalLayoutProperties.childControlHeight;
            layoutGroup.childControlWidth = horizontalLayoutProperties.childControlWidth;
            layoutGroup.childForceExpandHeight = horizontalLayoutProperties.childForceExpandHeight;
            layoutGroup.childForceExpandWidth = horizontalLayoutProperties.childForceExpandWidth;
            layoutGroup.childScaleWidth = horizontalLayoutProperties.useChildScaleWidth;
            layoutGroup.childScaleHeight = horizontalLayoutProperties.useChildScaleHeight;
        }

        void RebuildLayoutGroup() {

            // Mobile.IsMobile() picks the layout: true gives a horizontal row, false gives a grid.
            if (Mobile.IsMobile())
            {
                //not use grid layout
                foreach (GridLayoutGroup gdl in gameObject.GetComponents<GridLayoutGroup>())
                {
                    Destroy(gdl);
                }

                if (context.gameObject.activeSelf && gameObject.activeSelf)
                {
                    StartCoroutine(AddHorizontalLayoutGroup());
                }
                
            }
            else
            {
                //use grid layout
                foreach (HorizontalLayoutGroup hdl in gameObject.GetComponents<HorizontalLayoutGroup>())
                {
                    Destroy(hdl);
                }

                if (context.gameObject.activeSelf && gameObject.activeSelf)
                {
                    StartCoroutine(AddGridLayoutGroup());
                }
            }
        }

        void OnEnable() {
            // OnEnable runs when this object becomes active, but context may still be inactive; in
            // that case no layout is rebuilt.
            if (context.gameObject.activeSelf && gameObject.activeSelf)
            {
                RebuildLayoutGroup();
            }
        }

        public void OnMobileRefresh()
        {
            if (context.gameObject.activeSelf && gameObject.activeSelf)
            {
                RebuildLayoutGroup();
            }
        }
    }
}
