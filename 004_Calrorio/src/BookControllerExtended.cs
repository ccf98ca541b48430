/*
 * Runs the reader's on-screen controls around the book. Start wires up the settings window and the
 * book-end event. One page list item is built per page when book data loads. Prev, next, pause,
 * the settings button and the game overlay are kept in step as pages load, pause and resume. Each
 * frame, input shows the controls and a countdown hides them again; on desktop, H and the arrow
 * keys also work. A finished book disables the controls and opens the rewards screen, and the
 * static isRewardScreenShowing flag blocks swipes until OnEnable clears it.
 */
using Calrorio;
using Calrorio.App.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Networking;
using NaughtyAttributes;
using Calrorio.DataConnection.Presenter;

public class BookControllerExtended : BookController
{
    /// <summary>
    /// Holds one item per book page; it is rebuilt in OnBookDataLoaded and destroyed in Reset.
    /// </summary>
    private List<PageListItem> mListItems = new List<PageListItem>();

    public AnimatedScreen mWindowSettings = null;
    public Button mButtonSettings = null;

    /// <summary>
    /// Seconds without input before controls hide while the paused panel is open; the normal panel
    /// uses the inherited mNormalControlHideDelay instead.
    /// </summary>
    public float mPausedControlHideDelay = 2;

    public Animator mControlsAnimator = null;
    public Animator mControlsPausedAnimator = null;

    /// <summary>
    /// Static, so every controller sees the same value; it is set when rewards open, and Update
    /// skips swipe detection while it is set.
    /// </summary>
    public static bool isRewardScreenShowing = false;
    
    protected override void Start()
    {
        base.Start();

        mButtonSettings?.onClick.AddListener(OnSettingsClicked);

        // Closing the settings window resumes the book, which undoes the Pause done in
        // OnSettingsClicked.
        mWindowSettings?.EventDisabled.AddListener(OnResumeClicked);

        if (mBook != null)
        {
            mBook.EventBookEnded += OnBookEnded;
        }

        // The animators are taken from the panels when they exist; without them, Update falls back
        // to SetActive for showing and hiding.
        if (mControlsNormal != null)
        {
            mControlsAnimator = mControlsNormal.GetComponent<Animator>();
        }
        if (mControlsPaused != null)
        {
            mControlsPausedAnimator = mControlsPaused.GetComponent<Animator>();
        }
    }

    protected override void OnEnable()
    {
        // Cleared on enable so a controller shown again after the rewards screen accepts swipes.
        isRewardScreenShowing = false;
        SetToogleValues();

        mControlsNormal?.SetActive(true);
        mControlsPaused?.SetActive(false);

        if (mButtonPause != null)
        {
            mButtonPause.gameObject.SetActive(true);
        }
    }

    protected override void OnDisable()
    {
        // Resets both the UI and the book, so the next enable starts from a clean state.
        Reset();

        mBook.Reset();
    }

