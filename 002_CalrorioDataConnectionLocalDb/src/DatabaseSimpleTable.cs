/*
 * Caches one list of items from an endpoint and refreshes it with a one-shot callback.
 * RefreshTable registers the callback. NotForceRefresh answers from disk when the state is Local;
 * otherwise an online check asks for the latest update time, and SetLatestUpdate fetches items
 * only when the state says an update is needed. DataArrived passes SetData to the state object,
 * and SetData replaces the whole list and answers the waiting callbacks. The list is saved through
 * the nested SavableDatabase.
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
    public class DatabaseSimpleTable<T> : DatabaseTableBase<T>, IDataProviderSimple<T>, IDatabaseManagable
    {
        protected override SavableDatabaseBase mDatabase => database;

        private SavableDatabase database = new(); //Language, items
        private Endpoint<T> mEndpoint;


        /// <summary>
        /// Callbacks waiting for the next refresh result; they are cleared after each invocation.
        /// </summary>
        private Action<TableState> OnDataArrived;


        public DatabaseSimpleTable(Endpoint<T> endpoint, string name = "Table") : base(name)
        {
            mEndpoint = endpoint;
            mState.RefreshReqested += ForceRefresh;
        }

        /// <summary>
        /// With forced set, an online table asks the server and skips the disk and Local shortcut.
        /// </summary>
        public void RefreshTable(Action<TableState> callback, bool forced)
        {
            // Every caller's callback is kept and each is invoked at most once.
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
        /// Loads from disk if needed, answers at once when the state is Local, and otherwise checks
        /// with the server when online or reports ConnectionNeeded.
        /// </summary>
        private void NotForceRefresh()
        {
            var state = mState.GetOfflineState();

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
                // An update check already running is not started again; the new callback waits for
                // its result.
                if (mState.IsNotRefreshIng())
                {
                    mState.UpdateCheckRequested();
                    mEndpoint.GetLatestUpdate(SetLatestUpdate, OnErrorRecived);
                }
            }
            else
            {
                SendOneTimeNotification(TableState.ConnectionNeeded);
            }
        }

        /// <summary>
        /// Also runs when the state object raises RefreshReqested; offline it reports whatever
        /// state the disk data gives.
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
        /// Items are requested only when the state says an update is needed, always with Lang.en.
        /// </summary>
        public void SetLatestUpdate(DateTime date)
        {
            mState.LatestUpdateArrived(date);
            if (mState.NeedsUpdate())
            {
                mState.UpdateRequestSent();
                mEndpoint.GetItems(DataArrived, OnErrorRecived, Lang.en);
            }
        }

        public T[] GetItems()
        {
            return database.mElements.ToArray();
        }

        public void DataArrived(T[] datas, Lang language)
        {
            DatabaseMessageHandler.LogDebug("Data Arrived " + typeof(T).Name + " " + additionalName);
            // The state object receives SetData as a delegate and decides when it runs.
            mState.RemoteDataArrived(() => SetData(datas, language));
        }

        protected override void OnErrorRecived(ErrorCode errorCode)
        {
            // Every waiting callback gets ConnectionNeeded, whatever the error code.
            SendOneTimeNotification(TableState.ConnectionNeeded);
        }

        //sets the localized data
        private void SetData(T[] datas, Lang language)
        {
            // Replaces the whole list with the received items.
            database.mElements = datas.ToList();
            // Callbacks get the offline state read after the replacement, not a fixed Downloaded
            // value.
            OnDataArrived?.Invoke(mState.GetOfflineState());
            OnDataArrived = null;
        }

        public DatabaseState GetState()
        {
            return mState;
        }

        /// <summary>
        /// Each callback is invoked once and then dropped.
        /// </summary>
        private void SendOneTimeNotification(TableState state)
        {
            OnDataArrived?.Invoke(state);
            OnDataArrived = null;
        }

        private bool ServerConnected()
        {
            return true;
        }


        [Serializable]
        public class SavableDatabase : SavableDatabaseBase
        {
            //Key language
            //value list of element in the language

            public List<T> mElements = new List<T>();


            /// <summary>
            /// Runs the base copy first, then keeps the current list if the JSON has none.
            /// </summary>
            public override void CopyData(string json)
            {
                base.CopyData(json);
                SavableDatabase data = JsonConvert.DeserializeObject<SavableDatabase>(json);
                mElements = data.mElements ?? mElements;
            }
        }
    }
}
