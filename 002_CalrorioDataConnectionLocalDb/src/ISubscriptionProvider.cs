/*
 * Declares subscription operations that report their outcome through callbacks instead of return
 * values.
 */
using Calrorio.DataConnection.Model;
using System;
using System.Data.Common;

namespace Calrorio.DataConnection.LocalDb
{
    public enum TrialStartState
    {
        TrialStarted,
        Error
    }
    public enum SubscriptionSentState
    {
        Returned,
        Error
    }
    public interface ISubscriptionProvider
    {
        /// <summary>
        /// The callback gets TrialStarted or Error, together with an error code that may be null.
        /// </summary>
        void StartTrial(Action<TrialStartState, ErrorCode?> callback);
        void SendData(Action<SubscriptionSentState, string> callback, SubscriptionData data);
    }
}
