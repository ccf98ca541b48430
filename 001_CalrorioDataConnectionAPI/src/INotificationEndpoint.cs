/*
 * Notification contract on top of the single-item send. It fetches notifications by language with
 * each batch's owner id, reads the latest update time, and marks given ids as read for a user.
 */
using Calrorio.DataConnection.Model;
using System;
using static Calrorio.DataConnection.Translations;
namespace Calrorio.DataConnection.API
{
    public interface INotificationEndpoint : ISendEndpoint<Notification>
    {
        void GetItems(Action<Notification[], Lang, string> callback, ErrorMessage errorCallback, Lang language);
        void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback);
        void ReadNotifications(Action callback, ErrorMessage errorCallback, string[] notificationIds, string userId);
    }
}
