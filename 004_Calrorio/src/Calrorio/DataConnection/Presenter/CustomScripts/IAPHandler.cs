/*
 * Drives one subscription offer card. On display it reads the store and package ids from
 * presenters, tints the card and writes the price. On buy it runs the purchase through IAPManager.
 * The flow goes from OnBuyButton to a short delay in StartIAPProcess, then IAPManager's static
 * OnIAPProcessed event. That event lands in OnIAPProcessed, which opens either the completed
 * screen or the error screen. The error screen gets OnBuyButton as its callback, so a retry
 * repeats the whole flow from the loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calrorio.App.UI.Screens;
using Calrorio.DataConnection.LocalDb;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class IAPHandler : MonoBehaviour
    {
        /// <summary>
        /// Every non-null Text here receives the same price string in OnGetPrice.
        /// </summary>
        public List<Text> priceTexts = new List<Text>();
        public List<Text> durationTexts = new List<Text>();

        public StringPresenter appleStoreIdPresenter;
        public StringPresenter googlePlayIdPresenter;
        public StringPresenter subscriptionPackageIdPresenter;
        /// <summary>
        /// Its value becomes the period suffix on durationTexts. When it is unassigned, neither
        /// prices nor durations are written.
        /// </summary>
        public StringPresenter durationPresenter;
        /// <summary>
        /// Must be assigned whenever mBackground is, since OnScreenDisplayed reads it without a
        /// null check.
        /// </summary>
        public StringPresenter activePackageIdPresenter;

        public Image mBackground;
        public Color mColorMonthly;
        public Color mColorYearly;
        public Color mColorDisabled;

        /// <summary>
        /// Screens used by the purchase: the loading screen opens on buy, and the error or
        /// completed screen opens on the result.
        /// </summary>
        public string screenLoadName = "";
        public string screenErrorName = "";
        public string screenCompletedName = "";
        public string submitCompletedTranslation = "";
        public string redirectAfterCompletedName = "";
        /// <summary>
        /// Passed to the completed modal together with redirectAfterCompletedName.
        /// </summary>
        public int redirectAfterCompletedTab = -1;

        private string appleStoreId = "";
        private string googlePlayId = "";
        private string subscriptionPackageId = "";

        /// <summary>
        /// Must run before OnBuyButton, because it copies the ids into the private fields that the
        /// purchase reads.
        /// </summary>
        public void OnScreenDisplayed()
        {
            if (appleStoreIdPresenter != null)
                appleStoreId = appleStoreIdPresenter.GetPropertyValue<string>();
            if (googlePlayIdPresenter != null)
                googlePlayId = googlePlayIdPresenter.GetPropertyValue<string>();
            if (subscriptionPackageIdPresenter != null)
                subscriptionPackageId = subscriptionPackageIdPresenter.GetPropertyValue<string>();


            if (mBackground != null)
            {
                string activePackageId = activePackageIdPresenter.GetPropertyValue<string>();
                // The package that is already active gets the disabled colour. Otherwise the store
                // product id or its numeric alias picks the colour: for example "2" selects
                // mColorYearly, and unknown ids fall back to disabled.
                if (!String.IsNullOrEmpty(activePackageId) && activePackageId.Equals(subscriptionPackageId))
                {
                    mBackground.color = mColorDisabled;
                }
                else
                {
                    switch (subscriptionPackageId)
                    {
                        case "1":
                        case "com.bookrclass.monthly":
                            mBackground.color = mColorMonthly;
                            break;
                        case "2":
                        case "com.bookrclass.yearly":
                            mBackground.color = mColorYearly;
                            break;
                        default:
                            mBackground.color = mColorDisabled;
                            break;
                    }
                }
            }
            // Both the price lookup and the purchase use googlePlayId.
            OnGetPrice(IAPManager.Instance.PriceAndCurrency(googlePlayId));
        }

        public void RestoreSubscription()
        {
            IAPManager.Instance.RestoreSubscription();
        }

        public void OnBuyButton()
        {
            PresenterNavigator._OpenScreen(screenLoadName);
            StartCoroutine(StartIAPProcess());
        }

        private IEnumerator StartIAPProcess()
        {
            // The loading screen was opened before this wait, so it is already showing when the
            // purchase starts.
            yield return new WaitForSeconds(0.7f);
            if (DatabaseTables.userProvider.GetLoggedInUser() != null)
            {
                // The handler is subscribed once per attempt and removed in OnIAPProcessed, so
                // repeated buys don't stack handlers.
                IAPManager.OnIAPProcessed += OnIAPProcessed;
                IAPManager.Instance.OnPurchaseClicked(googlePlayId);

            }
            else
            {
                // Without a logged-in user no purchase starts, and the error screen opens with a
                // translated message.
                OnIAPProcessed(false, "something_went_wrong"._GetTranslation());
            }

        }

        public void OnIAPProcessed(bool completed, string errorMessage)
        {
            Debug.Log("OnIAPProcessed: " + completed + " error: " + errorMessage);
            // Unsubscribing first means one result is handled once. The direct call from
            // StartIAPProcess also reaches here without having subscribed; removing a delegate
            // that was never added does nothing in C#.
            IAPManager.OnIAPProcessed -= OnIAPProcessed;

            PresenterScreen presenterScreen = null;
            if (completed)
            {
                // The modal is set up before its screen opens, so it shows the translated submit
                // text and knows where to redirect. A missing screen or modal only skips this
                // setup.
                presenterScreen = PresenterNavigator.GetPresenterScreen(screenCompletedName);
                if (presenterScreen != null)
                {
                    SubscriptionModal modal = presenterScreen.GetComponent<SubscriptionModal>();
                    if (modal != null)
                    {
                        if (modal.submitText != null)
                        {
                            modal.submitText.text = submitCompletedTranslation._GetTranslation();
                        }
                        modal.redirectToScreen = redirectAfterCompletedName;
                        modal.redirectToScreenTab = redirectAfterCompletedTab;
                    }
                }
                PresenterNavigator._OpenScreen(screenCompletedName);

            }
            else
            {
                presenterScreen = PresenterNavigator.GetPresenterScreen(screenErrorName);
                if (presenterScreen != null)
                {
                    SubscriptionModal modal = presenterScreen.GetComponent<SubscriptionModal>();
                    if (modal != null)
                    {
                        if (modal.bodyText != null)
                        {
                            modal.bodyText.text = errorMessage;
                        }
                        // Retrying from the error modal calls OnBuyButton again.
                        modal.callback = new UnityAction(OnBuyButton);
                    }
                }
                PresenterNavigator._OpenScreen(screenErrorName);
            }
        }

        private void OnGetPrice(string price)
        {
            // A missing durationPresenter skips both loops, so the prices are not written either.
            if (durationPresenter == null)
                return;


            foreach (Text priceText in priceTexts)
            {
                if (priceText == null)
                    continue;
                priceText.text = price;
            }

            foreach (Text durationText in durationTexts)
            {
                if (durationText == null)
                    continue;

                // The duration gets a leading slash, so "month" becomes "/month".
                durationText.text = "/" + durationPresenter.GetPropertyValue<string>();
            }
        }
    }
}
