/*
 * Auto-advancing carousel on a SimpleScrollSnap, fed by a ListPresenter. When the presenter
 * refreshes, its item objects are added as panels, and pagination indicators are trimmed or
 * created to match the item count. A timer moves to the next panel every mSwitchTime seconds
 * unless the user is dragging or selecting, and any interaction restarts the wait. The content and
 * panels can also be stretched to the viewport height whenever the surrounding UIScaler changes
 * size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DanielLochner.Assets.SimpleScrollSnap;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
	[RequireComponent(typeof(SimpleScrollSnap))]
	public class Slideshow : MonoBehaviour
	{
		public List<GameObject> mIndicators = new List<GameObject>();
		public bool mAutoSwitch = true;
		public float mSwitchTime = 5;
		private SimpleScrollSnap mScrollSnap;
		public ListPresenter mItemListPresenter;
		public bool mResizeContentOnEnable = false;
		public RectTransform mIndicatorRoot;
		public GameObject mIndicatorPrefab;
		public bool mUserOverride = false;
		/// <summary>
		/// Absolute Time.time at which the next automatic switch is due.
		/// </summary>
		private float mTimer;
		public bool mIsAvatarSlideshow = false;

		void Awake()
		{
		}

		// Use this for initialization
		void Start()
		{
			if (mItemListPresenter != null)
				mItemListPresenter.EventUIRefreshed += OnItemListRefreshed;

			if (mScrollSnap == null)
				mScrollSnap = GetComponent<SimpleScrollSnap>();

			// Selecting or changing a panel pauses auto-switching; finishing either one resumes it
			// with a full interval.
			mScrollSnap.onPanelSelecting.AddListener(OnInteractStart);
			mScrollSnap.onPanelSelected.AddListener(OnInteractEnd);
			mScrollSnap.onPanelChanging.AddListener(OnInteractStart);
			mScrollSnap.onPanelChanged.AddListener(OnInteractEnd);

			if (mResizeContentOnEnable == true)
			{
				UIScaler uiScaler = GetComponentInParent<UIScaler>();
				if (uiScaler != null)
					uiScaler.EventSizeChanged += ResizeContent;
			}
		}

		void OnEnable()
		{
			ResetAutoSwitch();

			if (mResizeContentOnEnable == true)
				ResizeContent();
		}

		// Update is called once per frame
		void Update()
		{
			if (!mAutoSwitch || mUserOverride == true)
				return;

			// Auto-switching needs at least three panels.
			if (mScrollSnap.Panels == null || mScrollSnap.Panels.Length <= 2)
				return;

			// Example: enabling at time 10 with mSwitchTime 5 gives a deadline of 15; the first
			// frame past 15 switches and sets the deadline to 20.
			if (mTimer < Time.time)
				AutoSwitch();
		}

		private void OnItemListRefreshed()
		{
			if (mScrollSnap == null)
				mScrollSnap = GetComponent<SimpleScrollSnap>();

			if (mScrollSnap == null)
				return;

			ListItemPresenter[] items = transform.GetComponentsInChildren<ListItemPresenter>(true);

			List<GameObject> deleteIndicators = new List<GameObject>();
			// Example: with 5 indicators and 3 items, indexes 3 and 4 are marked for destruction
			// and are removed from the list before they are destroyed.
			for (int index = items.Length; index < mIndicators.Count; index++)
			{
				deleteIndicators.Add(mIndicators[index]);
			}

			if (mIndicators.Count > items.Length)
				mIndicators.RemoveRange(items.Length, mIndicators.Count - items.Length);

			foreach (GameObject go in deleteIndicators)
			{
				DestroyImmediate(go);
			}

			//Avatar input, select last updated user
			int avatarIndex = -1;
			// Index of the first item whose SlideshowItemPresenter is marked selected, or -1 if
			// none is.
			for (int i = 0; i < items.Length; i++)
			{
				var itemPresenter = items[i].GetComponent<SlideshowItemPresenter>();
				if (itemPresenter != null && itemPresenter.selected)
				{
					avatarIndex = i;
					break;
				}
			}

			foreach (ListItemPresenter item in items)
			{
				// New indicators are created only while there are fewer of them than items and a
				// prefab and pagination exist; their names count from Indicator_1.
				if (mIndicators.Count < items.Length &&
					mIndicatorPrefab != null &&
					mScrollSnap.pagination != null)
				{
					GameObject newIndicator = Instantiate(mIndicatorPrefab, mIndicatorRoot, false);
					newIndicator.SetActive(true);
					newIndicator.transform.name = "Indicator_" + (mIndicators.Count + 1);

					mIndicators.Add(newIndicator);
				}

				mScrollSnap.TargetPanel = 0;

				if (avatarIndex >= 0)
				{
					if (mScrollSnap.NumberOfPanels >= avatarIndex)
						mScrollSnap.TargetPanel = avatarIndex;
				}
				else
				{
					//Set first item to highlight on add item
					mScrollSnap.TargetPanel = mIsAvatarSlideshow && mScrollSnap.NumberOfPanels >= 2 ? 1 : 0;
				}

				//Add in item
				mScrollSnap.Add(item.gameObject, mScrollSnap.NumberOfPanels);
			}
		}

		void Reset()
		{

		}

		/// <summary>
		/// Sets the content and every panel to the viewport height and leaves widths unchanged.
		/// </summary>
		void ResizeContent()
		{
			if (mScrollSnap == null)
				mScrollSnap = GetComponent<SimpleScrollSnap>();

			float viewportHeight = mScrollSnap.Viewport.rect.height;
			mScrollSnap.Content.sizeDelta = new Vector2(mScrollSnap.Content.sizeDelta.x, viewportHeight);
			if (mScrollSnap.Panels != null)
			{
				foreach (GameObject panel in mScrollSnap.Panels)
				{
					var panelRect = panel.GetComponent<RectTransform>();
					panelRect.sizeDelta = new Vector2(panelRect.sizeDelta.x, viewportHeight);
				}
			}
		}

		void ResetAutoSwitch()
		{
			mTimer = Time.time + mSwitchTime;
		}

		void OnInteractStart()
		{
			mUserOverride = true;
		}

		void OnInteractEnd()
		{
			mUserOverride = false;
			mTimer = Time.time + mSwitchTime;
		}

		public void AutoSwitch()
		{
			mTimer = Time.time + mSwitchTime;

			if (mScrollSnap != null)
				mScrollSnap.GoToNextPanel();
		}

		public void ShowNext()
		{
			ResetAutoSwitch();
			mScrollSnap.GoToNextPanel();
		}

		public void ShowPrev()
		{
			ResetAutoSwitch();
			mScrollSnap.GoToPreviousPanel();
		}
	}

}
