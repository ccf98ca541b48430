/*
 * Result records for finished games, marked serializable for Unity. GamePlayResult holds the
 * common fields, and every subtype is built from a base result through the copy constructor.
 * BookWideResult adds two merges: Combine folds repeat plays of one page together, and SumValue
 * chains the pages of one game type into a SumGameplayResult. BookStatistics then pads that
 * summary for unplayed pages through AddEmpty. FlashCardsResult and SumFlashCardsResult carry
 * per-side counts through the same merges, while the other subtypes only add counters and extend
 * ToString.
 */
using System;
using UnityEngine;

namespace Calrorio
{
    [Serializable]
    public class SumGameplayResult : GamePlayResult
    {
        public SumGameplayResult(GamePlayResult aCopy) : base(aCopy)
        {
        }

        /// <summary>
        /// Does nothing at this level. Subtypes that count elements add the share of pages that had
        /// no result.
        /// </summary>
        internal virtual void AddEmpty(int gameTypecount)
        {
        }
    }

    [Serializable]
    public class BookWideResult : GamePlayResult
    {
        public BookWideResult()
        {
        }

        public BookWideResult(GamePlayResult aCopy) : base(aCopy)
        {
        }

        /// <summary>
        /// Merges a repeat play of the same page: it keeps the earlier start, adds the durations
        /// and succeeds if either play did. Nullable operators apply, so a null duration on either
        /// side gives null. A null start on either side makes the comparison false, which keeps b's
        /// start.
        /// </summary>
        public virtual void Combine(BookWideResult b)
        {
            mStarted = (mStarted < b.mStarted) ? mStarted : b.mStarted;
            mDuration = mDuration + b.mDuration;
            mStatus = mStatus || b.mStatus;
        }

        /// <summary>
        /// Starts from a copy of this page and folds in the running total prev, if there is one.
        /// Unlike Combine, the status is ANDed, so the summary succeeds only when every page did. A
        /// new object is returned on each call and prev is not changed.
        /// </summary>
        public virtual SumGameplayResult SumValue(SumGameplayResult prev)
        {
            var ret = new SumGameplayResult(this);

            if (prev != null)
            {
                ret.mStarted = (mStarted < prev.mStarted) ? mStarted : prev.mStarted;
                ret.mDuration = mDuration + prev.mDuration;
                ret.mStatus = mStatus && prev.mStatus;
            }

            return ret;
        }
    }


    [Serializable]
    public class FlashCardsResult : BookWideResult
    {
        public bool mLeftUpside;
        public bool mRightUpside;
        public FlashCardsResult()
        {
        }

        public FlashCardsResult(GamePlayResult aCopy) : base(aCopy)
        {
        }


        /// <summary>
        /// After the base merge the side flags are ORed. The status is then recomputed from them
        /// alone, replacing the base OR, so the page succeeds once both sides have been turned in
        /// any play.
        /// </summary>
        public override void Combine(BookWideResult b)
        {
            base.Combine(b);
            if (b is FlashCardsResult r)
            {
                mLeftUpside = mLeftUpside || r.mLeftUpside;
                mRightUpside = mRightUpside || r.mRightUpside;
                mStatus = mLeftUpside && mRightUpside;
            }
        }

        public override SumGameplayResult SumValue(SumGameplayResult prev)
        {
            // The base copy is wrapped again so the counters can be added. Each page counts its
            // turned sides as attempts out of 2 elements, and prev's totals are added on. For
            // example, a page with both sides turned (2/2) followed by one with only the left
            // (1/2) gives 3/4.
            var result = new SumFlashCardsResult(base.SumValue(prev))
            {
                mNumberOfAttempts = (mLeftUpside ? 1 : 0) + (mRightUpside ? 1 : 0),
                mNumberOfElements = 2
            };
            if (prev != null)
            {
                if (prev is SumFlashCardsResult r)
                {
                    result.mNumberOfAttempts += r.mNumberOfAttempts;
                    result.mNumberOfElements += r.mNumberOfElements;
                }
            }

            return result;
        }
    }

    [Serializable]
    public class SumFlashCardsResult : SumGameplayResult
    {
        public int mNumberOfAttempts;
        public int mNumberOfElements;
        public SumFlashCardsResult(GamePlayResult aCopy) : base(aCopy)
        {
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" / {0} / {1}", mNumberOfAttempts, mNumberOfElements);
        }

