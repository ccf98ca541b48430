/*
 * Keeps notifications cached per language, refreshes them from a notification endpoint, and holds
 * outgoing notifications and read receipts until they can be sent. RefreshTable registers a
 * one-shot callback. NotForceRefresh or ForceRefresh then answer from disk, start an update check
 * through GetLatestUpdate, or report ConnectionNeeded. SetLatestUpdate fetches items only when the
 * state says an update is needed, and DataArrived hands them to SetData through the state object.
 * Read, ReadChild and SendNotification record pending work; SendIfNeeded pushes it for permitted
 * users, and the success callbacks clear the stored entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using static Calrorio.DataConnection.Translations;
using ErrorMessage = Calrorio.DataConnection.API.ErrorMessage;

namespace Calrorio.DataConnection.LocalDb
{
    public class DatabaseNotificationTable : DatabaseTableBase<Notification>, INotificationTable, IDatabaseRemote
    {
        protected override SavableDatabaseBase mDatabase => database;

        /// <summary>
        /// Holds all persisted state; the base class reaches it through the mDatabase override
        /// above.
        /// </summary>
        private SavableDatabase database = new(); //Language, items
        private INotificationEndpoint mEndpoint;


        /// <summary>
        /// Callbacks waiting for the next refresh result; SendOneTimeNotification invokes them and
        /// then clears them.
        /// </summary>
        private Action<TableState> OnDataArrived;

        /// <summary>
        /// SendIfNeeded and Read call this without a null check, so it must be assigned before
        /// either one runs.
        /// </summary>
        public IUserProvider mUserProvider;

        /// <summary>
        /// Notifications with a send request still open, so that SendIfNeeded does not send them
        /// again; this set lives outside SavableDatabase and is not saved.
        /// </summary>
        private readonly HashSet<Notification> mNotificationsInFlight = new HashSet<Notification>();


        public DatabaseNotificationTable(INotificationEndpoint endpoint, string name = "Table") : base(name)
        {
            mEndpoint = endpoint;
            // Refresh requests raised by the state object run a forced refresh.
            mState.RefreshReqested += ForceRefresh;
        }

        /// <summary>
        /// With forced set, an online table goes straight to the server and skips the disk and
        /// Local shortcut in NotForceRefresh.
        /// </summary>
        public void RefreshTable(Action<TableState> callback, bool forced)
        {
            // The callback is queued: if two refreshes overlap, every caller is told the result,
            // and only once.
            OnDataArrived += callback;
            if (forced)
            {
                ForceRefresh();
            }
            else
            {
                NotForceRefresh();
            }
        }

        public void RefreshTable(Action<TableState> callback)
        {
            RefreshTable(callback, false);
        }

        /// <summary>
        /// Answers from local data when it can and contacts the server only otherwise; for example,
        /// a table whose state reads Local after LoadFromDisk answers Local at once and sends no
        /// request.
        /// </summary>
        private void NotForceRefresh()
        {
            var state = mState.GetOfflineState();

            // Data not yet read from disk is loaded first and the state read again, so the Local
            // check below sees the loaded result.
            if (state == TableState.LoadingOffline)
            {
                LoadFromDisk();
                state = mState.GetOfflineState();
            }

            if (state == TableState.Local)
            {
                SendOneTimeNotification(state);
                return;
            }

            if (APIRequestHandler.IsOnline)
            {
                // A check that is already running is not started again; the callback just added is
                // answered when that check completes.
                if (mState.IsNotRefreshIng())
                {
                    mState.UpdateCheckRequested();
                    mEndpoint.GetLatestUpdate(SetLatestUpdate, OnErrorRecived);
                }
            }
            else
            {
                // Reached only when the data is not Local and there is no connection.
                SendOneTimeNotification(TableState.ConnectionNeeded);
            }
        }

        /// <summary>
        /// When online this asks for the server's latest update time and ignores local data; when
        /// offline it falls back to what the disk holds and reports that state.
        /// </summary>
        public void ForceRefresh()
        {
            if (APIRequestHandler.IsOnline)
            {
                if (mState.IsNotRefreshIng())
                {
                    mState.UpdateCheckRequested();
                    mEndpoint.GetLatestUpdate(SetLatestUpdate, OnErrorRecived);
                }
            }
            else
            {
                var state = mState.GetOfflineState();

                if (state == TableState.LoadingOffline)
                {
                    LoadFromDisk();
                    state = mState.GetOfflineState();
                }

                SendOneTimeNotification(state);
            }
        }

        /// <summary>
        /// Entries are matched by createdAt and userId, not by reference, so the entry is found
        /// even after the stored list has been refilled from JSON.
        /// </summary>
        private void OnNotificationSent(Notification notification)
        {
            database.mNotificationsNotSent.RemoveAll(not =>
                not.createdAt == notification.createdAt && not.userId == notification.userId);
        }

        /// <summary>
        /// notificationIds is the stored list itself, not a copy, so ids added to it while the
        /// request was open are also removed from every language list and cleared.
        /// </summary>
        private void OnNotificationReadReturned(IEnumerable<string> notificationIds, string userId)
        {
            foreach (var lang in database.mElements.Keys)
            {
                database.mElements[lang].RemoveAll(not => notificationIds.Contains(not.id));
            }

            // A user whose entry has gone from the dictionary makes this line do nothing.
            database.mNotificationIds.GetValueOrDefault(userId)?.Clear();
        }

        private void DataArrived(Notification[] datas, Lang language, string userId)
        {
            DatabaseMessageHandler.LogDebug("Data Arrived " + typeof(Notification).Name + " " + additionalName);
            mState.RemoteDataArrived(() => SetData(datas, language, userId));
        }

        /// <summary>
        /// Every waiting refresh callback gets ConnectionNeeded, whatever the error code.
        /// </summary>
        protected override void OnErrorRecived(ErrorCode errorCode)
        {
            // Errors keep pending read receipts and unsent notifications stored for a later send.
            SendOneTimeNotification(TableState.ConnectionNeeded);
        }

        /// <summary>
        /// Result callback of GetLatestUpdate; when no update is needed, the waiting callbacks get
        /// Downloaded straight away.
        /// </summary>
        void SetLatestUpdate(DateTime date)
        {
            mState.LatestUpdateArrived(date);
            if (mState.NeedsUpdate())
            {
                mState.UpdateRequestSent();
                // Items are always requested in English; the language passed back to DataArrived
                // picks the list they go into.
                mEndpoint.GetItems(DataArrived, OnErrorRecived, Lang.en);
            }
            else
            {
                SendOneTimeNotification(TableState.Downloaded);
            }
        }

        //sets the localized data
        private void SetData(Notification[] datas, Lang language, string userId)
        {
            // Replaces only this user's notifications in that language: a list with two items of
            // user A and one of user B that receives three items for A ends up holding B's one
            // item plus the three new ones.
            if (!database.mElements.ContainsKey(language))
                database.mElements.Add(language, new List<Notification>());

            database.mElements[language] = database.mElements[language].Where(item => item.userId != userId)
                .Concat(datas)
                .ToList();

            SendOneTimeNotification(TableState.Downloaded);
        }

        /// <summary>
        /// Stamps the time that OnNotificationSent matches on. Storing the notification in the
        /// unsent list lets it survive a save, and marking it in flight before the send makes
        /// SendIfNeeded skip it.
        /// </summary>
        public void SendNotification(Notification notification)
        {
            notification.createdAt = DateTime.Now;
            database.mNotificationsNotSent.Add(notification);
            mNotificationsInFlight.Add(notification);
            Send(notification);
        }

        /// <summary>
        /// Both outcomes clear the in-flight mark, but only success removes the notification from
        /// the unsent list, so a failed one is sent again by the next SendIfNeeded.
        /// </summary>
        private void Send(Notification notification)
        {
            mEndpoint.SendData(() => { mNotificationsInFlight.Remove(notification); OnNotificationSent(notification); },
                (message, errorCode) => { mNotificationsInFlight.Remove(notification); OnErrorRecived(message, errorCode); }, notification);
        }

        /// <summary>
        /// Users without permission keep their read receipts and unsent notifications until a later
        /// call.
        /// </summary>
        public void SendIfNeeded()
        {
            foreach (var userId in database.mNotificationIds.Keys)
            {
                // Empty lists are skipped, so a user whose receipts were already acknowledged
                // sends nothing.
                if (mUserProvider.IsUserHavePermission(userId) && database.mNotificationIds[userId].Count > 0)
                {
                    // The stored list goes to the success callback, while ids.ToArray() gives the
                    // endpoint a snapshot.
                    var ids = database.mNotificationIds[userId];
                    mEndpoint.ReadNotifications(
                        () => OnNotificationReadReturned(ids, userId), OnErrorRecived,
                        ids.ToArray(), userId);
                }
            }

            foreach (var not in database.mNotificationsNotSent)
            {
                // HashSet.Add returns false for an item that is already in flight, so one call
                // both checks the item and marks it.
                if (mUserProvider.IsUserHavePermission(not.userId) && mNotificationsInFlight.Add(not))
                {
                    Send(not);
                }
            }
        }

        /// <summary>
        /// The id is stored before the send, so a failed request keeps it for the next
        /// SendIfNeeded.
        /// </summary>
        public void Read(string notificationId)
        {
            // With no logged-in user there is no one to send the receipt for.
            string loggedInUserId = mUserProvider.GetLoggedInUser()?.id;
            if (loggedInUserId == null)
                return;
            if (!database.mNotificationIds.ContainsKey(loggedInUserId))
                database.mNotificationIds.Add(loggedInUserId, new List<string>());

            database.mNotificationIds[loggedInUserId].Add(notificationId);
            SendIfNeeded();
        }

        /// <summary>
        /// Works like Read, but keyed by the given childId rather than the logged-in user.
        /// </summary>
        public void ReadChild(string notificationId, string childId)
        {
            if (!database.mNotificationIds.ContainsKey(childId))
                database.mNotificationIds.Add(childId, new List<string>());

            database.mNotificationIds[childId].Add(notificationId);
            SendIfNeeded();
        }

        /// <summary>
        /// Returns the user's unread notifications and also hides ids still in their pending read
        /// list, so a locally read item disappears before the server confirms it. With no cached
        /// lists the result is empty; for a language with no list, the first stored list is used.
        /// </summary>
        public Notification[] GetUserNotifications(string userId, Lang language)
        {
            if (database.mElements.Count == 0)
                return new Notification[0];

            if (database.mNotificationIds.ContainsKey(userId) && database.mNotificationIds[userId].Count > 0)
            {
                var readList = database.mNotificationIds[userId];
                if (database.mElements.ContainsKey(language))
                {
                    return database.mElements[language]
                        .Where(item => !item.read && !readList.Contains(item.id) && item.userId == userId).ToArray();
                }
                else
                {
                    // Which language comes first depends on Dictionary enumeration order.
                    return database.mElements.First().Value
                        .Where(item => !item.read && !readList.Contains(item.id) && item.userId == userId).ToArray();
                }
            }

            if (database.mElements.ContainsKey(language))
            {
                return database.mElements[language]
                    .Where(item => !item.read && item.userId == userId).ToArray();
            }

            return database.mElements.First().Value
                .Where(item => !item.read && item.userId == userId).ToArray();
        }

        /// <summary>
        /// Flattens every language list, so a notification stored under two languages appears
        /// twice.
        /// </summary>
        public Notification[] GetAll()
        {
            return database.mElements.Values.SelectMany(list => list).ToArray();
        }

        public Notification[] SelectItems(Func<Notification, bool> predictate, Func<Notification, int> orderPredictate)
        {
            // English is the language that SetLatestUpdate requests.
            return SelectItems(predictate, orderPredictate, Lang.en);
        }

        public Notification[] SelectItems(Func<Notification, bool> predictate, Func<Notification, int> orderPredictate,
            Lang language)
        {
            // A language never loaded gives an empty array, and a null orderPredictate keeps the
            // stored order.
            if (!database.mElements.ContainsKey(language))
                return new Notification[0];
            return orderPredictate != null
                ? database.mElements[language].Where(predictate).OrderBy(orderPredictate).ToArray()
                : database.mElements[language].Where(predictate).ToArray();
        }

        public DatabaseState GetState()
        {
            return mState;
        }

        /// <summary>
        /// Each registered callback runs once and is then dropped, so a later result does not reach
        /// earlier callers again.
        /// </summary>
        private void SendOneTimeNotification(TableState state)
        {
            OnDataArrived?.Invoke(state);
            OnDataArrived = null;
        }


        /// <summary>
        /// Serialized state of the table; CopyData keeps the current value of any collection that
        /// the JSON leaves null.
        /// </summary>
        [Serializable]
        public class SavableDatabase : SavableDatabaseBase
        {
            //Key language
            //value list of element in the language

            public Dictionary<Lang, List<Notification>> mElements = new Dictionary<Lang, List<Notification>>();

            // user id,  where the user got the notification
            public Dictionary<string, List<string>> mNotificationIds = new Dictionary<string, List<string>>();

            /// <summary>
            /// Notifications created locally and not yet confirmed by the endpoint.
            /// </summary>
            public List<Notification> mNotificationsNotSent = new List<Notification>();


            public override void CopyData(string json)
            {
                base.CopyData(json);
                SavableDatabase data = JsonConvert.DeserializeObject<SavableDatabase>(json);
                mElements = data.mElements ?? mElements;
                mNotificationIds = data.mNotificationIds ?? mNotificationIds;
                mNotificationsNotSent = data.mNotificationsNotSent ?? mNotificationsNotSent;
            }
        }
    }
}
