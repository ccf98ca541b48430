/*
 * When enabled, scrolls the horizontal page strip so the current page item sits as near the centre
 * of the view as the ends allow. Start caches the ScrollRect and the HorizontalLayoutGroup of its
 * content. OnEnable derives the item width from the content width, spacing and page count, then
 * turns the item's centre into a normalized scroll position.
 */
using Calrorio;
using UnityEngine;
using UnityEngine.UI;

public class PageListRect : MonoBehaviour
{
    private Book mBook = null;

    private ScrollRect scrollRect = null;
    private HorizontalLayoutGroup horizontalLayout = null;

    private void Start()
    {
        if (Book.Instance == null)
        {
            return;
        }

        scrollRect = GetComponent<ScrollRect>();
        if (scrollRect != null)
        {
            if(scrollRect.content != null)
                horizontalLayout = scrollRect.content.GetComponent<HorizontalLayoutGroup>();
                
        }

        mBook = Book.Instance;
        
    }

    /// <summary>
    /// On the first enable this runs before Start, so the cached components are still null and it
    /// returns early.
    /// </summary>
    private void OnEnable()
    {
        mBook = Book.Instance;
        if (mBook == null)
        {
            return;
        }


        if (scrollRect == null)
        {
            return;
        }

        if(scrollRect.content == null)
        {
            return;
        }

        if (horizontalLayout == null)
        {
            return;
        }

        float viewWidth = scrollRect.GetComponent<RectTransform>().rect.width;
        float contentWidth = scrollRect.content.rect.width;
        float minToMaxDif = contentWidth - viewWidth;

        float itemCount = (float)mBook.GetPageCount();

        float spacing = horizontalLayout.spacing;
        // For example, a content width of 500, spacing of 10 and 5 pages give (500 - 40) / 5 = 92.
        float itemWidth = (scrollRect.content.rect.width - spacing * (itemCount - 1)) / itemCount;

        if(itemCount <= 0)
        {
            return;
        }

        // Continuing the example with page 2 and a view of 200: 2 * 102 + 46 - 100 = 150, and 150
        // / 300 = 0.5. The clamp pins the first and last pages to the ends.
        float normalizedPos = Mathf.Clamp01((mBook.mPageIndex * (itemWidth + spacing) + itemWidth / 2 - viewWidth / 2) / minToMaxDif);

        scrollRect.horizontalNormalizedPosition = normalizedPos;
    }
}
