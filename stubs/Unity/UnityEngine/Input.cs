// Stand-in for the Unity engine's Input, Screen, ScreenCapture, TouchScreenKeyboard and SystemInfo: plain values
// that the host or a test sets and the code reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32, H = 104, T = 116, KeypadEnter = 271, RightArrow = 275, LeftArrow = 276, RightShift = 303, LeftShift = 304, Mouse0 = 323 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input as the host or a test sets it: pointer position, buttons and keys held, touches.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool touchSupported { get; set; }
        public static List<Touch> Touches { get; } = new List<Touch>();
        /// <summary>Mouse buttons held, and those pressed or released this frame (Down/Up are emptied at the end of each frame).</summary>
        public static readonly HashSet<int> ButtonsHeld = new HashSet<int>(), ButtonsDown = new HashSet<int>(), ButtonsUp = new HashSet<int>();
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>(), KeysDown = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();
        public static int touchCount => Touches.Count;
        public static Touch[] touches => Touches.ToArray();
        public static Touch GetTouch(int index) => Touches[index];
        public static bool GetMouseButton(int button) => ButtonsHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => ButtonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => ButtonsUp.Contains(button);
        public static bool GetKey(KeyCode key) => KeysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);
        internal static void EndFrame() { ButtonsDown.Clear(); ButtonsUp.Clear(); KeysDown.Clear(); KeysUp.Clear(); }
    }

    /// <summary>The screen as the host or a test sets it.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static float dpi { get; set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        static Rect? mSafeArea;
        public static Rect safeArea { get => mSafeArea ?? new Rect(0, 0, width, height); set => mSafeArea = value; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Nothing is drawn, so a capture is a blank texture of the screen's size.</summary>
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }

    public class TouchScreenKeyboard
    {
        /// <summary>Set by the host: whether the on-screen keyboard shows.</summary>
        public static bool visible { get; set; }
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class SystemInfo
    {
        public static string deviceName { get; set; } = "stand-in";
    }
}
