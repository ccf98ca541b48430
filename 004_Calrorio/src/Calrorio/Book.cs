/*
 * Loads a book from a directory, registers its resources, and moves through its pages with a
 * BookWrapper that builds each page. Load reads book.xml and resources.xml, then OnDataLoaded
 * starts reading progress and loads the first page. LoadPage sets mIsLoadingPage, and Update polls
 * until both page and wrapper report loaded, when OnPageLoaded applies the narration and highlight
 * settings and plays. A finished page advances when TurnPage is on, and leaving the last page
 * calls BookEnd, which sends the reading statistics once. Navigation and playback calls are
 * ignored while a page is loading.
 */
using System.IO;
using System.Linq;
using UnityEngine;

namespace Calrorio
{
	public class Book : MonoBehaviour
	{
		public delegate void Callback();
		public delegate void IntCallback(int aValue);
		public delegate void BoolCallback(bool aValue);

		/// <summary>
		/// Set in Awake, so the last Book to awaken is the one returned.
		/// </summary>
		public static Book Instance;

		public Xml.Book mCurrentBook;

		public RectTransform mPageRoot;
		public GameObject mPagePrefab;

		public Page mCurrentPage;
		public BookWrapper mBookWrapper;

		public bool mIsLoadingPage;
		/// <summary>
		/// Holds the start page from Load until OnDataLoaded passes it to LoadPage.
		/// </summary>
		protected int mLoadIndex;
		public int mPageIndex;

		private float mDefaultWidth = 2048.0f;
		private float mMinHeight = 1152.0f;

		public int mMaxFreePageCount = 3;

		public event Callback EventDataLoaded;
		public event IntCallback EventPageLoading;
		public event IntCallback EventPageLoaded;
		public event Callback EventReset;
		public event Callback EventPaused;
		public event Callback EventResumed;
		public event BoolCallback EventBookEnded;

		public bool mResetOnEndEvent = false;

		/// <summary>
		/// Set by OnDataLoaded and cleared by ClearBookData; BookEnd sends statistics only while it
		/// is set.
		/// </summary>
		public bool mDataLoaded = false;
		/// <summary>Set once the reading loaded last has ended (its session sent).</summary>
		protected bool mEnded;

		public bool Finished { get { return mBookProgress.Finished; } }
		BookProgress mBookProgress = new BookProgress();
		
		public bool IsHiglightingEnabled{ get { return BookSettings.TextHighlight; } }
		public bool IsNarrationEnabled{ get { return BookSettings.Narration; } }

		public Page CurrentPage
		{
			get
			{
				return mCurrentPage;
			}
		}
		public bool IsPlaying
		{
			get
			{
				return (mCurrentPage == null) ? false : mCurrentPage.IsPlaying;
			}
		}
		public bool IsPaused
		{
			get
			{
				return (mCurrentPage == null) ? false : mCurrentPage.IsPaused;
			}
		}

		public float PageScale { get; private set;}
		public string BookID { get; private set;}


		#region Voice recording 

		public bool CanUseVoice {
			get {
				// True when at least one microphone exists; MicrophoneID then names the first
				// device, and is an empty string otherwise.
				return Microphone.devices.Length > 0 ;
			}
		}

		public string MicrophoneID {
			get {
				return CanUseVoice ? Microphone.devices [0] : "";
			}
		}

		#endregion
		
        protected virtual void Awake()
		{
			Instance = this;

			UpdatePageScale();
		}

		protected virtual void Start()
		{
			// Recomputes the page scale each time the UIScaler reports a new size; without a
			// UIScaler the scale set in Awake stays.
			if (UIScaler.Instance != null) 
			{
				UIScaler.Instance.EventSizeChanged += UpdatePageScale;
			}
		}

