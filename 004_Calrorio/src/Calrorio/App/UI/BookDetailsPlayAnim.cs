/*
 * Connects the book details buttons to a BkrController. StartLoad sets the Animator's "load"
 * trigger. SubmitPlay calls Play or Download depending on which of the two buttons is currently
 * active in the hierarchy. Disabling the object clears the pending "load" trigger.
 */
using Calrorio.DataConnection.Presenter.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class BookDetailsPlayAnim : MonoBehaviour
    {
        public BkrController bkrController;
        public Button playButton;
        public Button downloadButton;
        public Animator animator;
        public void StartLoad()
        {
            if (animator == null) return;
            animator.SetTrigger("load");
        }

        public void SubmitPlay()
        {
            // The two checks are independent: if both buttons are active, Play and then Download
            // are both called. If neither is active, nothing happens.
            if (playButton != null && playButton.gameObject.activeInHierarchy)
            {
                bkrController.Play();
            }

            if (downloadButton != null && downloadButton.gameObject.activeInHierarchy)
            {
                bkrController.Download();
            }
        }

        void OnDisable()
        {
            if (animator != null)
            {
                animator.ResetTrigger("load");
            }
        }
    }
}
