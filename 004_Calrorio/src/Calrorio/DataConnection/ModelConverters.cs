/*
 * Converts records from the game side into the data-connection model types, with no state of its
 * own. A reading session is copied field by field, and its start time is parsed from text. A
 * gameplay result is first matched against five known subtypes to choose the model shape, and then
 * the fields common to every result are copied onto whichever instance was chosen.
 */
using System;
using System.Linq;

using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection
{
    
    public class ModelConverters
    {
        /// <summary>
        /// Use this class to convert existing models from CalroRio project to DTO model in current project
        /// </summary>
        #region BookReadingData model
        public static global::Calrorio.DataConnection.Model.BookReadingData ConvertBookReadingData(Calrorio.BookReadingData result)
        {
            // DateTime.Parse uses the current culture and throws on text it cannot read, so
            // startedAt must hold a parseable date.
            return new global::Calrorio.DataConnection.Model.BookReadingData
            {
                bookId = result.bookId,
                duration = result.duration,
                lastPageVisited = result.lastPageVisited,
                pagesVisited = result.pagesVisited,
                startedAt = DateTime.Parse(result.startedAt),
                userId = result.userId,
            };
        }

        #endregion


        #region GamePlayResults models
        
        public static global::Calrorio.DataConnection.Model.GamePlayResult ConvertGameplayResult(Calrorio.GamePlayResult result) {
            
            // Base instance kept only when result is none of the five known subtypes; then only
            // the common fields below are filled.
            var playResult = new global::Calrorio.DataConnection.Model.GamePlayResult();
            // The type checks run one after another, and each match replaces playResult. If the
            // input matched more than one of these types, the last match would win.
            var cwResult = result as global::Calrorio.CorrectAndWrongResult;
            if (cwResult != null) {
                playResult = new global::Calrorio.DataConnection.Model.CorrectAndWrongResult {
                    numberOfElements = cwResult.mNumberOfElements,
                    numberOfCorrectAttempts = cwResult.mNumberOfCorrectAttempts,
                    numberOfWrongAttempts = cwResult.mNumberOfWrongAttempts
                };
            }
            // Labelling results carry a single attempts count, not separate correct and wrong
            // counts.
            var lblResult = result as global::Calrorio.LabellingResult;
            if (lblResult !=null ) {
                playResult = new global::Calrorio.DataConnection.Model.LabellingResult {
                    numberOfElements = lblResult.mNumberOfElements,
                    numberOfAttempts = lblResult.mNumberOfAttempts
                };
            }
            // Word-finder results keep only correct attempts, with no wrong or total attempts
            // count.
            var wfResult = result as global::Calrorio.WordFinderResult;
            if (wfResult != null) {
                playResult = new global::Calrorio.DataConnection.Model.WordFinderResult {
                    numberOfElements = wfResult.mNumberOfElements,
                    numberOfCorrectAttempts = wfResult.mNumberOfCorrectAttempts
                };
            }
            // A book's flash-cards sum carries its counts in the labelling shape.
            var fcResult = result as global::Calrorio.SumFlashCardsResult;
            if (fcResult != null) {
                playResult = new global::Calrorio.DataConnection.Model.LabellingResult {
                    numberOfElements = fcResult.mNumberOfElements,
                    numberOfAttempts = fcResult.mNumberOfAttempts
                };
            }
            // Word ordering is the last check, so its model replaces any earlier match.
            var woResult = result as global::Calrorio.WordOrderingResult;
            if (woResult != null) {
                playResult = new global::Calrorio.DataConnection.Model.WordOrderingResult {
                    numberOfElements = woResult.mNumberOfElements,
                    numberOfAttempts = woResult.mNumberOfAttempts
                };
            }

            // Nullable .Value throws when mStarted is empty, so mStarted and mDuration must both
            // be set before converting.
            playResult.beginsAt = result.mStarted.Value;
            // The duration is stored as whole and fractional seconds. For example, a TimeSpan of 1
            // minute 30.5 seconds becomes 90.5f.
            playResult.duration = (float)result.mDuration.Value.TotalSeconds;
            playResult.gameTypeId = result.mGameTypeId;
            playResult.bookId = result.mBookId;
            playResult.pageNumber = result.mPageNumber;
            // readerId and userId are both filled from the same mUserId source.
            playResult.readerId = result.mUserId;
            playResult.status = result.mStatus;
            playResult.userId = result.mUserId;

            return playResult;
        }
        #endregion
    }
}
