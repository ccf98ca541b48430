/*
 * Refreshes the configured data tables at Start and reports once all of them have answered.
 * RefreshTables marks every TableItem not ready and then asks each one to Refresh through the
 * remote table mapped to its type. Each table reports back through OnRefreshDatabaseTable, which
 * calls OnRefreshedTable. When every table is ready, eventReady is raised with whether all of them
 * loaded. Calls made while a refresh is running only add their callback to that refresh.
 */
using Calrorio.DataConnection.LocalDb;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter
{
    public class LoaderManeger : MonoBehaviour
    {
        public TableItem[] tables = new TableItem[0];

        [Serializable]
        public class TableItem
        {
            public LoaderTableType tableType;
            public bool forced = false;
            public bool loaded = false;
            public bool ready = false;
            public Action<TableItem> eventOnReady;

            public void Refresh(Action<TableItem> onReady)
            {
                eventOnReady += onReady;
                loaded = false;
                ready = false;
                if (tableMapping.ContainsKey(tableType))
                {
                    tableMapping[tableType].RefreshTable(OnRefreshDatabaseTable, forced);
                }
                else
                {
                    // A table type with no remote mapping counts as local and reports back
                    // synchronously, within Refresh itself.
                    OnRefreshDatabaseTable(TableState.Local);
                }
            }

            public void OnRefreshDatabaseTable(TableState state)
            {
                switch (state)
                {
                    case TableState.Downloaded:
                    case TableState.Local:
                        loaded = true;
                        ready = true;
                        eventOnReady?.Invoke(this);
                        break;
                    // A table that needs a connection still counts as ready, so it does not block
                    // completion, but it makes the overall result false.
                    case TableState.ConnectionNeeded:
                    default:
                        loaded = false;
                        ready = true;
                        eventOnReady?.Invoke(this);
                        break;
                };
            }
        }

        private static Dictionary<LoaderTableType, IDatabaseRemote> tableMapping = new Dictionary<LoaderTableType, IDatabaseRemote>()
        {
            {LoaderTableType.Book, DatabaseTables.bookTable },
            {LoaderTableType.BookUserData, DatabaseTables.bookUserDataTable },
            {LoaderTableType.Config, DatabaseTables.configDataTable }
        };

        private bool refreshing = false;
        private Action<bool> eventReady;
        public bool StartLoadDone { get; private set; } = false;
        public bool StartLoadFailed { get; private set; } = false;

        public void Start()
        {
            RefreshTables(OnStartLoadReady);
        }

        public void OnStartLoadReady(bool done)
        {
            refreshing = false;
            StartLoadDone = done;
            StartLoadFailed = !done;
            Debug.Log("Loadermanager OnStartLoadReady");
        }

        public void RefreshTables(Action<bool> onReady)
        {
            if (refreshing)
            {
                eventReady += onReady;
                return;
            }

            refreshing = true;
            eventReady = null;
            eventReady += onReady;

            // All flags are reset before any Refresh runs, because a synchronous report from the
            // first table would otherwise see stale ready flags on the others and finish early.
            // With an empty array no table reports back and onReady is not invoked.
            foreach (TableItem table in tables)
            {
                table.ready = false;
            }
            foreach (TableItem table in tables)
            {
                table.Refresh(OnRefreshedTable);
            }
        }

        public void OnRefreshedTable(TableItem refreshedTable)
        {
            bool loaded = true;
            bool allReady = true;
            foreach (TableItem table in tables)
            {
                // With three tables where one reports ConnectionNeeded, nothing fires until the
                // third is ready, and then eventReady receives false.
                allReady = allReady && table.ready;
                loaded = loaded && table.loaded;
            }
            if (allReady)
            {
                refreshing = false;
                eventReady?.Invoke(loaded);
            }
        }
    }
}
