/*
 * Hides a UI screen by setting a "hide" trigger on its Animator, then deactivates the object once
 * the Animator's base layer reaches a state named "hidden". Hide raises EventHide first. Update
 * then polls every frame for the "hidden" state and calls OnHideAnimationFinished, which
 * deactivates the object and raises EventDisabled. Disabling or destroying the object clears the
 * pending trigger and any scheduled Hide invoke.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Calrorio.App.UI
{
    [RequireComponent(typeof(Animator))]
    public class AnimatedScreen : MonoBehaviour
    {
        private Animator mAnimator;

        public UnityEvent EventHide;
        public UnityEvent EventDisabled;

        protected virtual void Start()
        {
            mAnimator = GetComponent<Animator>();
        }

        protected virtual void Update()
        {
            if (mAnimator != null)
            {
                if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("hidden"))
                {
                    OnHideAnimationFinished();
                }
            }
        }

        protected virtual void OnDisable()
        {
            Reset();
        }

        protected virtual void OnDestroy()
        {
            Reset();
        }

        protected virtual void Reset()
        {
            if (mAnimator != null)
            {
                mAnimator.ResetTrigger("hide");
            }

            CancelInvoke("Hide");
        }

        /// <summary>
        /// mAnimator is only assigned in Start. If Hide is called before Start has run, the screen
        /// is deactivated at once instead of animating.
        /// </summary>
        public virtual void Hide()
        {
            CancelInvoke("Hide");

            EventHide?.Invoke();

            if (mAnimator != null)
            {
                mAnimator.SetTrigger("hide");
            }
            else
            {
                OnHideAnimationFinished();
            }
        }

        /// <summary>
        /// Deactivation comes before EventDisabled, so listeners already see the object as
        /// inactive.
        /// </summary>
        protected virtual void OnHideAnimationFinished()
        {
            gameObject.SetActive(false);
            EventDisabled?.Invoke();
        }
    }
}
