/*
 * Generic read contract for items of T. Items are fetched per language, and the latest update time
 * can be requested. Failures go to ErrorMessage with a message and an ErrorCode.
 */
using System;
using Calrorio.DataConnection.Model;
using static Calrorio.DataConnection.Translations;

namespace Calrorio.DataConnection.API
{
    public interface Endpoint<T>
    {
        void GetItems(Action<T[], Lang> callback, ErrorMessage errorCallback, Lang language);
        void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback);
    }

    public delegate void ErrorMessage(string message, ErrorCode code);
}
