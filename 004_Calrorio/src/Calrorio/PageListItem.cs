/*
 * One numbered button in a page strip. Setup gives it a zero-based page index shown one-based, a
 * click raises EventClicked with that index, and OnPageLoaded marks the loaded page as active and
 * unclickable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
	public class PageListItem : MonoBehaviour
	{
		public delegate void Callback(int aValue);

		public Button mButton;
		public Text mText;
		public GameObject mImageActive;

		public RectTransform mBorderLeft;
		public RectTransform mBorderRight;
		public bool mIsInteractable = true;

		public int mPageIndex;

		public event Callback EventClicked;

		public void Setup(int aIndex, bool aInteractable = true)
		{
			mPageIndex = aIndex;

			mText.text = (mPageIndex + 1).ToString();
			// mIsInteractable keeps the Setup choice so OnPageLoaded re-enables only items that
			// were clickable to begin with.
			mButton.interactable = mIsInteractable = aInteractable;

			mButton.onClick.AddListener(OnClick);
		}

		public void SetFirst()
		{
			if(mBorderLeft != null)
				mBorderLeft.sizeDelta = new Vector2(2, mBorderLeft.sizeDelta.y);
		}

		public void SetLast()
		{
			if(mBorderRight != null)
				mBorderRight.sizeDelta = new Vector2(2, mBorderRight.sizeDelta.y);
		}

		public void OnPageLoaded(int aIndex)
		{
			mButton.interactable = mPageIndex != aIndex && mIsInteractable;
			mImageActive.SetActive(mPageIndex == aIndex);
		}

		public void OnClick()
		{
			EventClicked?.Invoke(mPageIndex); // ?. = if not null
		}
	}
}
