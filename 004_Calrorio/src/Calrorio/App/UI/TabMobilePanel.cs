/*
 * Plays a panel's open and close clips on this object's Animator, guarded by a flag that other
 * code can read but only this class can change.
 */
using UnityEngine;

namespace Calrorio.App.UI
{
    public class TabMobilePanel : MonoBehaviour
    {
        private Animator animator;

        /// <summary>
        /// Changes only through SetOpened and SetClosed, so each Open call plays its clip again
        /// until one of them runs.
        /// </summary>
        public bool opened { get; private set; } = false;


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
            if (animator == null) return;
            if (!opened) 
            {
                animator.Play("PanelOpen");
            }
        }

        public void Close()
        {
            if (animator == null) return;
            if (opened) 
            {
                animator.Play("PanelClose");
            }
        }
    }
}
