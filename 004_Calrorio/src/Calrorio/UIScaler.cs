/*
 * Scales a root UI RectTransform so a fixed reference resolution fits the screen, optionally
 * letterboxing wide screens with side panels, and maps the screen's safe area onto
 * mSafeAreaTransform's anchors. Update polls screen size, orientation and, on mobile,
 * Screen.safeArea, and refreshes whichever is stale. RefreshScreenSize sets ScaleFactor before
 * RefreshSafeArea uses it, and each raises its event for listeners such as UINotchSafe. The last
 * instance to wake becomes Instance, and the component also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
	[ExecuteInEditMode]
	public class UIScaler : MonoBehaviour
	{
		public static UIScaler Instance = null;

		public delegate void Callback();

		public Vector2 mReferenceResolution = new Vector2(2048, 1536);
		public Vector2 mScreenSize = new Vector2(2048, 1536);
		[SerializeField]
		protected RectTransform mTransform;
		public Canvas mCanvas;
		[Range(0.0f, 1.0f)]
		public float mMatchWidthOrHeight;

		public RectTransform mSafeAreaTransform;

		public GameObject mDebugTextRoot;
		public Text mDebugText;

		private Rect mSafeArea = Rect.zero;
		public bool mShowDebugText;

		public float ScaleFactor { get; private set; }
		public Vector2 Size { get { return mTransform.sizeDelta; } }
		public float Width { get { return mTransform.sizeDelta.x; } }
		public float Height { get { return mTransform.sizeDelta.y; } }
		public float Ratio { get { return mTransform.sizeDelta.x / mTransform.sizeDelta.y; } }

		public float SafeAreaLeft { get; private set; }
		public float SafeAreaRight { get; private set; }
		public float SafeAreaTop { get; private set; }
		public float SafeAreaBottom { get; private set; }

		/// <summary>
		/// Starts as AutoRotation so the first orientation reading that differs triggers a
		/// safe-area refresh.
		/// </summary>
		private ScreenOrientation mOrientation = ScreenOrientation.AutoRotation;

		public RectTransform mScalerLeft;
		public RectTransform mScalerRight;
		public bool mUseLetterBox;
		public event Callback EventSizeChanged;
		public event Callback EventSafeAreaChanged;
		
		private void Awake()
		{
			Instance = this;
			mTransform = GetComponent<RectTransform>();
		}

		private void Start()
		{
			ScreenSizeChanged();
			RefreshScreenSize();
			RefreshSafeArea();
		}

		private void Update()
		{
			if (ScreenSizeChanged())
			{
				RefreshScreenSize();
				RefreshSafeArea();
			}

			if (mOrientation != Screen.orientation)
			{
				mOrientation = Screen.orientation;
				RefreshSafeArea();
			}

			if(Application.isMobilePlatform && mSafeArea != Screen.safeArea)
			{
				mSafeArea = Screen.safeArea;
				RefreshSafeArea();
			}
		}

		private void OnDestroy()
		{
			CancelInvoke("HideDebugText");
		}

		private float GetScale(float width, float height, Vector2 scalerReferenceResolution, float scalerMatchWidthOrHeight)
		{
			// Blends the width and height ratios geometrically: 1024×768 against 2048×1536 with
			// match 0.5 gives 0.5^0.5 × 0.5^0.5 = 0.5.
			return Mathf.Pow(width / scalerReferenceResolution.x, 1f - scalerMatchWidthOrHeight) *
				   Mathf.Pow(height / scalerReferenceResolution.y, scalerMatchWidthOrHeight);
		}

		private bool ScreenSizeChanged()
		{
			return Screen.width != mScreenSize.x || Screen.height != mScreenSize.y;
		}

		private bool UseLetterBox()
		{
			return mUseLetterBox;
		}

		private void RefreshScreenSize()
		{
			float width = Screen.width;
			float height = Screen.height;

			float letterBoxScale = 1;
			if(UseLetterBox())
			{
				// Screens at 1.6:1 or wider are laid out as 1.6:1; e.g. 2560×1440 (ratio 1.78)
				// uses height 1600 and letterBoxScale 1440 / 1600 = 0.9.
				float ratio = Screen.width/(float)Screen.height;
				if(ratio >= 1.6f)
				{
					width = Screen.width;
					height = Screen.width/1.6f;
					letterBoxScale = Screen.height / height;
				}
			}

			mScreenSize = new Vector2(Screen.width, Screen.height);

			ScaleFactor = GetScale(width, height, mReferenceResolution, mMatchWidthOrHeight);
			mTransform.localScale = Vector3.one * ScaleFactor * letterBoxScale;
			// Dividing by ScaleFactor gives the size in reference units; for that 2560×1600 layout
			// with match 0, ScaleFactor 1.25 yields 2048×1280.
			mTransform.sizeDelta = new Vector2(width, height) * (1.0f / ScaleFactor);

			if(UseLetterBox())
			{
				if(mScalerLeft != null)
				{
					mScalerLeft.localScale = mTransform.localScale;
					// Each side panel takes half the leftover width in scaled units: (2560 / 1.125
					// - 2048) / 2 ≈ 114 units, about 128 px on screen.
					mScalerLeft.sizeDelta = new Vector2((Screen.width * (1 / (ScaleFactor * letterBoxScale)) - mTransform.sizeDelta.x) / 2, mTransform.sizeDelta.y);
					mScalerLeft.gameObject.SetActive(true);
				}
				if(mScalerRight != null)
				{
					mScalerRight.localScale = mTransform.localScale;
					mScalerRight.sizeDelta = new Vector2((Screen.width * (1 / (ScaleFactor * letterBoxScale)) - mTransform.sizeDelta.x) / 2, mTransform.sizeDelta.y);
					mScalerRight.gameObject.SetActive(true);
				}
			}
			else
			{
				if(mScalerLeft != null)
					mScalerLeft.gameObject.SetActive(false);
				if(mScalerRight != null)
					mScalerRight.gameObject.SetActive(false);
			}
			if(EventSizeChanged != null)
				EventSizeChanged();
		}

		/// <summary>
		/// Lets a caller inject a safe-area rect, for example on desktop, where Update never reads
		/// Screen.safeArea.
		/// </summary>
		public void SetDebugSafeArea(Rect aRect)
		{
			mSafeArea = aRect;
			RefreshScreenSize();
			RefreshSafeArea();
		}

		private void RefreshSafeArea()
		{
			// A zero rect means no safe area is known yet, and a zero screen size would divide by
			// zero.
			if (mSafeArea == Rect.zero || Screen.width <=0 || Screen.height <= 0)
				return;
			
			// Pixel rect to 0–1 anchors: on a 2436×1125 screen, a rect at (132, 63) sized
			// 2172×1062 gives min (0.054, 0.056) and max (0.946, 1).
			Vector2 anchorMin = mSafeArea.position;
			Vector2 anchorMax = mSafeArea.position + mSafeArea.size;
			anchorMin.x /= Screen.width;
			anchorMin.y /= Screen.height;
			anchorMax.x /= Screen.width;
			anchorMax.y /= Screen.height;
			
			if(anchorMin.x >= 0 && anchorMin.y >= 0 && anchorMax.x >= 0 && anchorMax.y >= 0)
			{
				if(mSafeAreaTransform != null)
				{
					mSafeAreaTransform.anchorMin = anchorMin;
					mSafeAreaTransform.anchorMax = anchorMax;
				}
				
				if(mShowDebugText)
				{
					if(mDebugText != null)
						mDebugText.text = "SafeArea size: L:" + SafeAreaLeft + ", R:" + SafeAreaRight + ", T:" + SafeAreaTop + ", B:" + SafeAreaBottom;
					if(mDebugTextRoot != null)
					{
						mDebugTextRoot.SetActive(true);
						// The debug text hides itself after 10 seconds, and OnDestroy cancels this
						// pending call.
						Invoke("HideDebugText", 10);
					}
				}
			}
			
			// Insets in UI units; e.g. the left inset is 132 px / ScaleFactor.
			SafeAreaLeft = Screen.width * anchorMin.x * (1/ScaleFactor);
			SafeAreaRight = Screen.width * (1 - anchorMax.x) * (1 / ScaleFactor);
			SafeAreaBottom = Screen.height * anchorMin.y * (1 / ScaleFactor);
			SafeAreaTop = Screen.height * (1 - anchorMax.y) * (1 / ScaleFactor);

			if(EventSafeAreaChanged != null)
				EventSafeAreaChanged();
		}

		private void HideDebugText()
		{
			if(mDebugTextRoot != null)
				mDebugTextRoot.SetActive(false);
		}
	}
}
