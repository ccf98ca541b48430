/*
 * Drives a hamburger icon's open and close animations on this object's Animator, playing each clip
 * only when a private flag says the icon is in the other state.
 */
using UnityEngine;

namespace Calrorio.App.UI
{
    public class TabMobileHamburger : MonoBehaviour
    {
        private Animator animator;
        private bool opened = false;


        private void Start()
        {
            animator = GetComponent<Animator>();
        }

        private void SetOpened()
        {
            opened = true;
        }

        private void SetClosed()
        {
            opened = false;
        }

        public void Open()
        {
            // Calls made before Start, or on an object with no Animator, do nothing.
            if (animator == null) return;
            if (!opened)
            {
                animator.Play("HamburgerOpen");
            }
        }

        public void Close()
        {
            if (animator == null) return;
            if (opened)
            {
                animator.Play("HamburgerClose");
            }
        }
    }
}
