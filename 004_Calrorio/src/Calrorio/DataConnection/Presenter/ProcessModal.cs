/*
 * Opens and closes a modal object, playing an Animator "close" trigger when an Animator is present
 * and otherwise hiding the object at once.
 */
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    public class ProcessModal : MonoBehaviour
    {
        Animator animator;

        void Start()
        {
            animator = GetComponent<Animator>();
        }

        void OnDisable()
        {
            Reset();
        }

        void Reset()
        {
            if (animator != null)
            {
                animator.ResetTrigger("close");
            }
            CancelInvoke("Close");
        }

        public void Open() {
            // Clears any leftover "close" trigger first so the modal does not close again as soon
            // as it is shown.
            Reset();
            gameObject.SetActive(true);
        }

        public void Close()
        {
            CancelInvoke("Close");
            // The animator is null until Start has run, so a Close before that hides the object
            // immediately.
            if(animator != null)
            {
                animator.SetTrigger("close");
                // The object stays active until OnClosed is called.
                return;
            } 
            OnClosed();
        }

        public void OnClosed() {
            gameObject.SetActive(false);
        }

    }

}
