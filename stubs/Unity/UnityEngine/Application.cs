// Stand-in for the Unity engine's Application, Debug, Time, PlayerPrefs and SceneManager.
// persistentDataPath is a setting (UNITY_PERSISTENT_DATA_PATH, or set by the host); PlayerPrefs
// persist in a JSON file there; LoadScene records the scene and hands it to the host.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityStub;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM }
    public enum SystemLanguage { English, Spanish, Dutch, German, French, Unknown }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        static string mPersistentDataPath;
        /// <summary>The folder the app keeps its files in: set by the host, else the setting UNITY_PERSISTENT_DATA_PATH, else a folder under the temp path.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (mPersistentDataPath == null)
                {
                    mPersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "calrorio-data");
                }
                Directory.CreateDirectory(mPersistentDataPath);
                return mPersistentDataPath;
            }
            set { mPersistentDataPath = value; PlayerPrefs.Reload(); }
        }
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
        /// <summary>Set by the host: whether the device has a network.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.example.app";
        public static string productName { get; set; } = "app";
        public static string companyName { get; set; } = "";
        public static string unityVersion => "stand-in";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) => OpenedUrls.Add(url);
        public static void Quit() => Host.Quit();
        /// <summary>
        /// The exit code is ignored, since both overloads make the same host call, unlike Unity,
        /// where Quit(exitCode) ends the player process with that code.
        /// </summary>
        public static void Quit(int exitCode) => Host.Quit();
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action<bool> focusChanged;
        public static event Action quitting;
        public static event Action<string> deepLinkActivated;
        public delegate void LowMemoryCallback();
        public static event LowMemoryCallback lowMemory;
        /// <summary>Set by the host: the permissions the user has granted.</summary>
        public static UserAuthorization GrantedAuthorization { get; set; }
        public static bool HasUserAuthorization(UserAuthorization mode) => (GrantedAuthorization & mode) != 0;
        /// <summary>
        /// No prompt is shown and GrantedAuthorization is left unchanged, and the operation is
        /// already complete on return, unlike Unity, where it finishes after the user answers.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { var op = new AsyncOperation(); op.Complete(); return op; }
        public static string absoluteURL => "";
        internal static void RaiseLog(string message, string stack, LogType type)
        {
            logMessageReceived?.Invoke(message, stack, type);
            logMessageReceivedThreaded?.Invoke(message, stack, type);
        }
    }

    public static class Debug
    {
        /// <summary>Set by the host: whether Log lines are written to the console (warnings and errors always are).</summary>
        public static bool WriteLogs = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        public static bool isDebugBuild => true;
        public static void Log(object message) { if (WriteLogs) Console.WriteLine(message); Application.RaiseLog(message?.ToString(), "", LogType.Log); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) { if (WriteLogs) Console.WriteLine("warning: " + message); Application.RaiseLog(message?.ToString(), "", LogType.Warning); }
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); Application.RaiseLog(message?.ToString(), "", LogType.Error); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) { Console.Error.WriteLine("exception: " + exception); Application.RaiseLog(exception?.Message, exception?.StackTrace, LogType.Exception); }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// A failed assert is logged as LogType.Error here, unlike Unity, whose Debug.Assert logs
        /// it with LogType.Assert.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void Break() { }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; } = 1f / 30f;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Nothing is smoothed here: smoothDeltaTime equals deltaTime, timeSinceLevelLoad does not
        /// restart on scene load, and realtimeSinceStartup follows the frame clock, not Unity's
        /// wall clock.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeSinceLevelLoad => time;
        public static float realtimeSinceStartup => unscaledTime;
        public static double timeAsDouble => time;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Key-value settings kept in persistentDataPath/PlayerPrefs.json.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = System.IO.File.Exists(File)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
        /// <summary>
        /// A value stored as a number comes back as its text here, unlike Unity, which gives
        /// defaultValue when the key holds another type.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v?.ToString() : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? Convert.ToSingle(v) : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values));
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        /// <summary>
        /// Every Scene value reports the active scene's name and a buildIndex of 0, unlike Unity,
        /// where each Scene refers to one loaded scene.
        /// </summary>
        public string name => SceneManager.activeScene;
        public bool isLoaded => true;
        public int buildIndex => 0;
    }

    public static class SceneManager
    {
        internal static string activeScene = "";
        public static Scene GetActiveScene() => new Scene();
        internal static string ActiveName => activeScene;
        /// <summary>Records the scene; at the end of the frame the scene's objects go and the host builds the new one.</summary>
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
        /// <summary>
        /// The mode is ignored, so an Additive load replaces the scene just as Single does, unlike
        /// Unity, which keeps the open scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Host.RequestScene(sceneName);
        /// <summary>
        /// The build index goes to the host as a scene name made of its digits.
        /// </summary>
        public static void LoadScene(int index) => Host.RequestScene(index.ToString());
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.RequestScene(sceneName);
            var op = new AsyncOperation();
            Host.Post(op.Complete);
            return op;
        }
    }
}
