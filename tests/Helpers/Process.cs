using System;
using System.Linq;
using System.Reflection;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.LocalDb;
using UnityEngine;

namespace Calrorio.Tests.Helpers
{
    /// <summary>Starts the static state of the app's parts (001, 002, 004) afresh, as a new process would (same persistentDataPath).</summary>
    public static class Process
    {
        public static void Restart()
        {
            foreach (var assembly in new[] { typeof(APIRequestHandler).Assembly, typeof(DatabaseTables).Assembly, typeof(Calrorio.DataConnection.Presenter.LoaderManeger).Assembly })
                foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters && (t.TypeInitializer != null || t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => !f.IsLiteral && !f.IsInitOnly))))
                    Rerun(type);
        }

        /// <summary>
        /// Zeroes the static fields (initializers of default values, like the tokens', are left out of the
        /// type initializer) and runs the initializer's code again: invoking it through reflection does
        /// nothing once the type is initialized.
        /// </summary>
        static unsafe void Rerun(Type type)
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (type.TypeInitializer != null) ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
        }

        public static void Online(bool online) => Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }
}
