/*
 * Restores an in-app subscription and shows the outcome. RestoreSubscription subscribes
 * OnIAPProcessed to IAPManager's event and then starts the restore. The callback unsubscribes
 * itself, prepares the SubscriptionModal on the configured completed or error screen, and then
 * opens that screen. The inspector fields name those screens, the translation key for the
 * completed screen's button text, and the redirect applied after success.
 */
using UnityEngine;
using Calrorio.DataConnection.LocalDb;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class RestoreHandler : MonoBehaviour
    {
        public string screenErrorName;
        public string screenCompletedName;
        public string submitCompletedTranslation;
        public string redirectAfterCompletedName;
        public int redirectAfterCompletedTab = -1;

        public void OnScreenDisplayed()
        {
            // Reads the property only to run its getter; the value is discarded.
            _ = IAPManager.HasIAPSubscription;
        }

        public void RestoreSubscription()
        {
            // Subscribing before the restore starts means a result raised during the call is still
            // received.
            IAPManager.OnIAPProcessed += OnIAPProcessed;
            IAPManager.Instance.RestoreSubscription();
        }

        public void OnIAPProcessed(bool completed, string errorMessage)
        {
            // Unsubscribing first means a finished request does not leave the handler attached for
            // later results.
            IAPManager.OnIAPProcessed -= OnIAPProcessed;
            if(completed)
            {
                // The modal is configured before the screen opens, so its text and redirect are in
                // place when it shows; if the screen or modal is missing, the screen is still
                // opened by name.
                PresenterScreen completedScreen = PresenterNavigator.GetPresenterScreen(screenCompletedName);
                if(completedScreen != null)
                {
                    SubscriptionModal subscriptionModal = completedScreen.GetComponent<SubscriptionModal>();
                    if(subscriptionModal != null)
                    {
                        if(subscriptionModal.submitText != null)
                        {
                            subscriptionModal.submitText.text = TranslationManager._GetTranslation(submitCompletedTranslation);
                        }
                        subscriptionModal.redirectToScreen = redirectAfterCompletedName;
                        subscriptionModal.redirectToScreenTab = redirectAfterCompletedTab;
                    }
                }
                PresenterNavigator._OpenScreen(screenCompletedName);
            }
            else
            {
                PresenterScreen errorScreen = PresenterNavigator.GetPresenterScreen(screenErrorName);
                if(errorScreen != null)
                {
                    SubscriptionModal subscriptionModal = errorScreen.GetComponent<SubscriptionModal>();
                    if(subscriptionModal != null)
                    {
                        if(subscriptionModal.bodyText != null)
                        {
                            subscriptionModal.bodyText.text = errorMessage;
                        }
                    }
                }
                PresenterNavigator._OpenScreen(screenErrorName);
            }
        }
    }
}
