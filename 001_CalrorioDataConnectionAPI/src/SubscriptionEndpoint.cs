/*
 * Starts trials and sends store purchase data to the API through APIRequestHandler.SendApiCall.
 * StartTrial POSTs to "startTrial" with no body and deserializes the reply into a Subscription.
 * The iOS and Android SendData overloads differ only in their path. Both stamp the signed-in
 * account id, serialize, show the JSON through DebugUI, and POST, ignoring the reply.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;

namespace Calrorio.DataConnection.API
{

    internal class SubscriptionEndpoint : ISubscriptionEndpoint
    {

        public delegate void PostCallback(Subscription subscription);

        #region Endpoint

        public void StartTrial(Action<Subscription> callback, ErrorMessage errorCallback)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                type = RequestType.POST,
                path = $"startTrial",
                priority = 1,
                apiCallback = (apiResponseBody) =>
                {
                    var subscription = JsonConvert.DeserializeObject<Subscription>(apiResponseBody);
                    callback(subscription);
                },
                errorCallback = (message, code) => errorCallback(message, code)
            });
        }

        public void SendData(Action callback, ErrorMessage errorCallback, SubscriptionDataIOS subscriptionData)
        {
            try
            {
                // Any userId the caller set is overwritten with the signed-in account id before
                // serializing.
                subscriptionData.userId = AccountHandler.apiAccountId;

                var json = JsonConvert.SerializeObject(subscriptionData);
                // The text passed on includes the stamped userId and the full purchase data.
                DebugUI.SetText(json);
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    body = json,
                    path = $"subscription/ios",
                    type = RequestType.POST,
                    apiCallback = (apiResponseBody) => callback(),
                    errorCallback = (message, code) => errorCallback(message, code)
                });
            }
            catch (Exception e)
            {
                // A null subscriptionData throws at the userId assignment and lands here as
                // DESERIALIZATION_FAILED, with no request sent.
                errorCallback(e.Message, ErrorCode.DESERIALIZATION_FAILED);
            }
        }

        public void SendData(Action callback, ErrorMessage errorCallback, SubscriptionDataAndroid subscriptionData)
        {
            try
            {
                // The same overwrite of userId happens as in the iOS overload.
                subscriptionData.userId = AccountHandler.apiAccountId;

                var json = JsonConvert.SerializeObject(subscriptionData);
                DebugUI.SetText(json);
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    body = json,
                    path = $"subscription/android",
                    type = RequestType.POST,
                    apiCallback = (apiResponseBody) => callback(),
                    errorCallback = (message, code) => errorCallback(message, code)
                });
            }
            catch (Exception e)
            {
                // Exceptions are handled as in the iOS overload: reported as
                // DESERIALIZATION_FAILED, with no request sent.
                errorCallback(e.Message, ErrorCode.DESERIALIZATION_FAILED);
            }
        }
        #endregion

    }

}
