using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calrorio.Tests.Helpers
{
    /// <summary>Gives each test a clean engine: no objects, a fresh persistentDataPath.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "calrorio-tests", Guid.NewGuid().ToString("N"));
        static readonly FieldInfo pendingRequests = typeof(Host).GetField("pendingRequests", BindingFlags.NonPublic | BindingFlags.Static);

        protected EngineTest()
        {
            Host.Clear();
            Application.persistentDataPath = DataPath;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>Runs frames until the condition holds; fails the test when it does not.</summary>
        protected static void Pump(Func<bool> condition, double seconds = 20)
        {
            Assert.True(Host.RunUntil(condition, seconds), "timed out waiting for the frames");
        }

        /// <summary>Lets the requests still in flight answer here, so none lands in the next test.</summary>
        public virtual void Dispose()
        {
            Host.RunUntil(() => (int)pendingRequests.GetValue(null) == 0, 5);
            Host.Clear();
        }
    }
}
