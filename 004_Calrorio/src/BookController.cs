using System.Collections;
using Calrorio;
using Calrorio.App.UI;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reader's controls over the scene's Book: previous/next/pause/resume/back buttons, swipes,
/// the in-book setting toggles, the page strip and the game overlay. Hooked to
/// Book.EventDataLoaded and Book.EventPageLoaded; BookControllerExtended adds the animated
/// controls. Also hands each reading session (BookStatistics.ReadingDataSent) to the local
/// reading-data table and each game result (BookStatistics.ResultSent) to the game-result table,
/// which send them to the server.
/// </summary>
public class BookController : MonoBehaviour
{
    public static BookController Instance { get; private set; }

    public Book mBook;

    public GameObject mControlsNormal;
    public GameObject mControlsPaused;

    public Button mButtonPrev;
    public Button mButtonNext;
    public Button mButtonPause;
    public Button mButtonResume;
    public Button mButtonGoBack;

    public Toggle mToggleNarration;
    public Toggle mToggleHighlight;
    public Toggle mToggleTurnPage;

    public ScrollRect mPageListRect;
    public GameObject mPageListItemPrefab;
    public Transform mPageListItemRoot;

    public GameOverlay mGameOverlay;

    public float mNormalControlHideDelay = 4;
    /// <summary>Horizontal travel, in pixels, that makes a press and release a swipe.</summary>
    public float mSwipeDistance = 150;

    protected bool mUIEnabled = true;
    protected bool mIsTouching = false;
    protected Vector2 mTouchStart;
    protected Vector2 mLastMousePos;
    protected float mControlsHideTimer;

    /// <summary>
    /// Hooks the book's events here, not in Start: the reader is shown and its book loaded in one
    /// call, before Start.
    /// </summary>
    protected virtual void Awake()
    {
        Instance = this;
        if (mBook == null)
            mBook = Book.Instance;
        if (mBook != null)
        {
            mBook.EventDataLoaded += OnBookDataLoaded;
            mBook.EventPageLoaded += OnPageLoaded;
        }
    }

    protected virtual void Start()
    {
        BookStatistics.ReadingDataSent += OnReadingDataSent;
        BookStatistics.ResultSent += OnResultSent;

        mButtonPrev?.onClick.AddListener(OnPrevClicked);
        mButtonNext?.onClick.AddListener(OnNextClicked);
        mButtonPause?.onClick.AddListener(OnPauseClicked);
        mButtonResume?.onClick.AddListener(OnResumeClicked);
        mButtonGoBack?.onClick.AddListener(OnGoBackClicked);

        mToggleNarration?.onValueChanged.AddListener(v => { BookSettings.Narration = v; mBook?.RefreshNarrationAndHighlight(); });
        mToggleHighlight?.onValueChanged.AddListener(v => { BookSettings.TextHighlight = v; mBook?.RefreshNarrationAndHighlight(); });
        mToggleTurnPage?.onValueChanged.AddListener(v => BookSettings.TurnPage = v);
    }

    protected virtual void OnDestroy()
    {
        if (mBook != null)
        {
            mBook.EventDataLoaded -= OnBookDataLoaded;
            mBook.EventPageLoaded -= OnPageLoaded;
        }
        BookStatistics.ReadingDataSent -= OnReadingDataSent;
        BookStatistics.ResultSent -= OnResultSent;
        if (Instance == this)
            Instance = null;
    }

    protected virtual void OnEnable()
    {
        SetToogleValues();
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Update()
    {
        DetectSwipe();
    }

    /// <summary>
    /// A press and release that travelled mSwipeDistance sideways turns the page: leftwards to the
    /// next page (when the page can be skipped), rightwards to the previous one.
    /// </summary>
    public void DetectSwipe()
    {
        if (mBook == null || !mUIEnabled)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            mIsTouching = true;
            mTouchStart = Input.mousePosition;
        }
        else if (mIsTouching && Input.GetMouseButtonUp(0))
        {
            mIsTouching = false;
            float dx = ((Vector2)Input.mousePosition - mTouchStart).x;
            if (dx <= -mSwipeDistance && mBook.CanSkipCurrentPage())
                OnNextClicked();
            else if (dx >= mSwipeDistance)
                OnPrevClicked();
        }
    }

    public void ToggleUserInterface()
    {
        mUIEnabled = !mUIEnabled;
        mControlsNormal?.SetActive(mUIEnabled);
        mControlsPaused?.SetActive(false);
    }

    /// <summary>
    /// Shows the stored book settings on the toggles without raising their change events.
    /// </summary>
    public void SetToogleValues()
    {
        mToggleNarration?.SetIsOnWithoutNotify(BookSettings.Narration);
        mToggleHighlight?.SetIsOnWithoutNotify(BookSettings.TextHighlight);
        mToggleTurnPage?.SetIsOnWithoutNotify(BookSettings.TurnPage);
    }

    /// <summary>
    /// Saves what the screen shows to the gallery album as aFileName; with aHideUI the controls
    /// are hidden for that frame.
    /// </summary>
    public void TakeScreenshot(string aAlbum, string aFileName, bool aHideUI)
    {
        StartCoroutine(ETakeScreenshot(aAlbum, aFileName, aHideUI));
    }

    IEnumerator ETakeScreenshot(string aAlbum, string aFileName, bool aHideUI)
    {
        bool normal = mControlsNormal != null && mControlsNormal.activeSelf;
        bool paused = mControlsPaused != null && mControlsPaused.activeSelf;
        if (aHideUI)
        {
            mControlsNormal?.SetActive(false);
            mControlsPaused?.SetActive(false);
        }
        yield return new WaitForEndOfFrame();
        Texture2D shot = ScreenCapture.CaptureScreenshotAsTexture();
        NativeGallery.SaveImageToGallery(shot, aAlbum, aFileName);
        Destroy(shot);
        if (aHideUI)
        {
            mControlsNormal?.SetActive(normal);
            mControlsPaused?.SetActive(paused);
        }
    }

    public virtual void Reset()
    {
        mIsTouching = false;
        mUIEnabled = true;
    }

    protected virtual void OnBookDataLoaded()
    {
    }

    public virtual void LoadPage(int aIndex)
    {
        mBook.LoadPage(aIndex);
    }

    protected virtual void OnPageLoaded(int aIndex)
    {
    }

    protected virtual void OnPrevClicked()
    {
        mBook.ShowPrevPage();
    }

    protected virtual void OnNextClicked()
    {
        mBook.ShowNextPage();
    }

    protected virtual void OnPauseClicked()
    {
        mBook.Pause();
    }

    protected virtual void OnResumeClicked()
    {
        mBook.Resume();
    }

    protected virtual void OnGoBackClicked()
    {
        mBook.BookEnd(false);
    }

    /// <summary>
    /// A finished or left reading session goes to the reading-data table, which sends it as the
    /// active child's.
    /// </summary>
    static void OnReadingDataSent(Calrorio.BookReadingData aData)
    {
        aData.userId = aData.userId ?? DatabaseTables.userProvider?.GetActiveUser()?.id;
        DatabaseTables.bookReadingDataTable.SendData(ModelConverters.ConvertBookReadingData(aData));
    }

    /// <summary>A finished game's result goes to the game-result table, which sends it as the active child's
    /// (Game fills mUserId with a placeholder).</summary>
    static void OnResultSent(Calrorio.GamePlayResult aResult)
    {
        aResult.mUserId = DatabaseTables.userProvider?.GetActiveUser()?.id ?? aResult.mUserId;
        DatabaseTables.gamePlayResultTableSender.SendData(ModelConverters.ConvertGameplayResult(aResult));
    }
}
