// Stand-in for the Unity engine: Application, Screen, Input and Debug. Settings come from the DW_*
// environment variables at start and have setters for tests; input is fed by the host; Debug and
// OpenURL print to standard output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public static class Application
    {
        private static string s_dataPath;

        static Application()
        {
            // The editor and desktop paths are refused: the game treats them as test builds.
            platform = Enum.TryParse(Environment.GetEnvironmentVariable("DW_PLATFORM"), out RuntimePlatform p)
                && p == RuntimePlatform.IPhonePlayer ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
            bundleIdentifier = Environment.GetEnvironmentVariable("DW_BUNDLE_ID") is string id && id.Length > 0
                ? id : "com.valmemex.darkwarrior";
            systemLanguage = Enum.TryParse(Environment.GetEnvironmentVariable("DW_LANGUAGE"), true, out SystemLanguage l)
                ? l : SystemLanguage.English;
            persistentDataPath = Environment.GetEnvironmentVariable("DW_DATA") is string d && d.Length > 0
                ? d : Path.Combine(Directory.GetCurrentDirectory(), "data");
        }

        public static RuntimePlatform platform { get; set; }
        public static bool isEditor => false;
        public static string bundleIdentifier { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isQuitRequested { get; internal set; }

        /// <summary>The data folder; created when set.</summary>
        public static string persistentDataPath
        {
            get { return s_dataPath; }
            set { s_dataPath = Path.GetFullPath(value); Directory.CreateDirectory(s_dataPath); }
        }

        public static void OpenURL(string url) { Console.Out.WriteLine("[OpenURL] " + url); }

        /// <summary>Asks the host to stop; the host then calls EngineLoop.Quit().</summary>
        public static void Quit()
        {
            isQuitRequested = true;
            Console.Out.WriteLine("Application.Quit");
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static int width => 1280;
        public static int height => 720;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    /// <summary>
    /// Keys and the mouse as the host feeds them: a pressed key is down (and held) for the next frame
    /// only; the mouse keeps its position and button state until set again.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static bool s_mouseHeld;

        public static Vector3 mousePosition { get; private set; }

        public static void PressKey(KeyCode key) { s_pending.Add(key); }

        public static void SetMouse(Vector3 position, bool down)
        {
            mousePosition = position;
            s_mouseHeld = down;
        }

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && s_mouseHeld;

        // Called by the engine loop at the start and the end of each frame.
        internal static void BeginFrame()
        {
            s_down.UnionWith(s_pending);
            s_pending.Clear();
        }

        internal static void EndFrame()
        {
            s_down.Clear();
        }

        internal static void Reset()
        {
            s_pending.Clear();
            EndFrame();
            s_mouseHeld = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("[Error] " + message); }
    }
}
