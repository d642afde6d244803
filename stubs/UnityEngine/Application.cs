// Stand-in for UnityEngine.Application, Time, Screen, Debug, Profiler and AsyncOperation.
// Level loads are pending until the running step ends (see EngineHost); so is Quit, as in Unity
// (the caller's next lines still run): then OnApplicationQuit is sent and EngineHost.QuitRequested set.
using System;
using System.IO;

namespace UnityEngine
{
    public partial class Application
    {
        // The name the loaded level was registered under (EngineHost.RegisterLevel), or "".
        public static string loadedLevelName
        {
            get
            {
                foreach (System.Collections.Generic.KeyValuePair<string, int> pair in Scene.LevelNames)
                    if (pair.Value == Scene.LoadedLevel) return pair.Key;
                return "";
            }
        }
        /// <summary>
        /// Always true here; Unity gives false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return EngineHost.IsEditor; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        public static bool isLoadingLevel { get { return Scene.PendingLevel != null; } }
        public static int loadedLevel { get { return Scene.LoadedLevel; } }

        public static string dataPath { get { return Path.Combine(EngineHost.AssetsRoot, "Assets").Replace('\\', '/'); } }
        public static string persistentDataPath { get { return Path.Combine(EngineHost.AssetsRoot, "PersistentData").Replace('\\', '/'); } }

        public static void LoadLevel(int index) { Scene.RequestLoad(index, null, false); }
        public static void LoadLevel(string name) { Scene.RequestLoad(-1, name, false); }
        public static AsyncOperation LoadLevelAsync(string levelName) { return Scene.RequestLoad(-1, levelName, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Scene.RequestLoad(-1, levelName, true); }

        public static void Quit() { EngineHost.s_QuitPending = true; }

        /// <summary>
        /// Only prints the URL; Unity hands it to the system, such as a browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
    }

    public partial class AsyncOperation
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here; Unity also reports values in between while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    // One fixed-step clock, advanced by EngineHost.Step.
    public partial class Time
    {
        internal static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime;
        internal static int s_FrameCount;

        public static float timeScale { get; set; } = 1f;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static int frameCount { get { return s_FrameCount; } }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public partial class Screen
    {
        internal static int s_Width = 1024, s_Height = 768;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }

        public static Resolution currentResolution
        {
            get
            {
                Resolution r = new Resolution();
                r.width = s_Width;
                r.height = s_Height;
                r.refreshRate = 60;
                return r;
            }
        }
    }

    public partial class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    public partial class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
