/*
 * Drives the result window for a finished game page. Load turns the game's victory flag and user
 * rating into one rating, shows only the matching good, average or bad objects, and sets the
 * header text and sound effect from the page data. For non-quiz games it also sets the score text.
 * Enabling restarts the show animation and plays the effect. Hide starts the hide animation and
 * the exit animations, then raises EventClosed. Update deactivates the window and its rating
 * objects once the animator reaches its hidden state. Load must run before activation for its
 * effect to play on enable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class GameResult : MonoBehaviour
    {
        public delegate void Callback();

        public event Callback EventClosed;

        protected Page mPage;

        public Animator mAnimator;
        /// <summary>
        /// OnEnable passes this to Animator.Play, so it must name an animator state; mHideTrigger,
        /// by contrast, is set as a trigger.
        /// </summary>
        public string mShowTrigger = "show";
        public string mHideTrigger = "hide";

        public Button mButtonClose;
        /// <summary>
        /// Final rating from the last Load, already forced to Bad when the game was lost.
        /// </summary>
        protected Game.Rating mRating;

        public Text mTextHeader;

        public List<GameObject> mObjectsGood = new List<GameObject>();
        public List<GameObject> mObjectsAverage = new List<GameObject>();
        public List<GameObject> mObjectsBad = new List<GameObject>();

        public GameObject mScoreRoot;
        public Text mTextResult;

        public AudioEffect mEffect;

        protected virtual void Start()
        {
            mButtonClose?.onClick.AddListener(Hide);
        }

        protected virtual void OnEnable()
        {
            if (mAnimator != null)
            {
                mAnimator.Play( mShowTrigger , -1, 0.0f);
            }

            // If we have an effect then play it
            if (mEffect != null && mEffect.HasClip)
            {
                mEffect.Play();
            }
        }

        protected virtual void OnDisable()
        {
            // Clearing the hide trigger on disable stops a leftover trigger from hiding the window
            // the next time it is shown.
            Reset();
        }

        protected virtual void Update()
        {
            // Polled every frame, so the window deactivates itself only after the animator has
            // played through to its hidden state, and the hide animation can be seen.
            if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("hidden"))
            {
                gameObject.SetActive(false);

                // clear win objects
                foreach (GameObject bad in mObjectsBad)
                {
                    if (bad != null)
                    {
                        if (bad.activeSelf)
                        {
                            bad.SetActive(false);
                        }

                    }
                }

                foreach (GameObject average in mObjectsAverage)
                {
                    if (average != null)
                    {
                        if (average.activeSelf)
                        {
                            average.SetActive(false);
                        }

                    }
                }

                foreach (GameObject good in mObjectsGood)
                {
                    if (good != null)
                    {
                        if (good.activeSelf)
                        {
                            good.SetActive(false);
                        }

                    }
                }
            }
        }


        public virtual void Reset()
        {
            if (mAnimator != null)
            {
                mAnimator.ResetTrigger(mHideTrigger);
            }
        }

        public virtual void Load(Page aPage)
        {
            mPage = aPage;

            if (mPage.Game == null)
            {
                Debug.LogError("No game found!");
                return;
            }

            var wasVictorious = mPage.Game.WasVictorious;
            var rating = mPage.Game.UserRating;

            // A lost game always gets the Bad objects, header and sound, whatever its user rating.
            if (!wasVictorious)
            {
                rating = Game.Rating.Bad;
            }
            mRating = rating;

            // Every non-null object in all three lists is set, so only the list matching the
            // rating stays active; for example, Average activates mObjectsAverage and deactivates
            // the other two lists.
            foreach (GameObject bad in mObjectsBad)
            {
                if (bad != null)
                {
                        bad.SetActive(rating == Game.Rating.Bad);

                }
            }

            foreach (GameObject average in mObjectsAverage)
            {
                if (average != null)
                {
                        average.SetActive(rating == Game.Rating.Average);

                }
            }

            foreach (GameObject good in mObjectsGood)
            {
                if (good != null)
                {
                        good.SetActive(rating == Game.Rating.Good);

                }
            }

            // overwrite the text with the one from the page (may be different to the default)
            var text = "";

            // Decide what to say based on the result
            switch (rating)
            {
                case Game.Rating.Good: text = mPage.mData.gameresultgood;
                    // The effect chosen here replaces any earlier one, and OnEnable plays it when
                    // the window is next shown, provided it exists and has a clip.
                    mEffect = mPage.GetAudioEffect(mPage.mData.gamefxgood);
                    break;
                case Game.Rating.Average: text = mPage.mData.gameresultokay; mEffect = mPage.GetAudioEffect(mPage.mData.gamefxokay);
                    break;
                case Game.Rating.Bad: text = mPage.mData.gameresultbad; mEffect = mPage.GetAudioEffect(mPage.mData.gamefxbad);
                    break;
            }

            if (mTextHeader != null)
            {
                mTextHeader.text = text;
            }

            // if it is NOT a quiz
            if (mPage.Game.GetType() != typeof(Quiz))
            {
                // Quiz results leave mTextResult to GameResultQuiz, which writes a count of
                // correct answers into it.
                var scoreText = mPage.Game.GetScoreText();

                if (mScoreRoot != null)
                {
                    mScoreRoot.SetActive(mPage.Game.HasScore());
                }

                // A null or empty score text clears the label, so text from a previous game does
                // not remain.
                if (!string.IsNullOrEmpty(scoreText))
                {
                    mTextResult.text = scoreText;
                }
                else
                {
                    mTextResult.text = "";
                }
            }
        }

        public virtual void Hide()
        {
            if (mAnimator != null)
            {
                mAnimator.SetTrigger(mHideTrigger);
            }

            // Trigger the exit animator for the star/thumb etc
            foreach (GameObject bad in mObjectsBad)
            {
                if (bad != null)
                {
                    if (bad.activeSelf)
                    {
                        // Each visible rating object plays its own exit animation; resetting the
                        // trigger first drops any exit trigger still pending.
                        var animator = bad.GetComponent<Animator>();

                        if (animator != null)
                        {
                            animator.ResetTrigger("exit");
                            animator.SetTrigger("exit");
                        }
                    }
                }
            }

            foreach (GameObject average in mObjectsAverage)
            {
                if (average != null)
                {
                    if (average.activeSelf)
                    {
                        var animator = average.GetComponent<Animator>();

                        if (animator != null)
                        {
                            animator.ResetTrigger("exit");
                            animator.SetTrigger("exit");
                        }
                    }
                }
            }

            foreach (GameObject good in mObjectsGood)
            {
                if (good != null)
                {
                    if (good.activeSelf)
                    {
                        var animator = good.GetComponent<Animator>();

                        if (animator != null)
                        {
                            animator.ResetTrigger("exit");
                            animator.SetTrigger("exit");
                        }
                    }
                }
            }

            // EventClosed fires at once, before the hide animation finishes and before Update
            // deactivates the window.
            if (EventClosed != null)
            {
                EventClosed();
            }
        }
    }

}
