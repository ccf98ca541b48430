/*
 * Extends the book so reading can resume at the last visited page, and so the last page moves on
 * by itself once it has played long enough. OnDataLoaded picks the start page before the base load
 * runs, and Update checks the timer each frame.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio;
using Book = Calrorio.Book;
using UnityEngine;
using UnityEngine.UI;

public class BookAw : Book
{
    public float mRewardScreenDelay = 10;

    private BookUserData mUserData = null;

    public override void Load(string aDirectory, string alternativeBookId = null, int startPageNumber = 0)
    {
        base.Load(aDirectory, alternativeBookId, startPageNumber);
    }

    protected override void OnDataLoaded()
    {
        // A saved position is used only when ResumeReading is on and a page past the first was
        // visited.
        int pageVisited = DatabaseTables.statisticsProvider.GetLastPageVisited(BookID);
        if (BookSettings.ResumeReading && pageVisited > 0)
        {
            mLoadIndex = pageVisited;
            // If the saved page is the last one, reading restarts at page 0, for example with 12
            // pages and a saved page of 11.
            if (mLoadIndex == mCurrentBook.pages.Count - 1)
            {
                mLoadIndex = 0;
            }
        }

        base.OnDataLoaded();
    }


    public override void LoadPage(int aIndex)
    {
        base.LoadPage(aIndex);
    }

    protected override void Update()
    {
        base.Update();

        // Shift+T toggles the shared flag that hides text layers.
        if (Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.LeftShift))
        {
            Config.Instance.mHideTextLayers = !Config.Instance.mHideTextLayers;
        }

        if (mCurrentPage == null || !mCurrentPage.IsPlaying || mCurrentPage.IsPaused)
        {
            return;
        }

        if (mPageIndex != mCurrentBook.pages.Count - 1)
        {
            return;
        }

        // With the default delay of 10, the last page calls ShowNextPage once its Time reaches 10
        // and the book has not ended yet.
        if (!mEnded && mCurrentPage.Time >= mRewardScreenDelay)
        {
            ShowNextPage();
        }
    }
}