    protected override void Update()
    {
        if (!isRewardScreenShowing)
            DetectSwipe();

        if (mUIEnabled)
        {
            if (mControlsNormal != null && mControlsPaused != null)
            {
                // Activity means a touch, a held left button, or the mouse moving more than one
                // pixel since the last frame; mLastMousePos is refreshed at the end of each
                // Update.
                if (Input.touchCount > 0 || Input.GetMouseButton(0) || Vector2.Distance(Input.mousePosition, mLastMousePos) > 1)
                {
                    if (!mControlsPaused.activeSelf)
                    {
                        if (mControlsAnimator != null)
                        {
                            mControlsAnimator.ResetTrigger("hide");
                            mControlsAnimator.SetTrigger("show");
                        }
                        else
                        {
                            mControlsNormal.SetActive(true);
                        }
                        // Each frame with activity restarts the countdown, so the controls stay
                        // visible while input continues.
                        mControlsHideTimer = mNormalControlHideDelay;
                    }
                    else
                    {
                        if (mControlsPausedAnimator != null)
                        {
                            mControlsAnimator.ResetTrigger("hide");
                            mControlsAnimator.SetTrigger("show");

                            mControlsPausedAnimator.ResetTrigger("hide");
                            mControlsPausedAnimator.SetTrigger("show");
                        }
                        else
                        {
                            mControlsPaused.SetActive(true);
                        }
                        mControlsHideTimer = mPausedControlHideDelay;
                    }
                }
                else
                {
                    // For example, with mPausedControlHideDelay at 2 and 60 frames per second,
                    // about 120 quiet frames pass before the hide triggers fire.
                    mControlsHideTimer -= Time.deltaTime;

                    if (mControlsHideTimer <= 0)
                    {
                        // The hide triggers are used only when both animators exist; otherwise
                        // both panels are simply deactivated.
                        if (mControlsAnimator != null && mControlsPausedAnimator != null)
                        {
                            mControlsAnimator.ResetTrigger("show");
                            mControlsAnimator.SetTrigger("hide");

                            mControlsPausedAnimator.ResetTrigger("show");
                            mControlsPausedAnimator.SetTrigger("hide");
                        }
                        else
                        {
                            mControlsPaused.SetActive(false);
                            mControlsNormal.SetActive(false);
                        }
                    }
                }
            }
        }

        mLastMousePos = Input.mousePosition;

        // The keyboard shortcuts below only work in the Windows and macOS editors and players.
        if (Application.platform != RuntimePlatform.WindowsEditor
            && Application.platform != RuntimePlatform.WindowsPlayer
            && Application.platform != RuntimePlatform.OSXEditor
            && Application.platform != RuntimePlatform.OSXPlayer)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.H))
        {
            ToggleUserInterface();
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            OnPrevClicked();
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            OnNextClicked();
        }
    }

    /// <summary>
    /// Turning a page by button or arrow key also resumes, so the book does not stay paused on the
    /// new page.
    /// </summary>
    protected override void OnPrevClicked()
    {        
        base.OnPrevClicked();
        OnResumeClicked();
    }

    protected override void OnNextClicked()
    {        
        base.OnNextClicked();
        OnResumeClicked();
    }

    public override void Reset()
    {
        mIsTouching = false;

        mUIEnabled = true;

        mControlsNormal?.SetActive(true);
        mControlsPaused?.SetActive(false);

        // Scrolls the page list back to its start before the items are destroyed.
        mPageListRect.horizontalNormalizedPosition = 0;

        if (mListItems.Count > 0)
        {
            foreach (PageListItem item in mListItems)
            {
                Destroy(item.gameObject);
            }
            mListItems.Clear();
        }

        mGameOverlay.SetActive(false);

        if (mButtonPrev != null)
        {
            mButtonPrev.interactable = true;
        }
        if (mButtonNext != null)
        {
            mButtonNext.interactable = true;
        }
        if (mButtonPause != null)
        {
            mButtonPause.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Old items are destroyed, then one item is created per page, and each item's click calls
    /// LoadPage. For example, 5 pages give items labelled 1 to 5 with indices 0 to 4.
    /// </summary>
    protected override void OnBookDataLoaded()
    {
        if (mListItems.Count > 0)
        {
            for (int i = 0; i < mListItems.Count; i++)
            {
                GameObject.Destroy(mListItems[i].gameObject);
            }
            mListItems.Clear();
        }

        for (int i = 0; i < Book.Instance.GetPageCount(); i++)
        {
            GameObject item = Instantiate(mPageListItemPrefab, mPageListItemRoot, false);
            item.SetActive(true);
            PageListItem listItem = item.GetComponent<PageListItem>();
            listItem.Setup(i);
            listItem.EventClicked += LoadPage;
            mListItems.Add(listItem);
        }

        mPageListRect.horizontalNormalizedPosition = 0;

        mGameOverlay.SetActive(false);
    }

    /// <summary>
    /// The settings button is hidden while the page loads; OnPageLoaded shows it again only for
    /// pages without a game.
    /// </summary>
    public override void LoadPage(int aIndex)
    {
        mBook.LoadPage(aIndex);

        mControlsPaused?.SetActive(false);

        if (mButtonPrev != null)
        {
            mButtonPrev.interactable = true;
        }
        if (mButtonNext != null)
        {
            mButtonNext.interactable = true;
        }
        if (mButtonPause != null)
        {
            mButtonPause.gameObject.SetActive(true);
        }
        if (mButtonSettings != null)
        {
            mButtonSettings.gameObject.SetActive(false);
        }

        mGameOverlay.SetActive(false);
        mIsTouching = false;
    }

    protected override void OnPageLoaded(int aIndex)
    {
        mIsTouching = false;

        // Prev shows only after the first page, and Next only when the book allows skipping the
        // current page.
        mButtonPrev.gameObject.SetActive(aIndex > 0);
        mButtonNext.gameObject.SetActive(Book.Instance.CanSkipCurrentPage());

        if (mListItems.Count > 0)
        {
            for (int i = 0; i < mListItems.Count; i++)
            {
                mListItems[i].OnPageLoaded(aIndex);
            }
        }

        // Game pages load the page into the overlay and show it; other pages hide the overlay.
        if (mBook.CurrentPage.HasGame)
        {
            mGameOverlay.Load(mBook.CurrentPage);
            mGameOverlay.SetActive(true);
        }
        else
        {
            mGameOverlay.SetActive(false);
        }

        if (mButtonSettings != null)
        {
            mButtonSettings.gameObject.SetActive(!mBook.CurrentPage.HasGame);
        }
    }

    protected override void OnPauseClicked()
    {
        // Pausing is ignored while a page is still loading.
        if (mBook.mIsLoadingPage)
        {
            return;
        }

        mBook.Pause();

        // When the TurnPage setting is off, page turning is blocked while paused.
        if (BookSettings.TurnPage == false)
        {
            if (mButtonPrev != null)
            {
                mButtonPrev.interactable = false;
            }
            if (mButtonNext != null)
            {
                mButtonNext.interactable = false;
            }
        }
        if (mButtonPause != null)
        {
            mButtonPause.gameObject.SetActive(false);
        }

        mControlsPaused?.SetActive(true);
        mControlsPausedAnimator.SetTrigger("show");
        // Pausing arms the timer with the normal delay; later activity in Update re-arms it with
        // mPausedControlHideDelay.
        mControlsHideTimer = mNormalControlHideDelay;

        if (mGameOverlay != null)
        {
            if (mGameOverlay.gameObject.activeSelf)
            {
                mGameOverlay.SetActive(false);
            }
        }
    }

    protected override void OnResumeClicked()
    {
        mIsTouching = false;

        // Resuming restores the buttons, and it shows the overlay again only if the overlay holds
        // a game.
        mBook.Resume();

        if (mButtonPrev != null)
        {
            mButtonPrev.interactable = true;
        }
        if (mButtonNext != null)
        {
            mButtonNext.interactable = true;
        }
        if (mButtonPause != null)
        {
            mButtonPause.gameObject.SetActive(true);
        }

        mControlsPaused?.SetActive(false);
        mControlsHideTimer = mNormalControlHideDelay;

        if (mGameOverlay != null)
        {
            if (mGameOverlay.HasGame)
            {
                mGameOverlay.SetActive(true);
            }
        }
    }

    protected override void OnGoBackClicked()
    {
        if (mBook != null)
        {
            // Ends the book with false, which OnBookEnded ignores, so leaving keeps the controls
            // enabled.
            mBook.BookEnd(false);
        }

        mControlsPaused.SetActive(false);

        if (mButtonPrev != null)
        {
            mButtonPrev.interactable = true;
        }
        if (mButtonNext != null)
        {
            mButtonNext.interactable = true;
        }
        if (mButtonPause != null)
        {
            mButtonPause.gameObject.SetActive(true);
        }
    }

    public void OnSettingsClicked()
    {
        if (mWindowSettings == null)
        {
            return;
        }

        if (mBook != null)
        {
            mBook.Pause();
        }

        // The settings screen is opened by the window's transform name.
        PresenterNavigator._OpenScreen(mWindowSettings.transform.name);
    }

    /// <summary>
    /// Only a finished book disables the controls and opens its rewards; leaving early keeps the
    /// UI as is.
    /// </summary>
    public void OnBookEnded(bool aFinished)
    {
        if (!aFinished)
        {
            return;
        }

        // Clearing mUIEnabled stops Update from showing the controls again while the rewards
        // screen is up.
        mUIEnabled = false;

        mControlsNormal?.SetActive(false);
        mControlsPaused?.SetActive(false);

        isRewardScreenShowing = true;
        QueryParamList queryParams = new QueryParamList();
        // The rewards screen gets the book id as its bookId query parameter.
        queryParams.AddParam("BookRewards", "bookId", mBook.BookID);
        PresenterNavigator._OpenScreen("BookRewards", queryParams);
    }
}
