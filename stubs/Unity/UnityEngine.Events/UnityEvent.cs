// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners (no persistent calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>
        /// Always 0 here, so the persistent-listener methods below have nothing to act on; Unity
        /// counts the listeners set in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        public string GetPersistentMethodName(int index) => "";
        public Object GetPersistentTarget(int index) => null;
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which switches that persistent listener off or
        /// on.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
        /// <summary>Listeners run in the order added; one that throws is reported and the rest still run, as in Unity.</summary>
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (var l in listeners.ToArray())
            {
                try { call(l); } catch (Exception e) { UnityStub.Host.Report(e); }
            }
        }
    }

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => InvokeAll(l => ((UnityAction)l)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(l => ((UnityAction<T0>)l)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(l => ((UnityAction<T0, T1>)l)(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(l => ((UnityAction<T0, T1, T2>)l)(arg0, arg1, arg2));
    }
}
