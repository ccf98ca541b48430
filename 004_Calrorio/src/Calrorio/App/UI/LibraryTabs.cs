/*
 * Makes this tab bar follow a ScrollRect's content vertically, listening to the scroll event from
 * Start onward. The bar's y is the negated sum of content y and padding. Once content y drops
 * below minY - padding, the bar is held at -minY.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class LibraryTabs : MonoBehaviour
    {

        public ScrollRect scrollRect;

        public float minY;

        public float padding;

        RectTransform scrollContentRectTransform;

        RectTransform rt;

        void Start()
        {
            rt = GetComponent<RectTransform>();

            if (scrollRect == null)
            {
                return;
            }

            scrollRect.onValueChanged.AddListener(OnScrollRectValueChange);

            scrollContentRectTransform = scrollRect.content.GetComponent<RectTransform>();
        }

        public void OnScrollRectValueChange(Vector2 pos)
        {
            if (scrollContentRectTransform == null)
            {
                return;
            }

            // Example with minY 100 and padding 20: content y 50 is below 80, so the bar sits at
            // -100. Content y 150 puts it at -170.
            if (scrollContentRectTransform.anchoredPosition.y < minY - padding)
            {
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -1f * (minY));
                return;
            }

            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -1f * (scrollContentRectTransform.anchoredPosition.y + padding));

        }
    }
}
