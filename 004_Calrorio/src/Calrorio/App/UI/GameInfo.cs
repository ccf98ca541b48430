/*
 * Runs a description panel for a game page. On enable it restarts the show animation. Once the
 * animator reaches its idle state, it plays the page's description sound. When that sound stops,
 * it schedules Hide after a configured delay. Hide, or the close button, triggers the hide
 * animation, stops the sound and raises EventClosed. Update deactivates the object once the
 * animator reaches its hidden state. Load must run before the panel opens, because OnOpened reads
 * the stored page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class GameInfo : MonoBehaviour
    {
        public delegate void Callback();

        public event Callback EventClosed;

        private Page mPage;

        public Animator mAnimator;
        public Text mTextInfo;
        public Button mButtonClose;

        /// <summary>
        /// Cleared on each enable, so OnOpened runs only on the first frame the animator reports
        /// idle.
        /// </summary>
        private bool mWasOpened;

        public AudioEffect mEffect;

        protected void Start()
        {
            mButtonClose?.onClick.AddListener(Hide);
        }

        void OnEnable()
        {
            // Drops any delayed Hide left over from a previous showing, so it cannot close the
            // panel as soon as it reappears.
            CancelInvoke("Hide");

            if (mAnimator != null)
            {
                mAnimator.Play("show", -1, 0.0f);
            }
            mWasOpened = false;
        }

        void OnDisable()
        {
            CancelInvoke("Hide");
        }

        void OnDestroy()
        {
            CancelInvoke("Hide");
        }

        void Update()
        {
            if (!mWasOpened)
            {
                if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
                {
                    mWasOpened = true;
                    OnOpened();
                }
            }

            if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("hidden"))
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void Reset()
        {
            mPage = null;
            mTextInfo.text = "";

            if (mAnimator != null)
            {
                mAnimator.ResetTrigger("hide");
            }
        }

        public virtual void Load(Page aPage)
        {
            mPage = aPage;
            mTextInfo.text = aPage.mData.gamedescription;
        }

        public virtual void OnOpened()
        {
            mEffect = mPage.GetAudioEffect(mPage.mData.gamefxdesc);

            if (mEffect != null)
            {
                mEffect.EventStop += OnEffectStopped;
                mEffect.Play();
            }
        }

        public virtual void OnEffectStopped()
        {
            if (mEffect != null)
            {
                mEffect.EventStop -= OnEffectStopped;
            }

            // Uses a delay of 2 seconds when no Config instance exists.
            Invoke("Hide", Config.Instance != null ? Config.Instance.mGameInfoCloseDelay : 2.0f);
        }

        public virtual void Hide()
        {
            CancelInvoke("Hide");

            if (mAnimator != null)
            {
                mAnimator.SetTrigger("hide");
            }

            if (mEffect != null && mEffect.IsPlaying)
            {
                mEffect.Stop();
            }

            if (EventClosed != null)
            {
                EventClosed();
            }
        }
    }

}
