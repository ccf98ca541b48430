/*
 * Collects game results for a book and passes them on from Unity's frame loop. Single results are
 * queued by AddResult. Page results are merged per page by AddToBookResult, and SendBookData folds
 * them into one summary per game type, queues those and clears the page state. Update drains the
 * queue each frame, logging every result and raising ResultSent. The first instance becomes the
 * static Instance, and later ones destroy their game object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Calrorio
{
    public class BookStatistics : MonoBehaviour
    {
        /// <summary>
        /// Filled by AddResult and SendBookData and emptied by Update, so results go out on a
        /// following Update rather than during the call that adds them.
        /// </summary>
        private Queue<GamePlayResult> mResults = new Queue<GamePlayResult>();

        /// <summary>
        /// Keyed by page number. The first result for a page is stored as given, and later results
        /// for that page are merged into that same object.
        /// </summary>
        public Dictionary<int, BookWideResult> mBookResults = new Dictionary<int, BookWideResult>();

        public HashSet<string> mGames = new HashSet<string>();
        public static event Action<GamePlayResult> ResultSent;
        public static event Action<BookReadingData> ReadingDataSent;

        public static BookStatistics Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        public void AddResult(GamePlayResult result)
        {
            this.mResults.Enqueue(result);
        }

        public void SendReadingData(BookReadingData data)
        {
            ReadingDataSent?.Invoke(data);
        }

        public void AddToBookResult(BookWideResult result)
        {
            if (mBookResults.ContainsKey(result.mPageNumber))
            {
                mBookResults[result.mPageNumber].Combine(result);
            }
            else
            {
                mBookResults.Add(result.mPageNumber, result);
                mGames.Add(result.mGameTypeId);
            }
        }

        public void SendBookData(Xml.Book aCurrentBook)
        {
            foreach (var game in this.mGames)
            {
                // Counts the book's pages of this type. Each merged page below subtracts one, so
                // what is left counts pages never played. For example, 3 pages with results for 2
                // leaves 1, which marks the summary as failed and is passed to AddEmpty.
                var gametypecount = aCurrentBook.pages.Count((Xml.Page page) => page.gametype != null && page.gametype.Equals(game));
                SumGameplayResult sum = null;
                foreach (var page in mBookResults.Keys)
                {
                    if (mBookResults[page].mGameTypeId.Equals(game))
                    {
                        sum = mBookResults[page].SumValue(sum);
                        gametypecount--;
                    }
                }

                if (gametypecount > 0)
                {
                    sum.mStatus = false;
                }
                sum.AddEmpty(gametypecount);

                if (sum != null)
                {
                    this.mResults.Enqueue(sum);
                }


            }
            // New collections, so the next book starts with no pages or game types.
            mBookResults = new Dictionary<int, BookWideResult> ();
            mGames = new HashSet<string>();

        }

        void Update()
        {
            while (this.mResults.Count > 0)
            {
                GamePlayResult result = this.mResults.Dequeue();
                Debug.Log(result.ResultView);
                ResultSent?.Invoke(result);
                if (Log.Instance != null)
                {
                    Log.Instance.AddEntry(result.ResultView);
                }




            }
        }
    }


}
