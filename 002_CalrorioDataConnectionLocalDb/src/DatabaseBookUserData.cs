/*
 * Keeps a local, disk-persistable table of per-user book records that merges server data with
 * saves still waiting for confirmation. A refresh request queues a one-shot callback, then either
 * answers from the offline state or queries the endpoint. Downloaded rows replace that user's
 * confirmed rows and have their book reference resolved. A save goes into a pending list and is
 * sent; when the endpoint returns, the record moves into the confirmed list. Every read merges
 * both lists by user and book, and the active-user queries narrow the result to the active Child.
 */
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calrorio.DataConnection.LocalDb
{
    public class DatabaseBookUserData : DatabaseTableBase<BookUserData>, IBookUserDataTable
    {
        protected IBookUserDataEndpoint mEndpoint;
        [Serializable]
        public class SavableChangedDatabase : DatabaseTableBase<BookUserData>.SavableDatabaseBase
        {
            /// <summary>
            /// Records confirmed by the server, either downloaded or returned from a save.
            /// </summary>
            public List<BookUserData> mElements = new List<BookUserData>();
            /// <summary>
            /// Saves sent to the endpoint whose reply has not yet arrived; SaveReturned removes
            /// them one at a time.
            /// </summary>
            public List<BookUserData> mChangedElements = new List<BookUserData>();
            public override void CopyData(string json)
            {
                // The base fields are copied first; then the same JSON is read again for this
                // type's two lists. An explicit null list in the JSON leaves the current list in
                // place.
                base.CopyData(json);
                SavableChangedDatabase database = JsonConvert.DeserializeObject<SavableChangedDatabase>(json);
                mElements = database.mElements ?? mElements;
                mChangedElements = database.mChangedElements ?? mChangedElements;
            }
        }
        private SavableChangedDatabase database = new SavableChangedDatabase();

        /// <summary>
        /// When null, the active-user queries return nothing and SendIfNeeded sends nothing.
        /// </summary>
        public IUserProvider userProvider;

        public DatabaseBookUserData(IBookUserDataEndpoint endpoint, string name = "Table") : base(name)
        {
            mEndpoint = endpoint;
        }

        /// <summary>
        /// Gives the base class the container that holds both lists.
        /// </summary>
        protected override SavableDatabaseBase mDatabase => database;
        /// <summary>
        /// Callbacks waiting for the next state report; SendOneTimeNotification invokes them all
        /// and then clears them.
        /// </summary>
        private Action<TableState> OnDataArrived;

        public void RefreshTable(Action<TableState> callback)
        {
            RefreshTable(callback, false);
        }

        public void RefreshTable(Action<TableState> callback, bool forced)
        {
            // The callback is subscribed before the refresh starts, so a notification raised
            // synchronously during the refresh still reaches it.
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

        private void NotForceRefresh()
        {
            
            // A LoadingOffline state triggers a disk load, and the state is read again afterwards.
            // Local then answers at once without touching the network.
            TableState state = mState.GetOfflineState();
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

            if (!APIRequestHandler.IsOnline)
            {
                SendOneTimeNotification(TableState.ConnectionNeeded);
                return;
            }
            // A query is already in flight, so no second one is sent; this callback stays queued
            // and is answered when that reply or error arrives.
            if (!mState.IsNotRefreshIng())
            {
                return;
            }
            SendRefreshQuery();
        }

        public void ForceRefresh()
        {

            // When offline, the cached state is reported whatever it is, including states other
            // than Local. When online, the local state is skipped and a fresh query is sent unless
            // one is already running.
            if (!APIRequestHandler.IsOnline)
            {
                TableState state = mState.GetOfflineState();
                if (state == TableState.LoadingOffline)
                {
                    LoadFromDisk();
                    state = mState.GetOfflineState();
                }
                SendOneTimeNotification(state);
                return;
            }
            
            if (!mState.IsNotRefreshIng())
            {
                return;
            }
            SendRefreshQuery();
        }

        private void SendRefreshQuery()
        {
            // The state is marked before the request goes out, which is what the IsNotRefreshIng
            // checks in both refresh paths test.
            mState.UpdateRequestSent();
            mEndpoint.GetItems(DataArrived, OnErrorRecived);
        }

        private void DataArrived(BookUserData[] datas, string userId)
        {
            DatabaseMessageHandler.LogDebug("Data Arrived BookUserData Table");

            // SetData is passed to mState.RemoteDataArrived as a delegate instead of being called
            // here.
            mState.RemoteDataArrived(delegate ()
            {
                SetData(datas, userId);
            });
        }
        
        private void SetData(BookUserData[] datas, string userId)
        {
            // Only this user's confirmed rows are dropped, so other users' downloads survive. Join
            // then groups the remaining rows together with the new ones by user and book, so
            // duplicate pairs in the download collapse into one. Pending changes are left
            // untouched.
            database.mElements.RemoveAll((BookUserData data) => data.userId == userId);
            database.mElements = Join(database.mElements, datas).ToList();
            RefreshReferences();
            SendOneTimeNotification(TableState.Downloaded);
        }

        private void RefreshReferences()
        {
            foreach (BookUserData item in database.mElements)
            {
                // Only confirmed rows get their book set; merged results from Join are new objects
                // built by MergeValues.
                item.book = DatabaseTables.bookTable.GetById(item.bookId);
            }
        }

        public void SaveReturned(BookUserData savableItem, Translations.Lang language)
        {
            // Replaces any record with the same book and user, keeping at most one confirmed entry
            // per pair, then clears the oldest pending copy for that pair.
            database.mElements.RemoveAll((BookUserData item) => item.bookId == savableItem.bookId && item.userId == savableItem.userId);
            database.mElements.Add(savableItem);

            int pendingIndex = database.mChangedElements.FindIndex((BookUserData item) => item.bookId == savableItem.bookId && item.userId == savableItem.userId);
            if (pendingIndex >= 0)
            {
                database.mChangedElements.RemoveAt(pendingIndex);
            }
        }

        public void Save(BookUserData savableItem, Translations.Lang language)
        {
            // The item stays in the pending list until SaveReturned matches it by user and book,
            // so reads overlay it on the confirmed data meanwhile and SendIfNeeded can send it
            // again.
            database.mChangedElements.Add(savableItem);
            // Both save paths pass Translations.Lang.en to the endpoint.
            mEndpoint.SaveBookUserData(SaveReturned, OnErrorRecived, Translations.Lang.en, savableItem.userId, savableItem);
        }

        public void SendIfNeeded()
        {
            // Each pending item is sent again only if a provider exists and grants permission for
            // that item's user. Items that are not sent stay pending.
            foreach (BookUserData item in database.mChangedElements)
            {
                if (userProvider != null && userProvider.IsUserHavePermission(item.userId))
                {
                    mEndpoint.SaveBookUserData(SaveReturned, OnErrorRecived, Translations.Lang.en, item.userId, item);

                }
            }
        }

        public DatabaseState GetState()
        {
            return mState;
        }

        public BookUserData[] GetAll()
        {
            return GetAll(Translations.Lang.en);
        }

        public BookUserData GetById(string id)
        {
            return GetById(id, Translations.Lang.en);
        }

        public BookUserData[] GetAll(Translations.Lang language)
        {
            // Inside each user and book group, confirmed rows come first and pending rows follow
            // in the order they were saved. Each group is folded in that order, so later pending
            // changes are applied last.
            return Join(database.mElements, database.mChangedElements).ToArray();
        }

        public BookUserData GetById(string id, Translations.Lang language)
        {
            // The id is matched on the merged record. A miss returns null rather than throwing.
            return (from BookUserData element in Join(database.mElements, database.mChangedElements)
                    where element.id.Equals(id)
                    select element).DefaultIfEmpty(null).First();
        }

        public BookUserData SelectItem<TKey>(Func<BookUserData, bool> predictate, Func<BookUserData, TKey> orderPredictate, Translations.Lang language)
        {
            IEnumerable<BookUserData> array = Join(database.mElements, database.mChangedElements);
            // A null order function keeps the grouping order; the predicate itself is always
            // applied.
            if (orderPredictate != null)
            {
                return array.Where(predictate).OrderBy(orderPredictate).DefaultIfEmpty(null).First();
            }
            return array.Where(predictate).DefaultIfEmpty(null).First();
        }

        public BookUserData SelectItem<TKey>(Func<BookUserData, bool> predictate, Func<BookUserData, TKey> orderPredictate)
        {
            return SelectItem(predictate, orderPredictate, Translations.Lang.en);
        }

        public BookUserData[] SelectItems<TKey>(Func<BookUserData, bool> predictate, Func<BookUserData, TKey> orderPredictate, Translations.Lang language)
        {
            IEnumerable<BookUserData> array = Join(database.mElements, database.mChangedElements);
            if (orderPredictate != null)
            {
                return array.Where(predictate).OrderBy(orderPredictate).ToArray();
            }
            return array.Where(predictate).ToArray();
        }

        public BookUserData[] SelectItems<TKey>(Func<BookUserData, bool> predictate, Func<BookUserData, TKey> orderPredictate)
        {
            return SelectItems(predictate, orderPredictate, Translations.Lang.en);
        }

        public BookUserData[] GetAllActiveUserData()
        {
            return GetAllActiveUserData(Translations.Lang.en);
        }

        public BookUserData[] SelectActiveUserItems(Func<BookUserData, bool> predictate, Func<BookUserData, int> orderPredictate)
        {
            return SelectActiveUserItems(predictate, orderPredictate, Translations.Lang.en);
        }

        /// <summary>
        /// Only a Child active user has records here; any other user type, or no provider, yields
        /// an empty array.
        /// </summary>
        public BookUserData[] GetAllActiveUserData(Translations.Lang language)
        {
            if (userProvider == null)
            {
                return new BookUserData[0];
            }

            User user = userProvider.GetActiveUser();

            if (user is Child child)
            {
                return GetAll().Where((BookUserData data) => data.userId == child.id).ToArray();
            }

            return new BookUserData[0];
        }

        public BookUserData[] SelectActiveUserItems(Func<BookUserData, bool> predictate, Func<BookUserData, int> orderPredictate, Translations.Lang language)
        {
            if (userProvider == null)
            {
                return new BookUserData[0];
            }

            User user = userProvider.GetActiveUser();

            if (user is Child child)
            {
                // Filtering and ordering happen on the whole table first. The user filter then
                // keeps that order, because Where does not reorder.
                return SelectItems(predictate, orderPredictate, language).Where((BookUserData data) => data.userId == child.id).ToArray();
            }

            return new BookUserData[0];
        }

        public BookUserData GetAciveUserDataByBookId(string bookId)
        {
            if(userProvider == null)
            {
                return null;
            }

            User user = userProvider.GetActiveUser();
            if(user is Child child)
            {
                // Join leaves at most one merged record per user and book, so at most one row can
                // match here.
                return GetAll().Where((BookUserData data) => data.userId == child.id && data.bookId == bookId).FirstOrDefault();
            }

            return null;
        }

        protected override void OnErrorRecived(ErrorCode errorCode)
        {
            // Logged out there is no book user data to fetch, so the table is ready as it is.
            SendOneTimeNotification(errorCode == ErrorCode.NOT_LOGGED_IN ? TableState.Local : TableState.ConnectionNeeded);
        }

        private static IEnumerable<BookUserData> Join(IEnumerable<BookUserData> oneArray, IEnumerable<BookUserData> otherArray)
        {
            // Records are grouped by user and book, so a confirmed record and its pending changes
            // collapse into one; each group is folded through MergeValues.
            return oneArray.Concat(otherArray).GroupBy((BookUserData other) => (other.userId, other.bookId)).Select((System.Linq.IGrouping<(string, string), BookUserData> group) => MySum(group));
        }

        public static BookUserData MySum(IEnumerable<BookUserData> source)
        {
            // The fold starts from an empty BookUserData. GroupBy never produces an empty group,
            // so Join always passes at least one item.
            BookUserData result = new BookUserData();
            foreach (BookUserData item in source)
            {
                result = result.MergeValues(item);
            }
            return result;
        }

        private void SendOneTimeNotification(TableState state)
        {
            // The callbacks are cleared after one invocation, so each RefreshTable call gets exactly
            // one state report; overlapping RefreshTable calls are all told the same result.
            OnDataArrived?.Invoke(state);
            OnDataArrived = null;
        }

        public void UsedOnlyForAOTCodeGeneration()
        {
            // These calls name the int and string forms of the generic selectors so that
            // ahead-of-time compilation generates them; the method is not meant to run.
            this.SelectItem<int>(null, null);
            this.SelectItems<int>(null, null);
            this.SelectItem<string>(null, null);
            this.SelectItems<string>(null, null);
            throw new InvalidOperationException("This method is used for AOT code generation only. Do not call it at runtime.");
        }
    }
}
