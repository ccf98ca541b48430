/*
 * Tracks which pages of the loaded book were visited and how much reading time has built up
 * against the book's expected time. Finished needs every page visited and more than 70% of that
 * time, for example 71 of 100. An expected time of 0 counts as fully read. LoadBook resets all
 * counters and must come before LoadedPage.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

namespace Calrorio
{
    class BookProgress
    {
        HashSet<int> mPagesUnread = new HashSet<int>();
        HashSet<int> mPagesRead = new HashSet<int>();
        
        int mLoadedPageCount;
        int mLastPageVisited;

        float mFullTime = 1.0f;
        float mCurrentTime;
        DateTime mStarted;

        public bool Finished { get { return mPagesUnread.Count == 0 && TimeSpentEnough; } }
        bool TimeSpentEnough { get { return TimeSpent > 0.7; } }

        float TimeSpent { get { return mFullTime == 0 ? 1.0f : mCurrentTime / mFullTime; } }

        public void LoadBook(int aPageCount, float aFullTime)
        {
            mLoadedPageCount = aPageCount;
            mFullTime = aFullTime;
            mCurrentTime = 0;
            mPagesUnread = new HashSet<int>();
            mPagesRead  = new HashSet<int>();

            for (int i = 0; i < aPageCount; i++)
                mPagesUnread.Add(i);

            // Local start time, later written in the round-trip "O" format by GetReadingData.
            mStarted = DateTime.Now;
        }

        public void LoadedPage(int index, float addTime)
        {
            mPagesUnread.Remove(index);
            mPagesRead.Add(index);
            mLastPageVisited = index;
            // The added time belongs to the page shown before this one, not to index.
            mCurrentTime += addTime;
        }

        internal void DebugResult()
        {
            string log = "Reading Progress -- " +
                         "UnRead pages left: " + mPagesUnread.Count + 
                         "  || TimeSpent / BookLength : " + mCurrentTime + " / " + mFullTime +
                         " || Is it finished? : " + Finished.ToString();
            Log.Instance?.AddEntry(log, "");
        }

        internal BookReadingData GetReadingData()
        {
            return new BookReadingData { duration = mCurrentTime, pagesVisited = mPagesRead.ToArray(), lastPageVisited = mLastPageVisited, startedAt = mStarted.ToString("O") };
        }
    }
}
