/*
 * Moves this tab bar with a ScrollRect's content in three vertical bands set by minY and height.
 * Below minY - 2·height the bar rests at 0. From minY - height upward it tracks the content at -(y
 * + height). In the band between, it moves twice as fast as the content.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Calrorio.App.UI {
    public class LibraryTabsTop : MonoBehaviour {

        public ScrollRect scrollRect;

        public float minY;

        public float height;

        RectTransform scrollContentRectTransform;

        RectTransform tabBarRect;

        void Start() {
            tabBarRect = GetComponent<RectTransform>();

            if (scrollRect == null) {
                return;
            }

            scrollRect.onValueChanged.AddListener(OnScrollRectValueChange);

            scrollContentRectTransform = scrollRect.content.GetComponent<RectTransform>();
        }

        public void OnScrollRectValueChange(Vector2 pos) {
            if (scrollContentRectTransform == null) {
                return;
            }

            // min
            if (scrollContentRectTransform.anchoredPosition.y < minY - height * 2f) {
                tabBarRect.anchoredPosition = new Vector2(tabBarRect.anchoredPosition.x, 0);
            }

            else if (scrollContentRectTransform.anchoredPosition.y < minY - height) {
                // Example with minY 100 and height 20: content y 70 lies in the band from 60 to
                // 80, giving -(70 + 40 + (70 - 100)) = -80. At y 80 this formula and the normal
                // one both give -100.
                tabBarRect.anchoredPosition = new Vector2(tabBarRect.anchoredPosition.x,
                    -1f * (scrollContentRectTransform.anchoredPosition.y + height * 2f + (scrollContentRectTransform.anchoredPosition.y - minY)));
            }

            // normal
            else {
                tabBarRect.anchoredPosition = new Vector2(tabBarRect.anchoredPosition.x,
                    -1f * (scrollContentRectTransform.anchoredPosition.y + height));
            }

        }
    }
}