		/// <summary>
		/// Example: Round(0.7619, 2) gives 76.19, rounded to 76, divided back to 0.76.
		/// </summary>
		float Round(float value, int digits)
		{
			float mult = Mathf.Pow(10.0f, (float)digits);
			return Mathf.Round(value * mult) / mult;
		}
		protected virtual void Update()
		{
			if(mIsLoadingPage)
			{
				if(mCurrentPage == null)
				{
					Debug.LogError("Book.Update(): Current Page is null WHILE LOADING!");
					// The flag is cleared first because ShowNextPage returns at once while it is
					// set; stepping the index back makes ShowNextPage load the same page again,
					// for example index 3 goes to 2, then LoadPage(3). The first and last pages
					// fall back to a full Reset instead.
					if(mPageIndex != 0 && mPageIndex != mCurrentBook.pages.Count-1)
					{
						mIsLoadingPage = false;
						mPageIndex--;
						ShowNextPage();
					}
					else
					{
						Reset();
					}
					return;
				}
				// Both the page and the wrapper must be ready; until then the book stays in the
				// loading state and navigation stays blocked.
				if(mCurrentPage.IsLoaded && mBookWrapper.IsLoaded)
				{
					OnPageLoaded();
				}
			}
		}

		#region Data interactions

		
		public void Reset()
		{
			mPageIndex = 0;
			mIsLoadingPage = false;
			if(mCurrentPage != null)
			{
				mCurrentPage.Reset();
			}
			// The page object is destroyed before book data and unused assets are released, and
			// EventReset fires last, so handlers see the cleared state.
			if(mCurrentPage != null)
			{
				GameObject.Destroy(mCurrentPage.gameObject);
			}
			mCurrentPage = null;

            ClearBookData();
            Resources.UnloadUnusedAssets();

			if(EventReset != null)
			{
				EventReset();
			}
        }

		public BookReadingData GetReadData()
		{
			BookReadingData data = mBookProgress.GetReadingData();
			data.bookId = BookID;
			return data;
		}

		#endregion

        #region Loading Interaction
        /// <summary>
        /// Fits a 2048-wide page into the screen aspect. Example: at 4:3, aspect 0.75 gives height
        /// 1536, at least 1152, so the scale stays 1. At 21:9, aspect about 0.4286 gives 877.7,
        /// below 1152, so scale = 2048 / (1152 / 0.4286) ≈ 0.76.
        /// </summary>
        public virtual void UpdatePageScale()
        {
            // Aspect is height over width; the UIScaler's screen size takes precedence over the
            // real screen when present.
            float aspect = (float)Screen.height / (float)Screen.width;
            if (UIScaler.Instance != null)
            {
                aspect = UIScaler.Instance.mScreenSize.y / UIScaler.Instance.mScreenSize.x;
            }

            float defaultHeight = mDefaultWidth * aspect;

            float scale = 1;
            if (defaultHeight < mMinHeight)
            {
                scale = mDefaultWidth / (mMinHeight / aspect);

            }
            // The margin uses the unrounded scale, while the root's localScale uses the rounded
            // PageScale.
            float anchorMargin = 1 - scale;
            PageScale = Round(scale, 2);
            mPageRoot.localScale = Vector3.one * PageScale;
            // Anchors widen by 1 - scale on each side so the scaled-down root still fills the
            // screen.
            mPageRoot.anchorMin = new Vector2(-anchorMargin, -anchorMargin);
            mPageRoot.anchorMax = new Vector2(1 + anchorMargin, 1 + anchorMargin);

            // The wrapper gets the unrounded scale and the unclamped height from the aspect.
            mBookWrapper.Init(mPagePrefab, mDefaultWidth, defaultHeight, scale);
        }

		
		/// <summary>
		/// Both XML files must exist; a missing one is logged and Load returns without loading a
		/// page or raising events, although a missing resources.xml comes after mCurrentBook and
		/// BookID have already been replaced.
		/// </summary>
		public virtual void Load(string aDirectory, string alternativeBookId = null, int startPageNumber = 0)
		{
            string t_BookFilePath = System.IO.Path.Combine(aDirectory, "book.xml");
            
			if (!File.Exists(t_BookFilePath))
			{
				if (Log.Instance != null)
				{
					Log.Instance.AddEntry("Book.Load: file doesn't exist!", t_BookFilePath);
				}
				Debug.LogError("File doesnt exist: " + t_BookFilePath);
				return;
			}

			System.Xml.Serialization.XmlSerializer t_BookSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Xml.Book));
			StreamReader t_BookText = new StreamReader(t_BookFilePath);
			mCurrentBook = (Xml.Book) t_BookSerializer.Deserialize(t_BookText.BaseStream);

