/*
 * Turns a button into a scroll arrow for a ScrollRect. Each frame, Update enables it only when the
 * content is larger than the viewport along its axis and the view is not already at that end. A
 * click sets the scroll velocity toward mDirection. Relational operators bind before !=, so each
 * test reads as (condition) != current state, and the button is written only when the two differ.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
	[RequireComponent(typeof(Button))]
	public class ScrollRectButton : MonoBehaviour
	{
		public enum Direction
		{
			Left,
			Right,
			Up,
			Down
		};
		
		public bool mIsEnabled = true;
		public float mSpeed = 100.0f;
		Button mButton;
		
		public ScrollRect mScrollRect;

		public Direction mDirection;
		
		// Use this for initialization
		void Start ()
		{
			mButton = GetComponent<Button>();
			if(mButton != null)
				mButton.onClick.AddListener(OnButtonClicked);
		}
		
		// Update is called once per frame
		void Update ()
		{
			if(mScrollRect != null && mScrollRect.viewport != null && mScrollRect.content != null)
			{
				if(mDirection == Direction.Left || mDirection == Direction.Right)
				{
					// Horizontal arrows compare widths and vertical ones compare heights; e.g. a
					// viewport 800 wide with content 1200 wide keeps the button enabled.
					if(mIsEnabled != mScrollRect.viewport.sizeDelta.x < mScrollRect.content.sizeDelta.x)
					{
						mIsEnabled = mScrollRect.viewport.sizeDelta.x < mScrollRect.content.sizeDelta.x;
						mButton.interactable = mIsEnabled;
					}
				}
				else
				{
					if(mIsEnabled != mScrollRect.viewport.sizeDelta.y < mScrollRect.content.sizeDelta.y)
					{
						mIsEnabled = mScrollRect.viewport.sizeDelta.y < mScrollRect.content.sizeDelta.y;
						mButton.interactable = mIsEnabled;
					}
				}
			}
			
			if(!mIsEnabled)
				return;
			
			switch (mDirection)
			{
				case Direction.Left :
					// A normalized position of 0 is the left or bottom end, so Left and Down grey
					// out at 0 and Right and Up grey out at 1.
					if (mScrollRect.horizontalNormalizedPosition > 0 != mButton.interactable)
					{
						mButton.interactable = mScrollRect.horizontalNormalizedPosition > 0;
					}
					break;

				case Direction.Right:
					if (mScrollRect.horizontalNormalizedPosition < 1 != mButton.interactable)
					{
						mButton.interactable = mScrollRect.horizontalNormalizedPosition < 1;
					}
					break;

				case Direction.Up:
					if (mScrollRect.verticalNormalizedPosition < 1 != mButton.interactable)
					{
						mButton.interactable = mScrollRect.verticalNormalizedPosition < 1;
					}
					break;

				case Direction.Down:
					if (mScrollRect.verticalNormalizedPosition > 0 != mButton.interactable)
					{
						mButton.interactable = mScrollRect.verticalNormalizedPosition > 0;
					}
					break;
			}
		}
		
		private void OnButtonClicked()
		{
			Vector2 momentum = mScrollRect.velocity;
			switch (mDirection)
			{
				case Direction.Left :
					if(mScrollRect.horizontalNormalizedPosition <= 0)
						return;
					// Velocity is added opposite to the arrow: Left pushes the content rightward
					// (+x) to bring its left side into view.
					momentum += new Vector2(mSpeed, 0);
					break;

				case Direction.Right:
					if(mScrollRect.horizontalNormalizedPosition >= 1)
						return;
					momentum += new Vector2(-mSpeed, 0);
					break;

				case Direction.Up:
					if(mScrollRect.verticalNormalizedPosition >= 1)
						return;
					momentum += new Vector2(0, -mSpeed);
					break;

				case Direction.Down:
					if(mScrollRect.verticalNormalizedPosition <= 0)
						return;
					momentum += new Vector2(0, mSpeed);
					break;
			}
			
			// Both axes are capped at mSpeed; e.g. a velocity of (30, 0) plus Left's 100 gives
			// 130, which is clamped to 100.
			momentum.x = Mathf.Clamp(momentum.x, -mSpeed, mSpeed);
			momentum.y = Mathf.Clamp(momentum.y, -mSpeed, mSpeed);
			mScrollRect.StopMovement();
			mScrollRect.velocity = momentum;
			
		}
	}
}
