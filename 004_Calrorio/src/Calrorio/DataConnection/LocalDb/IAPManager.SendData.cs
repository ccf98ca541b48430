using System;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Calrorio.DataConnection.LocalDb
{
    internal partial class IAPManager
    {
        /// <summary>
        /// Sends the validated purchase to the server: a Google Play one with its token and order,
        /// an App Store one with its transaction and the receipt's payload.
        /// </summary>
        private void SendData(IPurchaseReceipt purchase, Action<SubscriptionSentState, string> callback, string receipt)
        {
            SubscriptionData data;
            if (purchase is GooglePlayReceipt googlePurchase)
            {
                data = new SubscriptionDataAndroid { productId = googlePurchase.productID, purchaseToken = googlePurchase.purchaseToken, orderId = googlePurchase.orderID };
            }
            else
            {
                data = new SubscriptionDataIOS { productId = purchase.productID, transactionId = purchase.transactionID, receipt = JsonConvert.DeserializeObject<IOSReceipt>(receipt)?.Payload };
            }
            DatabaseTables.subscription.SendData(callback, data);
        }
    }
}
