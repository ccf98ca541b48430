/*
 * Shifts a UI element sideways by the screen's left or right safe-area inset, converted to UI
 * units through UIScaler's ScaleFactor. The shift is reapplied on size changes from UIScaler and
 * orientation changes from UINotchSafeOrientation.
 */
using UnityEngine;

namespace Calrorio
{
	public class UINotchSafe : MonoBehaviour
	{
		public bool leftSide = true;

		private float originalX;
		private bool originalXInited = false;

		private RectTransform rectTransform;

		void Start()
		{
			rectTransform = transform.GetComponent<RectTransform>();

			// originalX is captured once, so every shift is measured from the authored position
			// and shifts never accumulate.
			if (!originalXInited)
			{
				originalX = rectTransform.anchoredPosition.x;
				originalXInited = true;
			}

			if (UIScaler.Instance != null)
				UIScaler.Instance.EventSizeChanged += OnScreenSizeChange;

			if(UINotchSafeOrientation.mInstance != null)
				UINotchSafeOrientation.mInstance.EventOrientationChanged += OnScreenSizeChange;

			OnScreenSizeChange();
		}

		public void OnScreenSizeChange()
		{
			if (UIScaler.Instance == null)
				return;

			float left = Screen.safeArea.xMin; 
			float right = Screen.width - Screen.safeArea.xMax;

			// Pixels to UI units: an 88 px inset at ScaleFactor 0.5 becomes 176.
			left *= 1f/UIScaler.Instance.ScaleFactor ;
			right *= 1f/UIScaler.Instance.ScaleFactor ;
			Debug.Log(Screen.orientation.ToString());

			// With leftSide set, the element moves right by the left inset; otherwise it moves
			// left by the right inset.
			rectTransform.anchoredPosition = new Vector2(leftSide ? originalX + left : originalX - right, rectTransform.anchoredPosition.y);
		}

		/// <summary>
		/// Both the size and the orientation events are unsubscribed from this destroyed object.
		/// </summary>
		private void OnDestroy ()
		{
			if (UIScaler.Instance != null)
				UIScaler.Instance.EventSizeChanged -= OnScreenSizeChange;

			if (UINotchSafeOrientation.mInstance != null)
				UINotchSafeOrientation.mInstance.EventOrientationChanged -= OnScreenSizeChange;
		}
	}
}
