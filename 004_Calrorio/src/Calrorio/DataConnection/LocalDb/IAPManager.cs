/*
 * Wraps Unity IAP for subscriptions. Initialize registers each package from the subscription table
 * as a subscription product and starts the store; OnInitialized then stores the controller and
 * remembers a product whose receipt passes local validation. Purchases and restores both validate
 * the receipt, take its newest purchase and hand it to SendData, whose callback reports the
 * outcome through OnIAPProcessed. New purchases are returned as Pending and are confirmed only
 * when that callback reports Returned. Methods that use the controller need OnInitialized to have
 * run first.
 */
using System;
using System.Linq;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Model;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Debug = UnityEngine.Debug;

namespace Calrorio.DataConnection.LocalDb
{
    internal partial class IAPManager : IStoreListener
    {
        /// <summary>
        /// Set only in OnInitialized, so it is null before the store has initialized.
        /// </summary>
        private IStoreController controller;
        private IExtensionProvider extensions;
        private IGooglePlayStoreExtensions playStore;
        private IAppleExtensions appStore;

        public static IAPManager Instance;

        /// <summary>
        /// Holds the last product with a valid receipt at startup, or the product of the last
        /// confirmed purchase; null means there is no subscription.
        /// </summary>
        private Product availableProduct;
        public static bool HasIAPSubscription => Instance?.availableProduct != null;
        /// <summary>
        /// The arguments are a success flag and a message. It is raised on initialization failure,
        /// purchase failure, restore, and purchase validation.
        /// </summary>
        public static event Action<bool, string> OnIAPProcessed;

        public static void Initialize()
        {
            // Repeat calls are ignored, so the store is initialized once per run.
            if (Instance != null)
            {
                return;
            }

            Instance = new IAPManager();

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var package in DatabaseTables.subscriptionPackagesTable.GetAll())
            {
                // The Google Play id doubles as the product id, which purchases and price lookups
                // then use; the App Store id is mapped for the Apple store.
                builder.AddProduct(package.googlePlayId, ProductType.Subscription, new IDs()
                {
                    {package.googlePlayId, GooglePlay.Name},
                    {package.appStoreId, AppleAppStore.Name}
                });
            }

            UnityPurchasing.Initialize(Instance, builder);
        }


        public void OnPurchaseClicked(string googlePlayProductId)
        {
            DatabaseMessageHandler.LogDebug("IAP PurchaseClicked");
            controller.InitiatePurchase(googlePlayProductId);
            DatabaseMessageHandler.LogDebug("IAP new subscription buying");
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;

            playStore = extensions.GetExtension<IGooglePlayStoreExtensions>();
            appStore = extensions.GetExtension<IAppleExtensions>();

            DatabaseMessageHandler.LogDebug("IAP Initialized ");


            // If several products pass validation, the last one in the list is kept.
            foreach (Product product in controller.products.all)
            {
                if (product.hasReceipt && HasValidReceipt(product))
                {
                    DatabaseMessageHandler.LogDebug("IAP PRODUCT PURCHUSED:  " + product?.definition.id);
                    availableProduct = product;
                }
                else
                {
                    DatabaseMessageHandler.LogDebug("IAP PRODUCT NOT YET PURCHUSED:  " + product?.definition.id);
                }
            }
        }

        public string[] GetItems()
        {
            // Returns the product ids, which are the Google Play ids registered in Initialize.
            return controller.products.all.Select(prod => prod.definition.id).ToArray();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DatabaseMessageHandler.LogError(error.ToString(), ErrorCode.iap_OnInitializeFailed);
            OnIAPProcessed?.Invoke(false, error.ToString());
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            DatabaseMessageHandler.LogError(product.definition.id + " - " + failureReason.ToString(),
                ErrorCode.iap_OnInitializeFailed);
            OnIAPProcessed?.Invoke(false, failureReason.ToString());
        }


