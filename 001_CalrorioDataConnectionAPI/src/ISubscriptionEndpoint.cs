/*
 * Subscription contract that sends iOS or Android purchase data through separate SendData
 * overloads, or starts a trial.
 */
using Calrorio.DataConnection.Model;
using System;

namespace Calrorio.DataConnection.API
{
    public interface ISubscriptionEndpoint : ISendEndpoint<SubscriptionDataIOS>, ISendEndpoint<SubscriptionDataAndroid>
    {
        void StartTrial(Action<Subscription> callback, ErrorMessage errorCallback);
    }
}
