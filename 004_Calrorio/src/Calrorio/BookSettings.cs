/*
 * Holds the reader settings as static values that raise an event whenever they change. Text
 * highlight and page turning can only be on while narration is on. Their original values keep the
 * user's choice so it comes back when narration is turned on again. That logic runs only after
 * Load, which reads the stored settings and subscribes handlers that write each change back.
 */
using System;
using Calrorio.DataConnection.LocalDb;
using UnityEngine;

namespace Calrorio
{
    public static class BookSettings
    {
        #region Highlight Setting

        static bool mTextHighlightOriginalVal = true;
        public static bool originalValuesLoadedFromDb = false;

        public static event Action<bool> OnChangeHighlightOriginalVal;
        public static bool TextHighlightOriginalVal
        {
            get { return mTextHighlightOriginalVal; }
            set
            {
                if(mTextHighlightOriginalVal != value )
                {
                    mTextHighlightOriginalVal = value;
                    OnChangeHighlightOriginalVal?.Invoke(mTextHighlightOriginalVal);
                }
            }
        }

        static bool mTextHighlight = true;

        public static event Action<bool> OnEnabaleHighlight;
        public static bool TextHighlight
        {
            get { return mTextHighlight; }
            set
            {
                if (mTextHighlight != value)
                {
                    // With narration off, a request to enable still passes the inequality check
                    // and stores false, raising the event with false.
                    mTextHighlight = value && Narration;

                    // Once the stored settings are loaded, every effective change is also kept as
                    // the original value.
                    if (originalValuesLoadedFromDb)
                    {
                        TextHighlightOriginalVal = mTextHighlight;
                    }
                    OnEnabaleHighlight?.Invoke(mTextHighlight);
                }
            }
        }
        #endregion


        #region Narration Setting

        static bool mNarration = true;

        public static event Action<bool> OnEnableNarration;
        public static bool Narration
        {
            get { return mNarration; }
            set
            {
                if (mNarration != value)
                {
                    mNarration = value;
                    OnEnableNarration?.Invoke(value);
                    if (originalValuesLoadedFromDb)
                    {
                        // The current values are saved first because forcing them off through the
                        // setters also sets the originals to false; restoring the originals
                        // afterward keeps the user's choice.
                        if(value == false)
                        {
                            bool tmpTextHighlight = TextHighlight;
                            TextHighlight = false;
                            TextHighlightOriginalVal = tmpTextHighlight;

                            bool tmpTurnPage = TurnPage;
                            TurnPage = false;
                            TurnPageOriginalVal = tmpTurnPage;
                        }
                        if (value == true)
                        {
                            // Narration is already true here, so the restored values pass the
                            // narration check in the setters.
                            TextHighlight = TextHighlightOriginalVal;
                            TurnPage = TurnPageOriginalVal;
                        }
                    }
                }
            }
        }
        #endregion


        #region Resume Reading Setting

        static bool mResumeReading = false;

        public static event Action<bool> OnChangeResumeReading;

        static bool mTurnPageOriginalVal = true;
        public static event Action<bool> OnChangeTurnPageOriginalVal;
        public static bool TurnPageOriginalVal
        {
            get { return mTurnPageOriginalVal; }
            set
            {
                if (mTurnPageOriginalVal != value)
                {
                    mTurnPageOriginalVal = value;
                    OnChangeTurnPageOriginalVal?.Invoke(mTurnPageOriginalVal);
                }
            }
        }

        static bool mTurnPage = true;

        public static event Action<bool> OnChangeTurnPage;
        public static bool TurnPage
        {
            get { return mTurnPage; }
            set
            {
                if (mTurnPage != value)
                {
                    mTurnPage = value && Narration;

                    if (originalValuesLoadedFromDb)
                    {
                        TurnPageOriginalVal = mTurnPage;
                    }

                    OnChangeTurnPage?.Invoke(mTurnPage);
                }
            }
        }

        public static bool ResumeReading
        {
            get { return mResumeReading; }
            set
            {
                if (mResumeReading != value)
                {
                    mResumeReading = value;
                    OnChangeResumeReading?.Invoke(mResumeReading);
                }
            }
        }

        #endregion

        /// <summary>
        /// Takes the stored settings once the tables are there, so changes from then on also move
        /// the originals, and writes each change back.
        /// </summary>
        public static void Load(IAppSettingsDatabase aSettings)
        {
            // Narration is set first so the stored highlight and turn page values are gated by the
            // stored narration.
            Narration = aSettings.AutoNarration;
            TextHighlight = aSettings.TextHighlighting;
            TextHighlightOriginalVal = aSettings.TextHighlightingOriginalValue;
            TurnPage = aSettings.TurnPage;
            TurnPageOriginalVal = aSettings.TurnPageOriginalValue;
            ResumeReading = aSettings.ResumeReading;
            // Set only after the values, so Load's own assignments skip the original-value logic.
            originalValuesLoadedFromDb = true;

            // Handlers are added after loading, so loading itself writes nothing back; each call
            // to Load adds another set of handlers.
            OnEnableNarration += value => aSettings.AutoNarration = value;
            OnEnabaleHighlight += value => aSettings.TextHighlighting = value;
            OnChangeHighlightOriginalVal += value => aSettings.TextHighlightingOriginalValue = value;
            OnChangeTurnPage += value => aSettings.TurnPage = value;
            OnChangeTurnPageOriginalVal += value => aSettings.TurnPageOriginalValue = value;
            OnChangeResumeReading += value => aSettings.ResumeReading = value;
        }
    }
}
