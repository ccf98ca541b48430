/*
 * A ScrollRect that, while CanResize is set, grows its own height on upward drags up to maxHeight.
 * On downward drags while scrolled to the top, it shrinks back toward its initial height.
 * Otherwise drags scroll as usual.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio
{
	public class ScrollingExpandable : ScrollRect
	{
		[SerializeField] public float mPadding = 20;

		public bool CanResize { get; set; }

		private RectTransform mRectTransform;
		private float initialHeight;
		private float maxHeight;

		protected override void Start()
		{
			base.Start();
			mRectTransform = GetComponent<RectTransform>();
			initialHeight = mRectTransform.rect.height;
			var parent = mRectTransform.parent.GetComponent<RectTransform>();
			float parentPosition = mRectTransform.localPosition.y + parent.rect.height / 2;
			// Room from this rect's bottom edge to the parent's top, less mPadding: parent 1000
			// high, local y -300 and height 200 give 1000 - 200 + 100 - 20 = 880.
			maxHeight = parent.rect.height - parentPosition + initialHeight / 2 - mPadding;
		}

		public override void OnDrag(PointerEventData eventData)
		{
			var deltaY = eventData.delta.y;
			var contentHeight = content.sizeDelta.y;
			var viewportHeight = mRectTransform.rect.height;
			
			if (deltaY > 0.0f)
			{
				if (CanResize && contentHeight > viewportHeight && maxHeight > viewportHeight)
				{
					// Moving up by half the growth keeps the bottom edge in place when the pivot
					// is centred.
					mRectTransform.localPosition += new Vector3(0.0f, deltaY / 2);
					mRectTransform.sizeDelta += new Vector2(0.0f, deltaY);
				}
				else 
				{
					base.OnDrag(eventData);
				}
			}
			if (deltaY < 0.0f)
			{
				if (CanResize && initialHeight < viewportHeight && verticalNormalizedPosition >= 1)
				{
					mRectTransform.localPosition += new Vector3(0.0f, deltaY / 2);
					mRectTransform.sizeDelta += new Vector2(0.0f, deltaY);
				}
				else
					base.OnDrag(eventData);   
			}
		}
	}
}
