// Stand-in for UnityEngine.Time, Screen, Application, Input and Debug (state advanced and set by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Time
    {
        static Time() { ResetState(); }

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances only by the dt the host passes to Advance, while Unity reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; }
        public static float maximumDeltaTime { get; set; }

        internal static void ResetState()
        {
            deltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            maximumDeltaTime = 0.3333333f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
    }

    public static partial class Screen
    {
        static Screen() { ResetState(); }

        public static int width { get; private set; }
        public static int height { get; private set; }

        internal static void ResetState()
        {
            width = 1280;
            height = 720;
        }

        /// <summary>Host hook: the device's screen size in pixels.</summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum SystemLanguage
    {
        English = 10, Russian = 30
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static partial class Application
    {
        static Application() { ResetState(); }

        public static string persistentDataPath { get; set; }
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get; set; }
        public static int targetFrameRate { get; set; }
        /// <summary>Addresses the game asked to open, in order (OpenURL).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        internal static void ResetState()
        {
            // Points to a temp folder and can be set, unlike Unity's read-only platform path.
            persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in");
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
            OpenedUrls.Clear();
        }

        /// <summary>
        /// Only logs and raises the engine flag; Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            Console.Error.WriteLine("[Application] Quit");
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only logs and records the address; nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("[Application] OpenURL " + url);
            OpenedUrls.Add(url);
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> _pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        static Input() { ResetState(); }

        public static bool multiTouchEnabled { get; set; }

        internal static void ResetState()
        {
            _pending.Clear();
            _down.Clear();
            multiTouchEnabled = true;
        }

        /// <summary>Host hook: the key is pressed and released; GetKeyDown reports it during the next frame.</summary>
        public static void PressKey(KeyCode key) { _pending.Add(key); }

        internal static void BeginFrame()
        {
            _down.Clear();
            _down.UnionWith(_pending);
            _pending.Clear();
        }

        internal static void EndFrame() { _down.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
    }

    public static partial class Debug
    {
        static void Write(LogType type, string prefix, string message)
        {
            Console.Error.WriteLine(prefix + message);
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Engine.ErrorCount++;
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, "[Log] ", Text(message)); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, "[Warning] ", Text(message)); }
        public static void LogError(object message) { Write(LogType.Error, "[Error] ", Text(message)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, "[Exception] ", exception.ToString()); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }
}
