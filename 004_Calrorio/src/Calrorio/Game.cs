/*
 * Base for the page games. Load ties a game to its page's load, play, pause, resume and stop
 * events. Update finishes loading once IsLoadingFinished returns true and ends timed games. Play
 * and Stop bracket a session: Stop stamps the end time and hands the session result to the book
 * statistics, and derived games can extend that result by overriding mGamePlayResult.
 */
using System;
using UnityEngine;

namespace Calrorio
{
public class Game : MonoBehaviour
{
  public enum Rating
  {
    Good,
    Average,
    Bad
  }

  public delegate void Callback();

  public Page mPage;

  public bool mIsLoading;

  public bool mIsLoaded;

  public bool mIsPlaying;

  public bool mIsPaused;

  public bool mHasTimeLimit;

  public float mTime;

  public float mTimeLimit;

  public string mJsonData = "";

  /// <summary>
  /// Set by GameOver or by a derived game, and copied into the result's status.
  /// </summary>
  protected bool mVictory;

  /// <summary>
  /// Set on the first Play only and never cleared here, so Restart keeps the original start time.
  /// </summary>
  private DateTime? mStarted;

  private DateTime? mEnded;

  private string mTypeId;

  public bool IsLoaded => mIsLoaded;

  public bool IsPlaying => mIsPlaying;

  /// <summary>
  /// Builds a fresh result on each call and reads its status, so it reflects mVictory at that
  /// moment.
  /// </summary>
  public bool WasVictorious
  {
    get
    {
      if (mGamePlayResult != null)
      {
        return mGamePlayResult.mStatus;
      }
      return false;
    }
  }

  public Rating UserRating { get; protected set; }

  /// <summary>
  /// Duration stays null until both start and end are set; a session that ended 90 seconds after it
  /// started reports 90 seconds. mPage must be set by Load before this is read.
  /// </summary>
  public virtual GamePlayResult mGamePlayResult => new GamePlayResult
  {
    mStatus = mVictory,
    mDuration = (mEnded - mStarted),
    mStarted = mStarted,
    mUserId = "1",
    mBookId = mPage.mCurrentBookId,
    mGameTypeId = mTypeId,
    mPageNumber = mPage.mPageNumber
  };

  public event Callback EventGameStarted;

  public event Callback EventGameFinished;

  public event Callback EventScoreChanged;

  protected virtual void Awake()
  {
  }

  protected virtual void Start()
  {
    // Stretches the game's RectTransform to fill its parent exactly.
    RectTransform component = GetComponent<RectTransform>();
    component.anchorMin = Vector2.zero;
    component.anchorMax = Vector2.one;
    component.offsetMin = Vector2.zero;
    component.offsetMax = Vector2.zero;
  }

  protected virtual void Update()
  {
    // With the default IsLoadingFinished returning true, loading completes on the first Update
    // after Load.
    if (mIsLoading && IsLoadingFinished())
    {
      OnLoaded();
    }
    if (mIsPlaying && !mIsPaused && mHasTimeLimit)
    {
      // Example: with a 30-second limit, mTime reaches 30 after 30 seconds of unpaused play, and
      // GameOver runs.
      mTime += Time.deltaTime;
      if (mTime >= mTimeLimit)
      {
        GameOver();
      }
    }
  }

  protected virtual void OnDestroy()
  {
    if ((bool)mPage)
    {
      mPage.EventPageLoaded -= OnPageLoaded;
      mPage.EventPagePlay -= OnPagePlay;
      mPage.EventPagePause -= OnPagePause;
      mPage.EventPageResume -= OnPagePlay;
      mPage.EventPageStop -= OnPageStop;
    }
  }

  public virtual void Load(Page aPage, string aData, string aTypeId)
  {
    // A second Load while loading or already loaded is ignored.
    if (!mIsLoading && !mIsLoaded)
    {
      mTypeId = aTypeId;
      mPage = aPage;
      // Unsubscribing first keeps the handlers from being attached twice. A page resume maps to
      // OnPagePlay, which resumes the game when it is paused.
      mPage.EventPageLoaded -= OnPageLoaded;
      mPage.EventPagePlay -= OnPagePlay;
      mPage.EventPagePause -= OnPagePause;
      mPage.EventPageResume -= OnPagePlay;
      mPage.EventPageStop -= OnPageStop;
      mPage.EventPageLoaded += OnPageLoaded;
      mPage.EventPagePlay += OnPagePlay;
      mPage.EventPagePause += OnPagePause;
      mPage.EventPageResume += OnPagePlay;
      mPage.EventPageStop += OnPageStop;
      mIsLoading = true;
      mIsLoaded = false;
      mJsonData = aData;
    }
  }

  protected virtual bool IsLoadingFinished()
  {
    return true;
  }

  protected virtual void OnLoaded()
  {
    mIsLoading = false;
    mIsLoaded = true;
  }

  public virtual void Reset()
  {
  }

  public virtual void Play()
  {
    if (!mIsPlaying)
    {
      mIsPlaying = true;
      mIsPaused = false;
      mEnded = null;
      // The first start time is kept across Stop and Play, and clearing mEnded makes the result
      // read as still running.
      if (!mStarted.HasValue)
      {
        mStarted = DateTime.Now;
      }

      this.EventGameStarted?.Invoke();
    }
  }

  public virtual void Stop()
  {
    if (!mIsPlaying)
    {
      return;
    }
    mIsPlaying = false;
    mIsPaused = false;
    // An end time already set by GameOver is kept.
    if (!mEnded.HasValue)
    {
      mEnded = DateTime.Now;
    }
    // A BookWideResult goes to the book-wide tally, and any other result is added as a single game
    // result; both need a BookStatistics instance.
    if ((bool)BookStatistics.Instance && mGamePlayResult is BookWideResult value)
    {
    BookStatistics.Instance.AddToBookResult(value);
    }
    
    else if ((bool)BookStatistics.Instance)
    {
    BookStatistics.Instance.AddResult(mGamePlayResult);
    }
  }

  public virtual void Pause()
  {
    if (mIsPlaying && !mIsPaused)
    {
      mIsPaused = true;
    }
  }

  public virtual void Resume()
  {
    if (mIsPlaying && mIsPaused)
    {
      mIsPaused = false;
    }
  }

  public virtual bool HasScore()
  {
    return false;
  }

  protected virtual void OnScoreChanged()
  {
    this.EventScoreChanged?.Invoke();
  }

  public virtual string GetProgressText()
  {
    return "";
  }

  public virtual float GetScoreNormalized()
  {
    return 0f;
  }

  public virtual string GetScoreText()
  {
    return "";
  }

  public virtual void GameOver(bool aVictory = false)
  {
    // Records the end and the outcome but does not stop the game; Stop must still run, for example
    // through the page stop event.
    mEnded = DateTime.Now;
    mVictory = aVictory;
    this.EventGameFinished?.Invoke();
  }

  public virtual void Restart()
  {
    // Stop reports the current session before Reset and Play start a new one.
    Stop();
    Reset();
    Play();
  }

  public virtual void OnPageLoaded()
  {
  }

  public virtual void OnPagePlay()
  {
    if (mIsPaused)
    {
      Resume();
    }
    else
    {
      Play();
    }
  }

  public virtual void OnPagePause()
  {
    Pause();
  }

  public virtual void OnPageStop()
  {
    Stop();
  }

  public virtual bool IsInteracting()
  {
    return false;
  }
}
}
