/*
 * Centres a horizontal reward scroll view on its middle book. Start looks up the ScrollRect and
 * the content's HorizontalLayoutGroup. OnEnable then combines the content width, the layout
 * spacing and a book count parsed from a string presenter into a normalized scroll position, and
 * afterwards turns on the content size fitter.
 */
namespace Calrorio.App.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using Calrorio.DataConnection;
	using Calrorio.DataConnection.Presenter;

	public class BookRewardContentPositioner : MonoBehaviour
	{
		public StringPresenter bookTotalCountPresenter;
		public ScrollRect scrollRect;
		public HorizontalLayoutGroup horizontalLayout;
		public ContentSizeFitter contentSizeFitter;

		/// <summary>
		/// If Book.Instance is null, the fields keep their inspector values. Unity calls OnEnable
		/// before Start, so the first enable also relies on those values.
		/// </summary>
		void Start()
		{
			if(Book.Instance == null)
				return;
			
			scrollRect = GetComponent<ScrollRect>();
			if(scrollRect != null && scrollRect.content != null)
			{
				horizontalLayout = scrollRect.content.GetComponent<HorizontalLayoutGroup>();
			}
		}

		void OnEnable()
		{
			if(scrollRect == null)
				return;
			if(scrollRect.content == null)
				return;
			if(horizontalLayout == null)
				return;

			var rtScrollRectWidth = scrollRect.GetComponent<RectTransform>().rect.width;
			var maxWidth = scrollRect.content.rect.width - rtScrollRectWidth;
			var bookTotalCount = float.Parse(bookTotalCountPresenter.GetPropertyValue<string>());
			var itemSpace = horizontalLayout.spacing;
			// Example: content 1000 wide, viewport 400, spacing 10 and 5 books give itemWidth
			// (1000 - 40) / 5 = 192 and maxWidth 600. The position is then (2 * 202 + 96 - 200) /
			// 600 = 0.5.
			var itemWidth = (scrollRect.content.rect.width - (itemSpace * (bookTotalCount - 1))) / bookTotalCount;

			// A count of zero or less leaves the scroll position and the fitter as they were.
			if(bookTotalCount <= 0)
				return;

			// The middle slot's centre offset minus half the viewport width, divided by the scroll
			// range and clamped to 0..1.
			scrollRect.horizontalNormalizedPosition = UnityEngine.Mathf.Clamp01((Mathf.Floor(bookTotalCount / 2) * (itemWidth + itemSpace) + itemWidth / 2 - rtScrollRectWidth / 2) / maxWidth);

			// The fitter is switched on only after the position has been set, and only when no
			// early return was taken.
			contentSizeFitter.enabled = true;
		}
	}
}