        public void RestoreSubscription()
        {
            if (availableProduct != null)
            {
                DatabaseMessageHandler.LogDebug("Restore product: " + availableProduct.definition.id);
            }

            // Only the product remembered in memory is restored; the store is not queried again
            // here.
            if (availableProduct != null && availableProduct.hasReceipt)
            {
                try
                {
                    ValidateRecepit(availableProduct, (state, message) =>
                    {
                        OnIAPProcessed?.Invoke(state == SubscriptionSentState.Returned, message);
                    });
                }
                catch (IAPSecurityException e)
                {
                    // ValidateRecepit throws when no receipt entry validates. The remembered
                    // product is then dropped, so HasIAPSubscription turns false.
                    DatabaseMessageHandler.LogWarning("Invalid receipt, not unlocking content");
                    OnIAPProcessed?.Invoke(false, "Invalid receipt");
                    availableProduct = null;
                    return;
                }
            }
            else
            {
                DatabaseMessageHandler.LogDebug(
                    $"No product was purchased product: {availableProduct} hasReceipt_ {availableProduct?.hasReceipt}");
                OnIAPProcessed?.Invoke(false, "You have no subscription to restore.");

            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
        {
            DatabaseMessageHandler.LogDebug(purchaseEvent.purchasedProduct.definition.id + " has Purchased");

            try
            {
                ValidateRecepit(purchaseEvent.purchasedProduct, (state, message) =>
                {
                    OnIAPProcessed?.Invoke(state == SubscriptionSentState.Returned, message);
                    if (state == SubscriptionSentState.Returned)
                    {
                        controller.ConfirmPendingPurchase(purchaseEvent.purchasedProduct);
                        availableProduct = purchaseEvent.purchasedProduct;
                    }
                });
                // Pending keeps the transaction open until the callback confirms it; if the state
                // never comes back as Returned, the purchase stays unconfirmed.
                return PurchaseProcessingResult.Pending;
            }
            catch (IAPSecurityException e)
            {
                DatabaseMessageHandler.LogWarning("Invalid receipt, not unlocking content");
                OnIAPProcessed?.Invoke(false, "Invalid receipt");
                // Complete closes the invalid transaction without storing the product.
                return PurchaseProcessingResult.Complete;
            }
        }

        private static bool HasValidReceipt(Product product)
        {
            try
            {
                // Validates the receipt locally against the embedded store data and this app's
                // identifier; any validated entry counts as valid.
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                    AppleTangle.Data(), Application.identifier);
                return validator.Validate(product.receipt).Length > 0;
            }
            catch (IAPSecurityException)
            {
                DatabaseMessageHandler.LogWarning("Invalid receipt for " + product?.definition.id);
                return false;
            }
        }

        private void ValidateRecepit(Product purchasedProduct, Action<SubscriptionSentState, string> callback)
        {
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);

            IPurchaseReceipt[] result = validator.Validate(purchasedProduct.receipt);

            // An empty result is treated like a failed validation, so callers handle a single
            // exception type.
            if (result.Length == 0)
            {
                throw new IAPSecurityException();
            }

            // Ordering by purchase date and taking the last entry picks the newest purchase in the
            // receipt.
            IPurchaseReceipt currentPurchase =
                result.OrderBy(receipt => receipt.purchaseDate)
                    .Last();

            // The raw receipt string is passed along with the chosen entry.
            SendData(currentPurchase, callback, purchasedProduct.receipt);
        }

        public string PriceAndCurrency(string productId)
        {
            // Matches on the product id, which is the Google Play id.
            var product = controller.products.all.Where((item) => item.definition.id == productId).FirstOrDefault();
            if (product != null)
            {
                return product.metadata.localizedPriceString;
            }

            // Fallback for an unknown id: the first product id followed by " products", e.g. "abc
            // products". With no products at all, the result is just " products".
            return controller.products.all.Select((item) => item.definition.id).FirstOrDefault() + " products";
        }

    }
}
