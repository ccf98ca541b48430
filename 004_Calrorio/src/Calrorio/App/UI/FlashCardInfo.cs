/*
 * Drives a Unity panel that shows one of three states for a spoken-word scoring attempt: working,
 * result or failure. ShowWorking, ShowResult and ShowError each activate one of the three root
 * objects and deactivate the other two. ShowResult rebuilds the per-word score rows from a prefab,
 * colours the overall score text and turns on one group of feedback objects. When the response or
 * its text_score is null, it falls back to ShowError. OnDisable, which Close triggers, resets each
 * feedback object's "exit" trigger and hides it, leaving all groups off until ShowResult turns one
 * back on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class FlashCardInfo : MonoBehaviour
    {
        public enum ErrorType
        {
            Unknown = 0,
            NetworkError,
            NoResponse,
            NoSpeech,
            Incomplete,
            FreeSpeech
        }

        public GameObject mRootWorking;
        public GameObject mRootResult;
        public GameObject mRootFailed;

        public List<GameObject> mObjectsGood = new List<GameObject>();
        public List<GameObject> mObjectsAverage = new List<GameObject>();
        public List<GameObject> mObjectsBad = new List<GameObject>();

        public Text mTextScore;
        public Color mColorGood = Color.green;
        public Color mColorAverage = Color.gray;
        public Color mColorBad = Color.red;

        public GameObject mItemPrefab;
        public RectTransform mItemRoot;
        public List<FlashCardWordScore> mItems;

        public Text mTextFailedReason;

        /// <summary>
        /// Every ErrorType value has an entry here, so the indexer in ShowError finds a message for
        /// any defined value; an integer cast to ErrorType outside the enum would throw
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<ErrorType, string> errorStrings = new Dictionary<ErrorType, string>
        {
            { ErrorType.Unknown,    "Unknown error. Please try again!" },
            { ErrorType.NetworkError,   "Network error. Please try again!" },
            { ErrorType.NoResponse, "No response from the server. Please try again!" },
            { ErrorType.NoSpeech,   "No speech was recorded. Please try again!" },
            { ErrorType.Incomplete, "The recording was incomplete. Please try again!" },
            { ErrorType.FreeSpeech, "Please try again with the specified word(s)!" }
        };

        public void ShowWorking()
        {
            mRootWorking.gameObject.SetActive(true);
            mRootResult.gameObject.SetActive(false);
            mRootFailed.gameObject.SetActive(false);
        }

        public void ShowResult(FlashCards.SpeachaceResponse aResult)
        {
            // Rows from the previous result are destroyed before the null check, so even an error
            // response clears them. Entries that are already destroyed are skipped.
            if(mItems.Count > 0)
            {
                foreach(var lItem in mItems)
                {
                    if(lItem != null)
                        Destroy(lItem.gameObject);
                }
                mItems.Clear();
            }

            if (aResult == null || aResult.text_score == null)
            {
                ShowError(ErrorType.NoResponse);
                return;
            }

            // A null or empty word list leaves no rows, but the overall score below is still
            // shown.
            if (aResult.text_score.word_score_list != null && aResult.text_score.word_score_list.Count > 0)
            {
                foreach (var lWord in aResult.text_score.word_score_list)
                {
                    // Passing false keeps the prefab's local layout under mItemRoot. The prefab
                    // must carry FlashCardWordScore, or Setup is called on null and throws.
                    var lItem = Instantiate(mItemPrefab, mItemRoot, false);
                    var lComponent = lItem.GetComponent<FlashCardWordScore>();
                    lComponent.Setup(lWord.word, lWord.quality_score);
                    lItem.SetActive(true);
                    mItems.Add(lComponent);
                }
            }

            var lScore = aResult.text_score.quality_score;
            // "f0" rounds to a whole number, so a score of 72.6 displays as "73%".
            mTextScore.text = lScore.ToString("f0") + "%";
            // The text colour uses thirds: below 33 is bad, 33 up to 66 is average, and 66 or more
            // is good. For example, 50 gets mColorAverage.
            if (lScore < 33)
                mTextScore.color = mColorBad;
            else if (lScore < 66)
                mTextScore.color = mColorAverage;
            else
                mTextScore.color = mColorGood;

            // The object groups use different bands from the text colour: below 70, 70 up to 85,
            // and 85 or more. A score of 68 therefore has good-coloured text while the bad group
            // is active.
            foreach (var lObject in mObjectsBad)
            {
                if (lObject == null)
                    continue;
                lObject.SetActive(lScore < 70);
            }
            foreach (var lObject in mObjectsAverage)
            {
                if (lObject == null)
                    continue;
                lObject.SetActive(lScore >= 70 && lScore < 85);
            }
            foreach (var lObject in mObjectsGood)
            {
                if (lObject == null)
                    continue;
                lObject.SetActive(lScore >= 85);
            }

            // The result root is switched on only after the rows and score are filled in.
            mRootWorking.gameObject.SetActive(false);
            mRootResult.gameObject.SetActive(true);
            mRootFailed.gameObject.SetActive(false);
        }

        public void ShowError(ErrorType aError)
        {
            mTextFailedReason.text = errorStrings[aError];

            mRootWorking.gameObject.SetActive(false);
            mRootResult.gameObject.SetActive(false);
            mRootFailed.gameObject.SetActive(true);
        }

        /// <summary>
        /// This runs whenever the panel or a parent is deactivated, not only through Close.
        /// </summary>
        private void OnDisable()
        {
            foreach (var lObject in mObjectsGood)
            {
                if (lObject == null)
                    continue;
                var lAnim = lObject.GetComponent<Animator>();
                // Clearing a pending "exit" trigger stops it from firing when the object is next
                // activated.
                if (lAnim != null)
                    lAnim.ResetTrigger("exit");
                if (lObject.activeSelf)
                    lObject.SetActive(false);
            }
            foreach (var lObject in mObjectsAverage)
            {
                if (lObject == null)
                    continue;
                var lAnim = lObject.GetComponent<Animator>();
                if (lAnim != null)
                    lAnim.ResetTrigger("exit");
                if (lObject.activeSelf)
                    lObject.SetActive(false);
            }
            foreach (var lObject in mObjectsBad)
            {
                if (lObject == null)
                    continue;
                var lAnim = lObject.GetComponent<Animator>();
                if (lAnim != null)
                    lAnim.ResetTrigger("exit");
                if (lObject.activeSelf)
                    lObject.SetActive(false);
            }
        }

        public void Close()
        {
            // Deactivating this object invokes OnDisable, which hides all feedback groups.
            this.gameObject.SetActive(false);
        }
    }
}
