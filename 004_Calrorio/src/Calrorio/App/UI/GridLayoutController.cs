/*
 * Each time it is enabled, chooses a constraint count of 1 or 2 for a GridLayoutGroup, then raises
 * EventUpdated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Calrorio.App.UI
{
    public class GridLayoutController : MonoBehaviour
    {
        public RectTransform mContainer;
        public GridLayoutGroup mLayout;
        public UnityEvent EventUpdated;

        void OnEnable()
        {
            if (mLayout == null)
                return;

            if (mContainer == null)
                mContainer = mLayout.GetComponent<RectTransform>();

            int elems = 0;
            foreach (Transform child in mLayout.transform)
            {
                if (child == null)
                    continue;
                if (!child.gameObject.activeSelf)
                    continue;
                if (child.GetComponent<LayoutElement>() != null && child.GetComponent<LayoutElement>().ignoreLayout)
                    continue;

                elems++;
            }

            if (elems == 0)
                return;

            // A single line of cells is kept only if its full height fits strictly inside the
            // container. For example, 4 cells of 100 with spacing 10 and padding of 20 top and
            // bottom need 470, so a 500-high container gets 1 and a 470-high one gets 2.
            if (((elems * mLayout.cellSize.y) + ((elems - 1) * mLayout.spacing.y) + mLayout.padding.top + mLayout.padding.bottom) < mContainer.rect.height)
                mLayout.constraintCount = 1;
            else
                mLayout.constraintCount = 2;

            if (EventUpdated != null)
                EventUpdated.Invoke();
        }
    }
}
