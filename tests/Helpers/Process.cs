using System;
using System.Linq;
using System.Reflection;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.LocalDb;
using UnityEngine;

namespace Calrorio.Tests.Helpers
{
    /// <summary>Starts the app's static state afresh, as a new process would (same persistentDataPath).</summary>
    public static class Process
    {
        public static void Restart()
        {
            Rerun(typeof(APIRequestHandler).Assembly.GetType("Calrorio.DataConnection.API.AccountHandler"));
            Rerun(typeof(DatabaseTables));
            typeof(APIRequestHandler).GetField(nameof(APIRequestHandler.OnConnected), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// Zeroes the static fields (initializers of default values, like the tokens', are left out of the
        /// type initializer) and runs the initializer's code again: invoking it through reflection does
        /// nothing once the type is initialized.
        /// </summary>
        static unsafe void Rerun(Type type)
        {
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
        }

        public static void Online(bool online) => Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }
}