            // A supplied alternativeBookId replaces the ID from book.xml for statistics and page
            // loading.
            BookID = alternativeBookId ?? mCurrentBook.id;
			t_BookText.Close();

			string t_ResourceFilePath = System.IO.Path.Combine(aDirectory, "resources.xml");
			if (!File.Exists(t_ResourceFilePath))
			{
				if (Log.Instance != null)
				{
					Log.Instance.AddEntry("Book.Load: file doesn't exist!", t_ResourceFilePath);
				}
				
				Debug.LogError("File doesnt exist: " + t_ResourceFilePath);
				return;
			}
			System.Xml.Serialization.XmlSerializer t_ResourceSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Xml.Resources));
			t_BookText = new StreamReader(t_ResourceFilePath);
			Xml.Resources t_Resources = (Xml.Resources) t_ResourceSerializer.Deserialize(t_BookText.BaseStream);
			t_BookText.Close();

			ResourceHandler.Instance.Set(aDirectory, t_Resources, false);

			mLoadIndex = startPageNumber;

			// mic permissions for flashcards pages
			if(mCurrentBook.pages.Exists(p => p.gametype == "flashcards"))
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer && !Application.HasUserAuthorization(UserAuthorization.Microphone))
				{
					Application.RequestUserAuthorization(UserAuthorization.Microphone);
				}
                // When the book has a flashcards page, a 20-second looping 16 kHz recording is
                // started and at once ended on the first device.
                if (Microphone.devices.Length > 0)
                {
                    var micName = Microphone.devices[0];
                    Microphone.Start(micName, true, 20, 16000);
                    Microphone.End(micName);
                }
            }

			OnDataLoaded();
        }

		protected virtual void OnDataLoaded()
		{
			if(EventDataLoaded != null)
			{
				// EventDataLoaded fires before mDataLoaded is set, so its handlers still see it as
				// false.
				EventDataLoaded();
			}
            mDataLoaded = true;
            mEnded = false;


            // Expected time is the sum of page lengths plus the configured end delay for each page
            // that has narration and hasenddelay. Example: lengths 10 and 12 with the second
            // delayed and a delay of 2 give 24.
            mBookProgress.LoadBook(mCurrentBook.pages.Count, mCurrentBook.pages.Sum(page => page.length + ( (page.narration != null && page.hasenddelay) ? Config.Instance.mPageEndDelay : 0)));
			// After a Reset mPageIndex is 0, and LoadPage still accepts index 0 because its guard
			// skips only repeats of nonzero indices.
			LoadPage(mLoadIndex);
		}

		#endregion

		#region Data Query

		public virtual int GetPageCount()
		{
			if (mCurrentBook == null || mCurrentBook.pages == null)
			{
				return 0;
			}
			return mCurrentBook.pages.Count;
		}
		public Xml.Page GetPageData(int aIndex)
		{
			if (mCurrentBook == null)
			{
				return null;
			}
			if (aIndex < 0 || aIndex >= mCurrentBook.pages.Count)
			{
				return null;
			}
			return mCurrentBook.pages[aIndex];
		}

		public void ClearBookData()
		{
			mCurrentBook = null;
			mDataLoaded = false;

			ResourceHandler.Instance?.Reset();
        }

        #endregion

        #region Page Navigation

        public virtual void BookEnd(bool aFinished)
		{
			// The session, finished or left, goes out once a reading with the time of the page it
			// ends on, and with it the book-wide game results.
			if (mDataLoaded && !mEnded)
			{
				mEnded = true;
				// The time of the page being left is added before sending, and mEnded blocks a
				// second send until OnDataLoaded runs again.
				mBookProgress.LoadedPage(mPageIndex, mCurrentPage == null ? 0 : mCurrentPage.mCurrentTime);
				BookStatistics.Instance?.SendReadingData(GetReadData());
				BookStatistics.Instance?.SendBookData(mCurrentBook);
			}
			if(mResetOnEndEvent)
			{
				Reset();
			}
			if(EventBookEnded != null)
			{
				EventBookEnded(aFinished);
			}
		}

		public void JumpToPage(string aGuid)
		{
			if(mIsLoadingPage)
			{
				return;
			}
			// A guid matching no page does nothing.
			for(int i = 0; i < mCurrentBook.pages.Count; i++)
			{
				if(mCurrentBook.pages[i].guid == aGuid)
				{
					JumpToPage(i);
					return;
				}
			}
		}
		public void JumpToPage(int aIndex)
		{
			if(mIsLoadingPage)
			{
				return;
			}
			if(mPageIndex == aIndex)
			{
				return;
			}
			LoadPage(aIndex);
		}

        public bool CanSkipCurrentPage()
		{
			if(mCurrentPage == null)
			{
				return false;
			}
			return mCurrentPage.CanSkip;
		}

		public void ShowNextPage()
		{
			if(mIsLoadingPage)
			{
				return;
			}
			// At or past the last page the book ends as finished instead of loading; with zero
			// pages the limit is -1, so this ends at once too.
			if (mPageIndex >= GetPageCount ()-1) {
				mBookProgress.DebugResult();
				BookEnd (true);
				return;
			}


			LoadPage(mPageIndex + 1);

		}

		public void ShowPrevPage()
		{
			if(mIsLoadingPage)
			{
				return;
			}
			if(mPageIndex <= 0)
			{
				return;
			}
			LoadPage(mPageIndex - 1);
		}

		public virtual void LoadPage(int aIndex)
		{
			// Repeats of the current page are ignored except page 0, which lets the first load and
			// reloads of page 0 go through.
			if(mPageIndex == aIndex && mPageIndex != 0)
			{
				return;
			}

			if(EventPageLoading != null)
			{
				EventPageLoading(aIndex);
			}

			// Marks the new page as visited and adds the reading time of the page being left.
			mBookProgress.LoadedPage(aIndex, mCurrentPage == null ? 0 : mCurrentPage.mCurrentTime);
            mBookProgress.DebugResult();

			mIsLoadingPage = true;
			var t_page = GetPageData(aIndex);
			// Direction comes from comparing with the old index before it is updated; equal
			// indices, reachable only for page 0, turn in place.
			mCurrentPage = mBookWrapper.GoToPage(t_page, (aIndex > mPageIndex) ?
					PageTurner.TurnDirection.forward :
				(aIndex < mPageIndex ?
					PageTurner.TurnDirection.backward :
					PageTurner.TurnDirection.samePlace), BookID, aIndex);
			mPageIndex = aIndex;
			// Subscribed on every newly loaded page, so a finished page advances the book through
			// OnPageFinished.
			mCurrentPage.EventPageFinished += OnPageFinished;
        }
	
		#endregion

		public void OnPageLoaded()
		{
			mIsLoadingPage = false;
            mCurrentPage.EnableHiglighting(BookSettings.TextHighlight);
            mCurrentPage.EnableNarration(BookSettings.Narration);
			// Highlight and narration are applied from the current settings before playback
			// starts.
			mCurrentPage.Play();

            if (EventPageLoaded != null)
			{
				EventPageLoaded(mPageIndex);
			}
		}

		public void OnPageFinished()
		{
			// With TurnPage off a finished page stays shown until navigation is called explicitly.
			if (!BookSettings.TurnPage)
				return;
			
			ShowNextPage();
		}

		#region Playback

		public void Pause()
		{
			if(mIsLoadingPage)
			{
				return;
			}
			// With no current page nothing plays, but EventPaused still fires.
			mCurrentPage?.Pause();
			if(EventPaused != null)
			{
				EventPaused();
			}
		}


		public void Resume()
		{
			if(mIsLoadingPage)
			{
				return;
			}
			// Resuming calls Play on the page, the same call OnPageLoaded uses to start it.
			mCurrentPage?.Play();
			if(EventResumed != null)
			{
				EventResumed();
			}
		}

		#endregion
		#region Book settings

		internal void RefreshNarrationAndHighlight()
		{
			mCurrentPage?.EnableHiglighting(BookSettings.TextHighlight);
			mCurrentPage?.EnableNarration(BookSettings.Narration);
		}

		#endregion

	}
}
