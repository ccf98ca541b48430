/*
 * Contract that sends an array of items for one user id.
 */
using System;

namespace Calrorio.DataConnection.API
{
    public interface IMultipleSendEndpoint<T>
    {
        void SendData(Action callback, ErrorMessage errorCallback, T[] data, string userId);
    }
}
