// Stand-in for the Unity engine: Time, Input, Debug, Application, Screen and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static int s_Frame;
        static float s_Time, s_Unscaled;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Every frame lasts exactly FrameTime here, scaled by timeScale, and realtimeSinceStartup
        /// only sums those steps. In Unity, deltaTime is the measured length of the last frame and
        /// realtimeSinceStartup is wall-clock time.
        /// </summary>
        public static float deltaTime => UnityPlayer.FrameTime * timeScale;
        public static float unscaledDeltaTime => UnityPlayer.FrameTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => s_Time;
        public static float unscaledTime => s_Unscaled;
        public static float realtimeSinceStartup => s_Unscaled;
        /// <summary>
        /// This is the same clock as time and no scene load resets it. Unity restarts
        /// timeSinceLevelLoad when a scene is loaded in single mode.
        /// </summary>
        public static float timeSinceLevelLoad => s_Time;
        public static int frameCount => s_Frame;
        internal static void Advance() { s_Frame++; s_Time += deltaTime; s_Unscaled += UnityPlayer.FrameTime; }
        internal static void Reset() { s_Frame = 0; s_Time = 0; s_Unscaled = 0; timeScale = 1f; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly List<Touch> s_Touches = new List<Touch>();
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static int touchCount => s_Touches.Count;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static Touch[] touches => s_Touches.ToArray();
        public static bool anyKeyDown => s_Down.Count > 0;
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButtonDown(int b) => s_Down.Contains(KeyCode.Mouse0 + b);
        public static bool GetMouseButton(int b) => s_Held.Contains(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => s_Up.Contains(KeyCode.Mouse0 + b);
        /// <summary>
        /// This gives 0 for every axis name. Unity returns the axis value from the input settings
        /// and throws for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => 0f;

        /// <summary>Host side: a key goes down this frame (and up the next, unless held).</summary>
        public static void PressKey(KeyCode key) { s_Down.Add(key); s_Held.Add(key); }
        public static void ReleaseKey(KeyCode key) { s_Held.Remove(key); s_Up.Add(key); }
        public static void SetTouches(params Touch[] touches) { s_Touches.Clear(); s_Touches.AddRange(touches); }
        internal static void EndFrame()
        {
            foreach (var k in s_Down) if (k < KeyCode.Mouse0) s_Held.Remove(k);
            s_Down.Clear(); s_Up.Clear();
        }
        internal static void Reset() { s_Down.Clear(); s_Held.Clear(); s_Up.Clear(); s_Touches.Clear(); }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        /// <summary>Every line logged, for the host and the tests.</summary>
        public static event Action<LogType, string> logged;
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ";
            Console.Out.WriteLine(prefix + text);
            Console.Out.Flush();
            logged?.Invoke(type, text);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored in this stub, and in the other two overloads that take
        /// one. Unity links the console entry to it so the editor can highlight it.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void Assert(bool condition, object message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }
        /// <summary>
        /// DrawLine and DrawRay have empty bodies here. Unity draws these lines in the Scene view,
        /// and in the Game view when gizmos are on.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default(Color), float d = 0f) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c = default(Color), float d = 0f) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Korean = 23, English = 10, Japanese = 22, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>The folder PlayerPrefs, the cache and saved files go to: the setting UNITY_PERSISTENT_DATA_PATH, else ./PersistentData.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(p);
                return Path.GetFullPath(p);
            }
        }
        public static string dataPath => Path.GetFullPath(Assets.Root);
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "Temp");
        /// <summary>
        /// These are fixed answers: Android, not the editor, mobile, version 1.0 and the identifier
        /// shown. Unity reports the platform it is running on and the project's settings.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static string identifier => "com.example.game";
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action quitting;
        /// <summary>Set by Quit; the host ends its loop on it.</summary>
        public static bool QuitRequested { get; private set; }
        public static void Quit() { QuitRequested = true; quitting?.Invoke(); Debug.Log("Application.Quit"); }
        /// <summary>
        /// This only logs the URL, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        /// <summary>
        /// The dpi is fixed at 320 here, while Unity reports the display's own value.
        /// </summary>
        public static float dpi => 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// SetResolution only stores width and height and ignores fullscreen. Unity changes the
        /// real window or screen mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string s_File;
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return s_Values;
            }
        }
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void Save() { File.WriteAllText(s_File ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values)); }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        /// <summary>Host side: forget the loaded values, as a new start of the player does.</summary>
        public static void Reload() { s_Values = null; }
    }
}
