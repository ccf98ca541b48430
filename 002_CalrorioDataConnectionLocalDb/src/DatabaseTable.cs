/*
 * Keeps a per-language in-memory cache of T items and refreshes it from a remote endpoint. A
 * refresh first checks the saved offline state and loads from disk when needed. When online, it
 * asks the endpoint for the latest update date and only fetches items if the state says an update
 * is needed. Fetched items reach SetData, which either replaces a language's map or merges in
 * user-specific data. Waiting callers are chained on one delegate that fires once and is then
 * cleared, and the query methods read the cached maps, returning default or empty results when a
 * language is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using UnityEngine;

namespace Calrorio.DataConnection.LocalDb
{
    /// <summary>
    /// Provides a local cache of a data table
    /// automatically checks versions of the items after update 
    /// only loads data if it needs an update
    /// </summary>
    public class DatabaseTable<T> : DatabaseTableBase<T>, IDataProvider<T>, IDataProviderGet<T>, IDatabaseRemote, IDatabaseManagable where T : DatabaseItem
    {
        /// <summary>
        /// This instance is what the mDatabase override returns, so base-class code works on the
        /// same object.
        /// </summary>
        private SavableDatabase database = new SavableDatabase();
        protected override SavableDatabaseBase mDatabase => database;

        [Serializable]
        public class SavableDatabase : SavableDatabaseBase
        {
            /// <summary>
            /// Items are keyed by language and then by item id. Ids must be unique within a
            /// language, or the ToDictionary calls in SetData throw.
            /// </summary>
            public Dictionary<Translations.Lang, Dictionary<string, T>> mElements =
                new Dictionary<Translations.Lang, Dictionary<string, T>>();

            public override void CopyData(string json)
            {
                base.CopyData(json);
                SavableDatabase loadedDb = Newtonsoft.Json.JsonConvert.DeserializeObject<SavableDatabase>(json);

                // If the JSON has no element map, the current map is kept instead of becoming
                // null.
                mElements = loadedDb.mElements ?? this.mElements;
            }
        }

        protected Endpoint<T> mEndpoint;


        /// <summary>
        /// Collects every pending refresh callback. SendOneTimeNotification invokes and then clears
        /// it.
        /// </summary>
        private Action<TableState> OnDataArrived;

        public DatabaseTable(Endpoint<T> endpoint, string name = "Table") : base(name)
        {
            mEndpoint = endpoint;
            // A refresh requested through the state object always runs as a forced refresh.
            mState.RefreshReqested += ForceRefresh;
        }


        public void RefreshTable(Action<TableState> callback, bool forced)
        {
            // A new call joins a callback that has not fired yet, so both callers are notified.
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

        private void NotForceRefresh()
        {
            TableState offlineState = mState.GetOfflineState();
            if (offlineState == TableState.LoadingOffline)
            {
                // Saved data is loaded first so the state can be read again. If it shows the table
                // as Local, no network call is made.
                LoadFromDisk();
                offlineState = mState.GetOfflineState();
            }

            //not forced refresh
            if (offlineState == TableState.Local)
            {
                SendOneTimeNotification(offlineState);
                return;
            }

            // There is no usable local data and no network, so callers are told a connection is
            // needed.
            if (!APIRequestHandler.IsOnline)
            {
                SendOneTimeNotification(TableState.ConnectionNeeded);
                return;
            }

            // While a refresh is running, this returns without notifying. The new callback stays
            // on the delegate and fires with that refresh's notification.
            if (!mState.IsNotRefreshIng()) return;

            mState.UpdateCheckRequested();
            mEndpoint.GetLatestUpdate(SetLatestUpdate, OnErrorRecived);
        }


        public void ForceRefresh()
        {
            // With no network, a forced refresh falls back to whatever state the saved data gives,
            // loading it from disk first if needed.
            if (!APIRequestHandler.IsOnline)
            {
                TableState offlineState = mState.GetOfflineState();
                if (offlineState == TableState.LoadingOffline)
                {
                    LoadFromDisk();
                    offlineState = mState.GetOfflineState();
                }

                SendOneTimeNotification(offlineState);
                return;
            }

            if (!mState.IsNotRefreshIng()) return;

            //Forced refresh
            mState.UpdateCheckRequested();
            mEndpoint.GetLatestUpdate(SetLatestUpdate, OnErrorRecived); //update items if they are newer than the latest database
        }


        private void DataArrived(T[] datas, Translations.Lang language)
        {
            DatabaseMessageHandler.LogDebug("Data Arrived " + typeof(T).Name + " " + additionalName);
            // Storing the data is handed to the state object as a callback rather than run
            // directly.
            mState.RemoteDataArrived(() => { SetData(datas, language); });
        }

        protected override void OnErrorRecived(ErrorCode errorCode)
        {
            SendOneTimeNotification(TableState.ConnectionNeeded);
        }

        private void SetLatestUpdate(DateTime date)
        {
            mState.LatestUpdateArrived(date);
            if (mState.NeedsUpdate())
            {
                mState.UpdateRequestSent();
                // Items are requested for the default language; the language the endpoint reports
                // back is passed on to SetData.
                mEndpoint.GetItems(DataArrived, OnErrorRecived, default(Translations.Lang));
            }
            else
            {
                SendOneTimeNotification(TableState.Downloaded);
            }
        }

        private void SetData(T[] datas, Translations.Lang language)
        {
            if (!database.mElements.ContainsKey(language))
            {
                database.mElements.Add(language, new Dictionary<string, T>());
            }

            // User-specific batches are merged rather than replacing the map. Example: if the map
            // holds {a: user u1, b: user u2} and [c: user u1] arrives, the result is {b, c}. Items
            // that are not user-specific are kept, and an empty batch leaves the map unchanged.
            if (datas is UserSpecificData[] sDatas)
            {
                if (sDatas.Length > 0)
                {
                    // Only the first item's user id decides which stored entries are dropped; the
                    // other items in the batch are added whatever their user.
                    string userId = sDatas[0].userId;
                    database.mElements[language] = database.mElements[language]
                        .Values.Where((item) =>
                        {
                            if (item is UserSpecificData s)
                                return s.userId != userId;
                            return true;
                        })
                        .Concat(datas)
                        .ToDictionary((item) => item.id);
                }
            }
            else
            {
                // Data that is not user-specific replaces the language's whole map.
                database.mElements[language] = datas.ToDictionary((item) => item.id);
            }

            SendOneTimeNotification(TableState.Downloaded);
        }

        public virtual T[] GetAll()
        {
            // Flattens every language, so an item stored under two languages appears twice.
            return database.mElements.Values.SelectMany(list => list.Values).ToArray();
        }

        public T GetById(string id)
        {
            // Overloads without a language use default(Translations.Lang).
            return GetById(id, default(Translations.Lang));
        }

        public T GetById(string id, Translations.Lang language)
        {
            if (!database.mElements.ContainsKey(language))
            {
                return default(T);
            }

            if (!database.mElements[language].ContainsKey(id))
            {
                return default(T);
            }

            return database.mElements[language][id];
        }

        public T SelectItem<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate)
        {
            return SelectItem(predictate, orderPredictate, default(Translations.Lang));
        }

        public T SelectItem<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate, Translations.Lang language)
        {
            if (!database.mElements.ContainsKey(language))
            {
                return default(T);
            }

            // DefaultIfEmpty makes a search with no match return default instead of throwing.
            // Without an order function, the first match follows dictionary enumeration order.
            if (orderPredictate != null)
            {
                return database.mElements[language].Values.Where(predictate).OrderBy(orderPredictate)
                    .DefaultIfEmpty(default(T)).First();
            }

            return database.mElements[language].Values.Where(predictate).DefaultIfEmpty(default(T)).First();
        }


        public T[] SelectItems<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate)
        {
            return SelectItems(predictate, orderPredictate, default(Translations.Lang));
        }

        public T[] SelectItems<TKey>(Func<T, bool> predictate, Func<T, TKey> orderPredictate, Translations.Lang language)
        {
            if (!database.mElements.ContainsKey(language))
            {
                return new T[0];
            }

            if (orderPredictate != null)
            {
                // The predicate is required; only the order function may be null.
                return database.mElements[language].Values.Where(predictate).OrderBy(orderPredictate).ToArray();
            }

            return database.mElements[language].Values.Where(predictate).ToArray();
        }

        public virtual T[] GetAll(Translations.Lang language)
        {
            if (!database.mElements.ContainsKey(language))
            {
                return new T[0];
            }

            // Returns a copy, so changing the array does not change the cache, though the items
            // themselves are shared.
            return database.mElements[language].Values.ToArray();
        }

        public DatabaseState GetState()
        {
            return mState;
        }

        private void SendOneTimeNotification(TableState state)
        {
            OnDataArrived?.Invoke(state);
            // The delegate is cleared so each callback fires at most once; a later refresh needs a
            // new callback.
            OnDataArrived = null;
        }

        /// <summary>
        /// Calls the generic selectors with int and string keys so ahead-of-time compilation
        /// creates those instantiations. It never returns normally.
        /// </summary>
        public void UsedOnlyForAOTCodeGeneration()
        {
            SelectItem<int>(null, null);
            SelectItems<int>(null, null);
            SelectItem<string>(null, null);
            SelectItems<string>(null, null);
            //no real body needed
            throw new InvalidOperationException(
                "This method is used for AOT code generation only. Do not call it at runtime.");
        }
    }
}
