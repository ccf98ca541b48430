/*
 * Sends, fetches and marks notifications through APIRequestHandler.SendApiCall, and reports
 * outcomes only through the given callbacks. Data is split by owner: the signed-in account uses
 * the "notifications" path and each child uses "child/{id}/notifications". Every fetched batch is
 * stamped with the id it was fetched for. Marking as read picks between the same two paths by
 * comparing the given userId with AccountHandler.apiAccountId. When a PUT or POST is built and
 * handed off, any exception thrown at that point is reported as DESERIALIZATION_FAILED.
 */
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;
using static Calrorio.DataConnection.Translations;


namespace Calrorio.DataConnection.API
{

    public class NotificationEndpoint : INotificationEndpoint
    {
        #region Other Interfaces
        /// <summary>
        /// Sends no request: the current local time is passed to the callback at once, before this
        /// method returns.
        /// </summary>
        public void GetLatestUpdate(Action<DateTime> callback, ErrorMessage errorCallback)
        {
            callback.Invoke(DateTime.Now);
        }
        #endregion

        #region Endpoint
        /// <summary>
        /// The body is {"notificationIds":[...]} built from Parameters. The response body is
        /// ignored, and callback runs with no arguments once the PUT succeeds.
        /// </summary>
        void ReadChildNotifications(Action callback, ErrorMessage errorCallback, string[] notificationIds, string childId)
        {
            try
            {
                var param = new Parameters() { notificationIds = notificationIds };
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    body = JsonConvert.SerializeObject(param),
                    path = $"child/{childId}/notifications",
                    type = RequestType.PUT,
                    apiCallback = (apiResponseBody) => callback(),
                    errorCallback = errorCallback
                });
            }
            catch (Exception e)
            {
                errorCallback(e.Message, ErrorCode.DESERIALIZATION_FAILED);
            }
        }

        /// <summary>
        /// Same PUT body as the child version, but sent to the signed-in account's own path.
        /// </summary>
        void ReadNotifications(Action callback, ErrorMessage errorCallback, string[] notificationIds)
        {
            try
            {
                var param = new Parameters() { notificationIds = notificationIds };
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    body = JsonConvert.SerializeObject(param),
                    path = $"notifications",
                    type = RequestType.PUT,
                    apiCallback = (apiResponseBody) => callback(),
                    errorCallback = errorCallback
                });
            }
            catch (Exception e)
            {
                errorCallback(e.Message, ErrorCode.DESERIALIZATION_FAILED);
            }
        }

        /// <summary>
        /// The notification is serialized as given and POSTed; the reply is not read.
        /// </summary>
        public void SendData(Action callback, ErrorMessage errorCallback, Notification notification)
        {
            try
            {
                APIRequestHandler.SendApiCall(new APIRequest()
                {
                    body = JsonConvert.SerializeObject(notification),
                    path = $"notifications",
                    type = RequestType.POST,
                    apiCallback = (apiResponseBody) => callback(),
                    errorCallback = errorCallback
                });
            }
            catch (Exception e)
            {
                errorCallback(e.Message, ErrorCode.DESERIALIZATION_FAILED);
            }
        }

        /// <summary>
        /// The callback can run several times, once per batch, in whatever order responses arrive.
        /// For children [A, me, B] it runs three times: for me, A and B. An empty list still
        /// fetches the account's own notifications. A null list sends nothing and reports
        /// AUTHENTICATION_FAILED.
        /// </summary>
        public void GetItems(Action<Notification[], Lang, string> callback, ErrorMessage errorCallback, Lang language)
        {
            var children = AccountHandler.GetChildrenIds();
            if (children != null)
            {
                GetMyItems(callback, errorCallback, language);
                foreach (var child in children)
                {
                    // The account's own id is skipped here so its notifications are not fetched a
                    // second time through the child path.
                    if (child != AccountHandler.apiAccountId)
                    {
                        GetChildItems(callback, errorCallback, language, child);
                    }
                }
            }
            else
            {
                errorCallback("Not Logged In", ErrorCode.AUTHENTICATION_FAILED);
            }
        }

        void GetMyItems(Action<Notification[], Lang, string> callback, ErrorMessage errorCallback, Lang language)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = $"notifications",
                query = $"{APIRequest.LANGUEGEQUERY}={language}",
                apiCallback = (apiResponseBody) =>
                {
                    var notifications = JsonConvert.DeserializeObject<Notification[]>(apiResponseBody);
                    foreach (var notification in notifications)
                    {
                        // Each notification gets the id of the account its batch was fetched for,
                        // so merged results can be told apart.
                        notification.userId = AccountHandler.apiAccountId;
                    }
                    // The callback is passed the language that was requested and the owner id.
                    callback(notifications, language, AccountHandler.apiAccountId);
                },
                errorCallback = (message, code) => errorCallback(message, code)
            });
        }

        void GetChildItems(Action<Notification[], Lang, string> callback, ErrorMessage errorCallback, Lang language, string childId)
        {
            APIRequestHandler.SendApiCall(new APIRequest()
            {
                path = $"child/{childId}/notifications",
                query = $"{APIRequest.LANGUEGEQUERY}={language}",
                apiCallback = (apiResponseBody) =>
                {
                    var notifications = JsonConvert.DeserializeObject<Notification[]>(apiResponseBody);
                    foreach (var notification in notifications)
                    {
                        notification.userId = childId;
                    }
                    callback(notifications, language, childId);
                },
                errorCallback = (message, code) => errorCallback(message, code)
            });
        }

        public void ReadNotifications(Action callback, ErrorMessage errorCallback, string[] notificationIds, string userId)
        {
            // An id matching the signed-in account goes to the own-notifications path; any other
            // id is treated as a child id.
            if (AccountHandler.apiAccountId == userId)
            {
                ReadNotifications(callback, errorCallback, notificationIds);
            }
            else
            {
                ReadChildNotifications(callback, errorCallback, notificationIds, userId);
            }
        }

        #endregion


        /// <summary>
        /// Its public field name becomes the JSON key, giving bodies like
        /// {"notificationIds":["a","b"]}.
        /// </summary>
        public class Parameters
        {
            public string[] notificationIds;
        }

    }
}
