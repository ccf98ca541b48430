/*
 * Forwards pointer input on one word cell to listeners as events that carry the cell's index, and
 * can tint the cell's background to mark it. A caller sets the index with Setup and subscribes to
 * the down, enter and up events to follow a press as it moves across cells.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calrorio
{
	public class ItemWordNode : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler, IDragHandler
	{
		public delegate void Callback(int aIndex);

		public event Callback EventPointerDown;
		public event Callback EventPointerEnter;
		public event Callback EventPointerUp;

		public int	  mIndex;
		public Image  mImageBackground;

		//----------------------------------------------------------------------
		public void Setup(int aIndex)
		{
			mIndex = aIndex;
		}

		//----------------------------------------------------------------------
		public void OnPointerDown(PointerEventData eventData)
		{
			if(EventPointerDown != null)
			{
				EventPointerDown(mIndex);
			}
		}

		//----------------------------------------------------------------------
		public void OnPointerEnter(PointerEventData eventData)
		{
			// Enter is reported only while the left mouse button is held, so plain hovering over a
			// cell fires nothing.
			if(Input.GetMouseButton(0))
			if(EventPointerEnter != null)
			{
				EventPointerEnter(mIndex);
			}
		}

		//----------------------------------------------------------------------
		public void OnPointerUp(PointerEventData eventData)
		{
			if(EventPointerUp != null)
			{
				EventPointerUp(mIndex);
			}
		}

		//----------------------------------------------------------------------
		public void OnDrag(PointerEventData eventData)
		{
		}

		//----------------------------------------------------------------------
		public void SetVisible(bool aValid)
		{
			if(mImageBackground == null)
			{
				return;
			}
			
			// A valid cell gets half-transparent cyan; otherwise alpha is 0 and the background is
			// invisible.
			Color aColor = Color.cyan;
			aColor.a = aValid ? 0.5f : 0.0f;
			mImageBackground.color = aColor;
		}

		//----------------------------------------------------------------------
		public void Reset()
		{
			SetVisible( false );
		}
	}
}
