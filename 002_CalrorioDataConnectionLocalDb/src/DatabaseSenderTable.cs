/*
 * Queues user-specific items locally and sends them to an endpoint as one batch per user with
 * permission. SendData stamps and stores an item, and SendIfNeeded groups items that are not in
 * flight by user, marks them and calls the endpoint. DataSent moves confirmed items from mElements
 * to mSentElements and raises OnChanged, and OnChangedReturned later empties mSentElements.
 * GetNotSent lists both lists, so items stay visible until that clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using ErrorMessage = Calrorio.DataConnection.API.ErrorMessage;

namespace Calrorio.DataConnection.LocalDb
{
    public class
        DatabaseSenderTable<T> : DatabaseTableBase<T>,
            IDataSender<T> where T : BooksUserSpecificData
    {
        /// <summary>
        /// Raised after each confirmed batch.
        /// </summary>
        internal event Action OnChanged;

        protected override SavableDatabaseBase mDatabase => database;

        private SavableDatabase database = new SavableDatabase();

        /// <summary>
        /// Items in an open send request; this set is not part of SavableDatabase and is not saved.
        /// </summary>
        private readonly HashSet<T> mInFlight = new HashSet<T>();

        protected IMultipleSendEndpoint<T> mEndpoint;

        public IUserProvider mUserProvider;


        public DatabaseSenderTable(IMultipleSendEndpoint<T> endpoint, string name = "SendTable") : base(name)
        {
            mEndpoint = endpoint;
        }

        public void SendData(T data)
        {
            // The id comes from DateTime.Now.Ticks at the time of the call.
            data.id = DateTime.Now.Ticks.ToString();
            database.mElements.Add(data);
            mState.SetStateToUpToDate();
            SendIfNeeded();
        }

        /// <summary>
        /// With requireSend false the item is only stored and waits for a later SendIfNeeded.
        /// </summary>
        public void SendData(T data, bool requireSend)
        {
            data.id = DateTime.Now.Ticks.ToString();
            database.mElements.Add(data);
            mState.SetStateToUpToDate();

            if (requireSend)
                SendIfNeeded();
        }


        /// <summary>
        /// Clears the confirmed items, which GetNotSent keeps listing until this runs.
        /// </summary>
        internal void OnChangedReturned()
        {
            database.mSentElements.Clear();
        }

        private void DataSent(IEnumerable<T> data)
        {
            // Only the items taken when the send started are removed; items added for the same user
            // while the send was in flight stay queued.
            mInFlight.ExceptWith(data);
            database.mElements = database.mElements.Where(element => !data.Contains(element)).ToList();
            database.mSentElements.AddRange(data);
            OnChanged?.Invoke();
        }

        public T[] GetNotSent()
        {
            return database.mElements.Concat(database.mSentElements).ToArray();
        }

        internal void SendIfNeeded()
        {
            foreach (var userId in database.mElements.Select(data => data.userId).Distinct())
            {
                if (mUserProvider.IsUserHavePermission(userId))
                {
                    // The items are taken once here, so DataSent removes only what was sent.
                    var userSpecific = database.mElements.Where(data => data.userId == userId && !mInFlight.Contains(data)).ToArray();
                    if (userSpecific.Length == 0)
                        continue;
                    mInFlight.UnionWith(userSpecific);

                    // On failure the batch leaves mInFlight but stays in mElements, so the next
                    // SendIfNeeded sends it again.
                    mEndpoint.SendData(() => DataSent(userSpecific), (message, errorCode) =>
                    {
                        mInFlight.ExceptWith(userSpecific);
                        OnErrorRecived(message, errorCode);
                    }, userSpecific, userId);
                }
            }
        }


        [Serializable]
        public class SavableDatabase : SavableDatabaseBase
        {
            public List<T> mElements = new List<T>();

            public List<T> mSentElements = new List<T>();


            public override void CopyData(string json)
            {
                base.CopyData(json);
                SavableDatabase data = JsonConvert.DeserializeObject<SavableDatabase>(json);
                mElements = data.mElements ?? mElements;
                mSentElements = data.mSentElements ?? mSentElements;
            }
        }

        /// <summary>
        /// Nothing is done here, and unsent items stay in mElements.
        /// </summary>
        protected override void OnErrorRecived(ErrorCode errorCode)
        {
        }
    }
}
