/*
 * Two send contracts: one sends a single object and reports bare success, the other sends an array
 * and returns a ReturnT.
 */
using System;

namespace Calrorio.DataConnection.API
{
    public interface ISendEndpoint<T>
    {
        void SendData(Action callback, ErrorMessage errorCallback, T data);
    }

    public interface ISendEndpoint<T, ReturnT>
    {
        void SendData(Action<ReturnT> callback, ErrorMessage errorCallback, T[] data);
    }
}
