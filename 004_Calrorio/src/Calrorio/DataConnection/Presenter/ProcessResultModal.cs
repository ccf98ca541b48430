/*
 * Fills a result modal's texts from a ProcessResponseCode and rewires its buttons for one process
 * outcome. The close button, close icon and not-now button each run closeAction and then the event
 * handed in by ProcessSubmit. The try-again button runs closeAction and then resubmits the same
 * ProcessSubmit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Calrorio.DataConnection.Presenter
{
    /// <summary>
    /// A utility class that must be attached to game objects that will act as the result modal of a result of a process.
    /// </summary>
    public class ProcessResultModal : MonoBehaviour
    {
        public Text header;
        public Text message;
        public Text closeText;
        public Button closeButton;
        public Button closeIcon;
        public Text notNowText;
        public Button notNowButton;
        public Text tryAgainText;
        public Button tryAgainButton;

        public UnityEvent closeAction;

        public void ApplyCode(UIModel model, ProcessResponseCode code, ProcessSubmit processSubmit, UnityEvent<UIModel> processEvent)
        {
            if (header != null)
            {
                header.text = code.header;
            }

            if (message != null)
            {
                message.text = code.message;
            }

            if (closeText != null)
            {
                closeText.text = code.closeButtonText;
            }

            if (closeButton != null)
            {
                // The plain close button and the try-again pair never show together. With
                // showResultTryAgain set, close is hidden while not-now and try-again show.
                // Otherwise, close follows showResultCloseButton.
                closeButton.gameObject.SetActive(code.showResultCloseButton && !code.showResultTryAgain);
                // The same modal is reused across processes, so old listeners are removed first;
                // otherwise a click would also fire handlers bound to earlier models and events.
                closeButton.onClick.RemoveAllListeners();
                closeButton.onClick.AddListener(() => {
                    closeAction?.Invoke();
                    processEvent?.Invoke(model);
                });
            }

            if(closeIcon != null)
            {
                closeIcon.gameObject.SetActive(code.showResultCloseIcon);
                closeIcon.onClick.RemoveAllListeners();
                closeIcon.onClick.AddListener(() => {
                    closeAction?.Invoke();
                    processEvent?.Invoke(model);
                });
            }

            if (notNowText != null)
            {
                notNowText.text = code.notNowText;
            }

            if (notNowButton != null)
            {
                notNowButton.gameObject.SetActive(code.showResultTryAgain);
                notNowButton.onClick.RemoveAllListeners();
                notNowButton.onClick.AddListener(() => {
                    closeAction?.Invoke();
                    processEvent?.Invoke(model);
                });
            }

            if (tryAgainText != null)
            {
                tryAgainText.text = code.tryAgainText;
            }
            if (tryAgainButton != null)
            {
                tryAgainButton.gameObject.SetActive(code.showResultTryAgain);
                tryAgainButton.onClick.RemoveAllListeners();
                // Try-again skips processEvent, so the success or error handlers for this result
                // never run. The next outcome comes from the resubmitted query instead.
                tryAgainButton.onClick.AddListener(() => {
                    closeAction?.Invoke();
                    processSubmit.OnSubmit();
                });
            }
        }
    }
}
