/*
 * Lays children out in columns of equal width, placing each one under whichever column is
 * currently shortest, and reports the tallest column as the group's height. All positioning
 * happens during the vertical input pass; the two SetLayout methods are left empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class FlexibleGrid : LayoutGroup
    {
        /// <summary>
        /// Ties go to the lowest index, because only a strictly smaller height replaces the current
        /// pick.
        /// </summary>
        private int SelectSmallestColumn(float[] cols)
        {
            int res = 0;
            for (int i = 0; i < cols.Length; i++) {
                if (cols[i] < cols[res])
                    res = i;
            }
            return res;
        }

        private float CalculateFullHeight(float[] cols)
        {
            float maxHeight = 0;

            for (int i = 0; i < cols.Length; i++) {
                if (cols[i] > maxHeight)
                    maxHeight = cols[i];
            }

            return maxHeight;
        }

        public override void CalculateLayoutInputVertical()
        {
            base.CalculateLayoutInputHorizontal();

            float width     = 0;
            float spacing   = 0;
            float[] cols    = new float[0];

            for (int i = 0; i < rectChildren.Count; i++) {
                RectTransform item = rectChildren[i];

                if (i == 0) {
                    // The first child's preferred width sets the width of every column; below 0.1,
                    // the layout stops without placing anything.
                    width = LayoutUtility.GetPreferredWidth(item);
                    if (width < 0.1f)
                        return;

                    int numCols = Mathf.FloorToInt(rectTransform.rect.width / width);

                    // Leftover width is split into equal gaps on both sides of every column. A
                    // 1000-wide container with 300-wide items gives 3 columns and gaps of 25, so
                    // the columns start at x 25, 350 and 675.
                    spacing = (rectTransform.rect.width - (width * numCols)) / (numCols + 1);

                    if (numCols <= 0)
                        return;

                    cols = new float[numCols];
                    for (int j = 0; j < numCols; j++)
                        cols[j] = 0;
                }

                int col = SelectSmallestColumn(cols);
                float height  = LayoutUtility.GetPreferredHeight(item);

                SetChildAlongAxis(item, 0, width * col + spacing * (col + 1), width);
                SetChildAlongAxis(item, 1, cols[col], height);
                cols[col] += height;
            }

            float fullHeight = CalculateFullHeight(cols);
            SetLayoutInputForAxis(fullHeight, fullHeight, -1, 1);
        }

        public override void SetLayoutHorizontal()
        {
            
        }

        public override void SetLayoutVertical()
        {
           
        }
    }
}
