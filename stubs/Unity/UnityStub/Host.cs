// The host side of the Unity stand-in (not Unity API): holds the scene's objects and runs the
// frame loop (Awake, OnEnable, Start, Update, coroutines, Invoke, LateUpdate, end of frame,
// deferred Destroy, scene loads). The start program and the tests call RunFrames/RunUntil.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace UnityStub
{
    public static class Host
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(UnityEngine.Object obj, float at)> destroyQueue = new List<(UnityEngine.Object, float)>();
        static readonly List<Action> mainThreadQueue = new List<Action>();
        static readonly Dictionary<string, Action> sceneHandlers = new Dictionary<string, Action>();
        static string pendingScene;

        /// <summary>Seconds that one frame advances Time.time.</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>Exceptions thrown by the project's callbacks (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Scenes asked for with SceneManager.LoadScene, in order.</summary>
        public static readonly List<string> LoadedScenes = new List<string>();
        public static bool QuitRequested { get; internal set; }

        internal class Invocation { public string method; public float at; public float repeat; }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of the player's assemblies, as Unity does at start.</summary>
        public static void RunInitializeOnLoadMethods(params Assembly[] assemblies)
        {
            // Each static method carrying the attribute in the given assemblies is invoked at
            // once, in reflection order, whatever load type the attribute names. Unity instead
            // runs such a method at the point of startup its load type selects, for instance
            // before or after the first scene loads.
            foreach (var m in assemblies.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) m.Invoke(null, null);
        }

        /// <summary>What the host does when the project loads the scene of this name.</summary>
        public static void SetSceneHandler(string scene, Action build) => sceneHandlers[scene] = build;

        public static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            lock (Exceptions) Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Queues work from another thread (a finished web request) for the next frame.</summary>
        internal static void Post(Action a) { lock (mainThreadQueue) mainThreadQueue.Add(a); }
        internal static int pendingRequests;

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds or the time (seconds of real time) is up; waits for web requests between frames.</summary>
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Frame();
                if (Volatile.Read(ref pendingRequests) > 0) Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// A frame here never calls FixedUpdate. Unity's player loop runs FixedUpdate steps between
        /// frames as physics time passes.
        /// </summary>
        static void Frame()
        {
            Time.frameCount++;
            Action[] posted;
            lock (mainThreadQueue) { posted = mainThreadQueue.ToArray(); mainThreadQueue.Clear(); }
            foreach (var a in posted) Safe(a);

            var behaviours = AllBehaviours().ToList();
            foreach (var b in behaviours)
            {
                if (!b.isActiveAndEnabled || b.started) continue;
                b.started = true;
                var r = CallMessage(b, "Start", null);
                if (r is System.Collections.IEnumerator e) b.StartCoroutine(e);
            }
            foreach (var b in behaviours) if (b.isActiveAndEnabled && b.started) CallMessage(b, "Update", null);
            foreach (var b in behaviours) StepCoroutines(b, false);
            foreach (var b in behaviours) RunInvocations(b);
            foreach (var b in behaviours) if (b.isActiveAndEnabled && b.started) CallMessage(b, "LateUpdate", null);
            UnityEngine.UI.CanvasUpdateRegistry.PerformUpdate();
            foreach (var b in behaviours) StepCoroutines(b, true);

            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                foreach (var go in roots.ToList()) if (!go.dontDestroyOnLoad) DestroyNow(go);
                UnityEngine.SceneManagement.SceneManager.activeScene = scene;
                if (sceneHandlers.TryGetValue(scene, out var build)) Safe(build);
            }
            Input.EndFrame();
            // Each frame moves time forward by exactly FrameStep, scaled by timeScale, so with the
            // default 1/30 thirty frames make one second of Time.time. In Unity, deltaTime follows
            // the real time the frame took.
            Time.time += FrameStep * Time.timeScale;
            Time.unscaledTime += FrameStep;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.unscaledDeltaTime = FrameStep;
        }

        static void StepCoroutines(MonoBehaviour b, bool endOfFrame)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            foreach (var c in b.coroutines.ToList())
            {
                if (c.finished || (!endOfFrame && c.frameStarted == Time.frameCount && c.waitingFor == null)) continue;
                if (c.Ready(endOfFrame)) c.Step();
            }
        }

        static void RunInvocations(MonoBehaviour b)
        {
            if (!b.isActiveAndEnabled) return;
            foreach (var i in b.invocations.ToList())
            {
                if (i.at > Time.time) continue;
                if (i.repeat >= 0) i.at += Math.Max(i.repeat, FrameStep);
                else b.invocations.Remove(i);
                CallMessage(b, i.method, null);
            }
        }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Report(e); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo FindMethod(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var m)) return m;
            for (var type = t; type != null && m == null; type = type.BaseType)
                m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methodCache[(t, name)] = m;
            return m;
        }

        /// <summary>Calls a Unity message (Awake, Start, OnEnable, …) by name, as Unity does; exceptions are reported, not thrown.</summary>
        public static object CallMessage(Component c, string name, object arg)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var r in roots.ToList())
                foreach (var t in r.transform.SelfAndDescendants(true)) yield return t.gameObject;
        }
        static IEnumerable<MonoBehaviour> AllBehaviours() => AllGameObjects().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(b => !b.destroyed);

        internal static void RegisterRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void UnregisterRoot(GameObject go) => roots.Remove(go);
        internal static int RootIndex(GameObject go) => roots.IndexOf(go);

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                CallMessage(b, "Awake", null);
            }
            if (b.enabled_ && !b.destroyed && b.gameObject.activeInHierarchy) CallMessage(b, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var t in go.transform.SelfAndDescendants(true).ToList())
            {
                if (t != go.transform && !t.gameObject.activeSelf) continue;
                foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (active) Wake(b);
                    else if (b.enabled_)
                    {
                        b.StopAllCoroutines();
                        CallMessage(b, "OnDisable", null);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool now)
        {
            if (!(b is MonoBehaviour m)) return;
            if (now) Wake(m);
            else CallMessage(m, "OnDisable", null);
        }

        internal static void ScheduleDestroy(UnityEngine.Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool wasActive = go.activeInHierarchy;
                foreach (var c in go.components.ToList()) DestroyComponent(c, wasActive);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else roots.Remove(go);
                go.OnDestroyInternal();
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.OnDestroyInternal();
        }

        static void DestroyComponent(Component c, bool wasActive)
        {
            if (c is MonoBehaviour b)
            {
                if (wasActive && b.enabled_ && b.awoken) CallMessage(b, "OnDisable", null);
                if (b.awoken) CallMessage(b, "OnDestroy", null);
                b.coroutines.Clear();
                b.invocations.Clear();
            }
            c.OnDestroyInternal();
        }

        internal static void RequestScene(string name)
        {
            LoadedScenes.Add(name);
            pendingScene = name;
        }

        /// <summary>Quits as Unity does: OnApplicationQuit on every behaviour, then the objects are destroyed.</summary>
        public static void Quit()
        {
            QuitRequested = true;
            foreach (var b in AllBehaviours().ToList()) CallMessage(b, "OnApplicationQuit", null);
            Clear();
        }

        /// <summary>Destroys every object and clears the host's state (a fresh process for the engine's part).</summary>
        public static void Clear()
        {
            foreach (var go in roots.ToList()) DestroyNow(go);
            roots.Clear();
            destroyQueue.Clear();
            lock (mainThreadQueue) mainThreadQueue.Clear();
            pendingScene = null;
            LoadedScenes.Clear();
            lock (Exceptions) Exceptions.Clear();
            ImaginationOverflow.UniversalDeepLinking.DeepLinkManager.Instance.Clear();
            QuitRequested = false;
            Time.time = Time.unscaledTime = 0;
            Time.frameCount = 0;
        }
    }
}