        internal override void AddEmpty(int gameTypecount)
        {
            // Each page without a result adds its 2 sides as elements and no attempts. For
            // example, 3/4 with one missing page becomes 3/6.
            mNumberOfElements += gameTypecount * 2;
        }
    }

    [Serializable]
    public class GamePlayResult
    {
        public string mUserId = "";
        public string mBookId = "";
        public string mGameTypeId = "";
        public int mPageNumber = -1;
        public DateTime? mStarted = null;
        public TimeSpan? mDuration = null;
        public bool mStatus = false;

        public string ResultView => ToString();
        public GamePlayResult() { }

        /// <summary>
        /// Copies only the base fields, so subtype counters on aCopy are not carried over. The
        /// games' result properties set them afterwards in an object initializer.
        /// </summary>
        public GamePlayResult(GamePlayResult aCopy)
        {
            this.mStarted = aCopy.mStarted;
            this.mDuration = aCopy.mDuration;
            this.mUserId = aCopy.mUserId;
            this.mBookId = aCopy.mBookId;
            this.mGameTypeId = aCopy.mGameTypeId;
            this.mPageNumber = aCopy.mPageNumber;
            this.mStatus = aCopy.mStatus;
        }

        /// <summary>
        /// Every subtype's ToString builds on this text, appending its counters after " / ".
        /// </summary>
        public override string ToString()
        {
            string success = this.mStatus ? "Succes" : "Fail";
            return this.mGameTypeId + " : " + success;
        }
    }

    [Serializable]
    public class CorrectAndWrongResult : GamePlayResult
    {
        public int mNumberOfElements;
        public int mNumberOfCorrectAttempts;
        public int mNumberOfWrongAttempts;
        public CorrectAndWrongResult(GamePlayResult aCopy) : base(aCopy)
        {
        }

        public override string ToString()
        {
            // The order is correct attempts / wrong attempts / elements.
            return base.ToString() + string.Format(" / {0} / {1} / {2}", this.mNumberOfCorrectAttempts, this.mNumberOfWrongAttempts, this.mNumberOfElements);
        }
    }

    [Serializable]
    public class DragAndGroupResult : CorrectAndWrongResult
    {
        public DragAndGroupResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class ListeningResult : CorrectAndWrongResult
    {
        public ListeningResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class QuizResult : CorrectAndWrongResult
    {
        public QuizResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class TextCompletionResult : CorrectAndWrongResult
    {
        public TextCompletionResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class DragAndDropResult : CorrectAndWrongResult
    {
        public DragAndDropResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class WordPairingResult : DragAndDropResult
    {
        public WordPairingResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class LabellingWithWrongResult : CorrectAndWrongResult
    {
        public LabellingWithWrongResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class MemoryGameResult : GamePlayResult
    {
        public MemoryGameResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class PhotoAlbumResult : GamePlayResult
    {
        public PhotoAlbumResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class MazeResult : GamePlayResult
    {
        public MazeResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class ColoringBookResult : GamePlayResult
    {
        public ColoringBookResult(GamePlayResult aCopy) : base(aCopy)
        {
        }
    }

    [Serializable]
    public class LabellingResult : GamePlayResult
    {
        public int mNumberOfAttempts;
        public int mNumberOfElements;
        public LabellingResult(GamePlayResult aCopy) : base(aCopy)
        {
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" / {0} / {1}", this.mNumberOfAttempts, this.mNumberOfElements);
        }
    }

    [Serializable]
    public class WordFinderResult : GamePlayResult
    {
        public int mNumberOfCorrectAttempts;
        public int mNumberOfElements;
        public WordFinderResult(GamePlayResult aCopy) : base(aCopy)
        {
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" / {0} / {1}", this.mNumberOfCorrectAttempts, this.mNumberOfElements);
        }
    }

    [Serializable]
    public class WordOrderingResult : GamePlayResult
    {
        public int mNumberOfAttempts;
        public int mNumberOfElements;
        public WordOrderingResult(GamePlayResult aCopy) : base(aCopy)
        {
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" / {0} / {1}", this.mNumberOfAttempts, this.mNumberOfElements);
        }
    }

}
