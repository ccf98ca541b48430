// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions; the frame
// loop that drives them is UnityStub.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStub;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Host.Invocation> invocations = new List<Host.Invocation>();
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(Host.CallMessage(this, methodName, null) as IEnumerator);
        public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine(Host.CallMessage(this, methodName, value) as IEnumerator);
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.finished = true; coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine) { coroutines.RemoveAll(c => { if (c.root == routine) c.finished = true; return c.root == routine; }); }
        public void StopCoroutine(string methodName) { coroutines.RemoveAll(c => { if (c.methodName == methodName) c.finished = true; return c.methodName == methodName; }); }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.finished = true; coroutines.Clear(); }

        public void Invoke(string methodName, float time) => invocations.Add(new Host.Invocation { method = methodName, at = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invocations.Add(new Host.Invocation { method = methodName, at = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => invocations.Clear();
        public void CancelInvoke(string methodName) => invocations.RemoveAll(i => i.method == methodName);
        public bool IsInvoking() => invocations.Count > 0;
        public bool IsInvoking(string methodName) => invocations.Exists(i => i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float waitUntil;
        internal bool finished;
        internal int frameStarted;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
            frameStarted = Time.frameCount;
        }

        /// <summary>True when the current wait is over (endOfFrame: whether this is the end-of-frame pass).</summary>
        internal bool Ready(bool endOfFrame)
        {
            switch (waitingFor)
            {
                case null: return !endOfFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= waitUntil;
                case WaitForSecondsRealtime _: return !endOfFrame && Time.realtimeSinceStartup >= waitUntil;
                case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
                case AsyncOperation a: return !endOfFrame && a.isDone;
                case Coroutine other: return !endOfFrame && other.finished;
                // WaitForFixedUpdate and any other yielded value land here and resume on the next
                // frame; Unity resumes WaitForFixedUpdate after the next physics step.
                default: return !endOfFrame;
            }
        }

        /// <summary>Runs the routine until its next yield.</summary>
        internal void Step()
        {
            while (!finished)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Host.Report(e); Finish(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = y;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime wr) waitUntil = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
        }
        void Finish() { finished = true; owner.coroutines.Remove(this); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Always false here, whereas Unity keeps it true until the real-time wait has passed; Step
        /// pushes this object as a nested IEnumerator, and MoveNext then returns false at once.
        /// </summary>
        public override bool keepWaiting => false;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> mCompleted;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1; Unity also reports values in between while the operation runs.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>A handler added after completion runs at once, as in Unity.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else mCompleted += value; }
            remove { mCompleted -= value; }
        }
        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            var handlers = mCompleted;
            mCompleted = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> h in handlers.GetInvocationList())
            {
                try { h(this); } catch (Exception e) { Host.Report(e); }
            }
        }
    }
}
