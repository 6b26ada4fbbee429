// Stand-in for the Unity engine (UnityEngine): Time, Application, Screen, Input, Debug and
// SceneManagement.SceneManager, fed by UnityEngine.Engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Time moves forward a fixed 1/30 second on each Advance call, scaled by timeScale for
    /// deltaTime and time. Input queues Press and Release until BeginFrame applies them. A key
    /// shows as down only for the frame in which it becomes held, and a press without hold is
    /// released when the next frame begins.
    /// </summary>
    public static class Time
    {
        internal const float FrameLength = 1f / 30f;
        static float scale = 1f;
        static double now, unscaledNow;
        internal static double timeAsDouble => now;

        public static float deltaTime { get; internal set; }
        public static float time => (float)now;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime => (float)unscaledNow;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => scale;
            set { if (value < 0) throw new ArgumentException("Time.timeScale can't be negative"); scale = value; }
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameLength;
            unscaledNow += FrameLength;
            deltaTime = FrameLength * scale;
            now += deltaTime;
        }
        internal static void Reset() { scale = 1f; now = unscaledNow = 0; deltaTime = unscaledDeltaTime = 0; frameCount = 0; }
    }

    public static class Application
    {
        internal static string dataPath;
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static NetworkReachability internetReachability => Engine.InternetReachability;

        /// <summary>From MINOTIA_DATA_PATH, else &lt;local application data&gt;/Minotia; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("MINOTIA_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath))
                        dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Minotia");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        public static void LoadLevel(string name) => Engine.LoadScene(name);
        public static void OpenURL(string url) { Engine.OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, unlike Unity, which reports the window's current size.
        /// </summary>
        public static int width => 1136;
        public static int height => 640;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(),
            pressNext = new HashSet<KeyCode>(), releaseNext = new HashSet<KeyCode>(), oneFrame = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void Press(KeyCode key, bool hold)
        {
            pressNext.Add(key);
            releaseNext.Remove(key);
            if (hold) oneFrame.Remove(key); else oneFrame.Add(key);
        }
        internal static void Release(KeyCode key) { if (held.Contains(key) || pressNext.Contains(key)) releaseNext.Add(key); oneFrame.Remove(key); }

        internal static void BeginFrame()
        {
            down.Clear();
            foreach (var k in releaseNext) held.Remove(k);
            releaseNext.Clear();
            foreach (var k in pressNext) { if (held.Add(k)) down.Add(k); if (oneFrame.Remove(k)) releaseNext.Add(k); }
            pressNext.Clear();
        }
        internal static void Reset() { held.Clear(); down.Clear(); pressNext.Clear(); releaseNext.Clear(); oneFrame.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { if (!Engine.Quiet) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (!Engine.Quiet) Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

// Namespaces the game names in a using and takes nothing from: an assembly exports a namespace only
// when it holds a type, so each holds an empty marker.
namespace UnityEngine.Events { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal static class NamespaceMarker { } }
namespace UnityEditor.SceneManagement { internal static class NamespaceMarker { } }
