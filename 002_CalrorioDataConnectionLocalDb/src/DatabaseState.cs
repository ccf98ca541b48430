/*
 * Tracks whether one locally cached data set is current against a remote source, as a state
 * machine that raises UpdatedEvent on every state assignment. Callers report progress in turn: the
 * local load (LocalDataLoaded or NoDataLoaded), an update check, the remote timestamp through
 * LatestUpdateArrived, the request through UpdateRequestSent, then RemoteDataArrived or
 * OnErrorRecived. Instances in connectedStates act as dependencies. Remote data is applied only
 * when all of them are UpToDate; otherwise the apply callback is held and run later from their
 * UpdatedEvent. A newer remote date also raises RefreshReqested on each connected state.
 */
using Calrorio.DataConnection.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.DataConnection.LocalDb
{
    public class DatabaseState
    {
        public delegate void SimpleDelegate();
        /// <summary>
        /// Handlers receive the new state first, then the previous one.
        /// </summary>
        public delegate void Updated(State newValue,State oldValue);



        public event Updated UpdatedEvent;
        public event SimpleDelegate RefreshReqested;
        public DateTime LatestUpdate { get; private set; } = DateTime.MinValue;
        /// <summary>
        /// Serves both as the dependency set checked before applying data and as the set notified
        /// to refresh; unsubscribing walks the current list, so entries removed after subscribing
        /// keep their handler.
        /// </summary>
        public List<DatabaseState> connectedStates = new List<DatabaseState>();

        public enum State
        {
            LoadingOffline,
            Offline,
            NoData,
            DataNotSet,
            UpdateCheckRequested,
            NeedsUpdate,
            UpdateRequested,
            DataArrived,
            WaitingForDependency,
            UpToDate,
        }

        public State mState
        {
            get { return state; }
            // Fires even when the value is unchanged (OnErrorRecived reassigns LoadingOffline),
            // and handlers run synchronously inside this setter.
            protected set
            {
                var oldState = state;
                state = value;
                UpdatedEvent?.Invoke(value, oldState);
            }
        }
        private volatile State state;
        /// <summary>
        /// Holds the apply callback while waiting on dependencies; UnSubscribeToDependencyChanged
        /// treats a non-null value as "handlers are attached".
        /// </summary>
        SimpleDelegate mSetDataDelegate;

        /// <summary>
        /// Set by LatestUpdateArrived and copied into LatestUpdate when data is applied; if no date
        /// arrived first, the last stored value (initially MinValue) is used.
        /// </summary>
        DateTime RemoteDate { get; set; } = DateTime.MinValue;

        public void LocalDataLoaded(DateTime latestUpdate)
        {
            mState = State.Offline;
            LatestUpdate = latestUpdate;
        }

        public void NoDataLoaded()
        {
            mState = State.NoData;
            LatestUpdate = DateTime.MinValue;
        }

        public void SetStateToUpToDate()
        {
            mState = State.UpToDate;
        }

        /// <summary>
        /// Every state not listed, including in-flight ones such as UpdateRequested, reports Local.
        /// </summary>
        public TableState GetOfflineState()
        {
            switch (mState)
            {
                case State.LoadingOffline:
                    return TableState.LoadingOffline;
                case State.NoData:
                case State.DataNotSet:
                    return TableState.ConnectionNeeded;
                default:
                    return TableState.Local;
            }
        }

        /// <summary>
        /// NoData counts as needing an update without any timestamp comparison.
        /// </summary>
        public bool NeedsUpdate() => mState == State.NeedsUpdate || mState == State.NoData;

        /// <summary>
        /// True only for resting states; false while a check, request or dependency wait is in
        /// progress, and for DataNotSet.
        /// </summary>
        public bool IsNotRefreshIng()
        {
            var state = this.mState;
            if (state == State.LoadingOffline ||
                state == State.Offline ||
                state == State.NoData ||
                state == State.NeedsUpdate ||
                state == State.UpToDate)
            {
                return true;
            }

            return false;
        }



        public void UpdateCheckRequested()
        {
            var state = this.mState;

            // NoData, DataNotSet and in-progress states ignore the request, so a running check is
            // not restarted.
            if (state == State.LoadingOffline ||
                state == State.Offline ||
                state == State.NeedsUpdate ||
                state == State.UpToDate)
            {
                mState = State.UpdateCheckRequested;
            }
        }

        public void LatestUpdateArrived(DateTime remoteLatestUpdate)
        {
            var state = this.mState;
            // Without local data there is nothing to compare, and the remote date is not stored
            // either.
            if (state == State.LoadingOffline || state == State.NoData || state == State.DataNotSet)
            {
                return;
            }
            // Equal counts as current: local 10:00 and remote 10:00 gives UpToDate, while remote
            // 10:05 gives NeedsUpdate.
            bool areWeUpToDate = remoteLatestUpdate <= this.LatestUpdate;
            RemoteDate = remoteLatestUpdate;
            if (areWeUpToDate)
            {
                mState = State.UpToDate;
            }
            else
            {
                mState = State.NeedsUpdate;
                foreach (var connectedState in connectedStates)
                {
                    connectedState.RefreshReqested?.Invoke();
                }
            }
        }

        internal bool RemoteDataNeeded()
        {
            if (mState == State.NoData || mState == State.DataNotSet)
            {
                return true;
            }

            return false;
        }

        public void UpdateRequestSent()
        {
            switch (mState)
            {
                // NoData is not accepted here, so a state that has never loaded data stays NoData
                // when a request is sent.
                case State.Offline:
                case State.NeedsUpdate:
                case State.UpToDate:
                    break;
                default:
                    return;
            }

            mState = State.UpdateRequested;
        }

        public void RemoteDataArrived(SimpleDelegate setDataDelegate)
        {
            // An empty connectedStates passes this check, so the data is applied at once.
            if (AreDepenenciesUpToDate())
            {
                mState = State.UpToDate;
                LatestUpdate = RemoteDate;
                setDataDelegate?.Invoke();
                return;
            }
            else
            {
                SubscribeToDependencyChanged(setDataDelegate);
                // States without usable local data become DataNotSet so GetOfflineState keeps
                // reporting ConnectionNeeded.
                if (mState == State.LoadingOffline ||
                    mState == State.NoData ||
                    mState == State.DataNotSet
                    )
                {
                    mState = State.DataNotSet;
                }
                else
                {
                    mState = State.WaitingForDependency;
                }
            }
        }

        /// <summary>
        /// Runs on every state change of any dependency; any change short of all UpToDate forces
        /// WaitingForDependency, even from DataNotSet.
        /// </summary>
        private void DependencyChanged(State newValue, State oldValue)
        {
            if (AreDepenenciesUpToDate())
            {
                mState = State.UpToDate;
                LatestUpdate = RemoteDate;
                mSetDataDelegate?.Invoke();
                // Detaching after the callback ensures it runs once per subscription.
                UnSubscribeToDependencyChanged();
            }
            else
            {
                mState = State.WaitingForDependency;
            }
        }


        /// <summary>
        /// Scans every entry with no early exit; an empty list yields true.
        /// </summary>
        private bool AreDepenenciesUpToDate()
        {
            bool allUp = true;
            foreach (var dependency in connectedStates)
            {
                if (!dependency.mState.Equals(State.UpToDate))
                {
                    allUp = false;
                }
            }

            return allUp;
        }

        public void SubscribeToDependencyChanged(SimpleDelegate dependenciesOkayCallback)
        {
            // Repeated calls without unsubscribing attach the handler again, so DependencyChanged
            // then runs once per attachment, and the callback is overwritten.
            mSetDataDelegate = dependenciesOkayCallback;
            foreach (var state in connectedStates)
            {
                state.UpdatedEvent += DependencyChanged;
            }
        }

        public void UnSubscribeToDependencyChanged()
        {
            if (mSetDataDelegate == null)
            {
                return;
            }

            foreach (var state in connectedStates)
            {
                state.UpdatedEvent -= DependencyChanged;
            }
            mSetDataDelegate = null;
        }

        public void OnErrorRecived()
        {
            // Loading stays loading; an in-flight update or NeedsUpdate returns to NeedsUpdate so
            // it can be retried; no data stays NoData; every other state falls back to Offline.
            switch (mState)
            {
                case State.LoadingOffline:
                    mState = State.LoadingOffline;
                    return;
                case State.UpdateRequested:
                case State.DataArrived:
                case State.NeedsUpdate:
                    mState = State.NeedsUpdate;
                    return;
                case State.DataNotSet:
                case State.NoData:
                    mState = State.NoData;
                    return;
            }

            mState = State.Offline;
        }
    }
}
