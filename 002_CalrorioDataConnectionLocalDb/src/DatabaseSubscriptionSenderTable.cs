/*
 * Sends subscription purchases and trial starts to an endpoint and, once the server accepts them,
 * forces a refresh of the user table before reporting back to the caller. Errors reach the
 * caller's callback and are logged as warnings, and nothing is stored.
 */
using System;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using ErrorMessage = Calrorio.DataConnection.API.ErrorMessage;

namespace Calrorio.DataConnection.LocalDb
{
    //should not contain any state since it is not needed, error message to the user is the way to go
    internal class DatabaseSubscriptionSenderTable : ISubscriptionProvider
    {
        public DatabaseSubscriptionSenderTable(ISubscriptionEndpoint endpoint)
        {
            mEndpoint = endpoint;
        }

        /// <summary>
        /// Both success paths refresh through this provider, so it must be set before any call.
        /// </summary>
        public IUserProvider userProvider;

        protected ISubscriptionEndpoint mEndpoint;

        // SIGNAL IF SUBSCRIPTION FAILED
        public void SendData(Action<SubscriptionSentState, string> callback, SubscriptionData data)
        {
            // Returned is reported only after the forced user refresh completes, whatever state
            // that refresh ends in; data of neither platform type sends nothing and never calls
            // back.
            if (data is SubscriptionDataAndroid androidsData)
            {
                mEndpoint.SendData(() => userProvider.RefreshTable(state => { callback(SubscriptionSentState.Returned, null); }, true), (message, code) =>
                {
                    callback(SubscriptionSentState.Error, message);
                    OnErrorRecived(message, code);
                }, androidsData);
            }

            if (data is SubscriptionDataIOS iosData)
            {
                mEndpoint.SendData(() => userProvider.RefreshTable(state => { callback(SubscriptionSentState.Returned, null); }, true), (message, code) =>
                {
                    {
                        callback(SubscriptionSentState.Error, message);
                        OnErrorRecived(message, code);
                    }
                }, iosData);
            }
        }

        public void StartTrial(Action<TrialStartState, ErrorCode?> callback)
        {
            // A started trial also waits for the forced user table refresh before the caller is
            // told.
            mEndpoint.StartTrial(subscription =>
            {
                userProvider.RefreshTable((state) => { callback(TrialStartState.TrialStarted, null); }, true);
            }, (message, code) =>
            {
                // The warning is logged before the caller hears of the error, and the error code
                // is passed on.
                OnErrorRecived(message, code);
                callback(TrialStartState.Error, code);
            });
        }


        /// <summary>
        /// Only logs a warning; no retry follows.
        /// </summary>
        public void OnErrorRecived(string errorMessage, ErrorCode errorCode)
        {
            DatabaseMessageHandler.LogWarning("Subscription recived an error : " + errorMessage, errorCode);
        }
    }
}
