using System;
using Calrorio.DataConnection.LocalDb;
using UnityEngine;

namespace Calrorio.Tests.Helpers
{
    /// <summary>Starts the app's static state afresh, as a new process would (same persistentDataPath).</summary>
    public static class Process
    {
        public static void Restart()
        {
            typeof(Calrorio.DataConnection.API.APIRequestHandler).Assembly.GetType("Calrorio.DataConnection.API.AccountHandler").TypeInitializer.Invoke(null, null);
            typeof(DatabaseTables).TypeInitializer.Invoke(null, null);
        }

        public static void Online(bool online) => Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }
}
