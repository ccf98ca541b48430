using System;
using System.Linq;
using Calrorio.DataConnection.Model;
using static Calrorio.DataConnection.Translations;

namespace Calrorio.DataConnection.LocalDb
{
    /// <summary>
    /// The table contains any notification written by the server.
    /// </summary>
    public interface INotificationTable : IDatabaseRemote
    {
        /// <summary>
        /// Send a notification
        /// </summary>
        /// <param name="notification"></param>
        void SendNotification(Notification notification);

        /// <summary>
        /// mark a notification as read.
        /// </summary>
        /// <param name="notificationId"></param>
        void Read(string notificationId);
        /// <summary>
        /// Marks that a user have read about that something changed on a child.
        /// </summary>
        /// <param name="notificationId">The parent notification ID</param>
        /// <param name="childId">The Child UserDataId</param>
        void ReadChild(string notificationId, string childId);

        /// <summary>
        /// Get the state of the connection.
        /// </summary>
        /// <returns></returns>
        DatabaseState GetState();

        /// <summary>
        /// Get the notification for a users
        /// </summary>
        /// <param name="id">a user id.</param>
        /// <param name="language">the language you want the text to be sent.</param>
        /// <returns></returns>
        Notification[] GetUserNotifications(string id, Lang language);

        /// <summary>
        /// select some items based on predictate and an ordering based An predictate. both are usually lambdas.
        /// </summary>
        /// <param name="predictate">The predictate used to exclude items from the list.</param>
        /// <param name="orderPredictate">The predictate used for ordering items in the list.</param>
        /// <param name="language">The language the items should appear aas.</param>
        /// <returns></returns>
        Notification[] SelectItems(Func<Notification, bool> predictate, Func<Notification, int> orderPredictate, Lang language);

        /// <summary>
        /// An overload of the method that does not need a language.
        /// </summary>
        /// <param name="predictate"></param>
        /// <param name="orderPredictate"></param>
        /// <returns></returns>
        Notification[] SelectItems(Func<Notification, bool> predictate, Func<Notification, int> orderPredictate);
    }
}
