// Stand-in for the Unity engine's services (Time, Application, Screen, Debug, PlayerPrefs, Network,
// GUI) and value types: plain values the host sets and the code reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float deltaTime { get { return PlayerLoop.deltaTime; } }
        /// <summary>
        /// smoothDeltaTime and fixedDeltaTime both equal deltaTime here, and fixedTime equals time,
        /// while Unity keeps each of them separate.
        /// </summary>
        public static float smoothDeltaTime { get { return PlayerLoop.deltaTime; } }
        public static float fixedTime { get { return time; } }
        public static float fixedDeltaTime { get { return PlayerLoop.deltaTime; } }
    }

    public static class Application
    {
        public delegate void LowMemoryCallback();
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        /// <summary>
        /// This is a fixed default that the host can change, while Unity reports the platform the
        /// player runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath = "Assets";
        public static string streamingAssetsPath = "Assets/StreamingAssets";
        static string s_persistentDataPath = "Persistent";
        /// <summary>What OpenURL was given, in order, and whether Quit was asked for.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool isQuitRequested;

        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        public static string persistentDataPath
        {
            get { return s_persistentDataPath; }
            // Unity offers no setter; here setting the folder drops the cached PlayerPrefs, so the
            // next read loads that folder's file.
            set { s_persistentDataPath = value; PlayerPrefs.s_values = null; }
        }

        public static void OpenURL(string url)
        {
            // Records and logs the URL instead of opening it.
            openedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only sets the flag and logs, and the player keeps running.
            isQuitRequested = true;
            Debug.Log("Application.Quit");
        }

        internal static void Log(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
            LogCallback call = logMessageReceived;
            // The stack trace passed to listeners is always empty here, unlike in Unity.
            if (call != null) call(text, string.Empty, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message, LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message, LogType.Warning); }
        public static void LogError(object message) { Application.Log(message, LogType.Error); }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static bool fullScreen;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }

    public struct NetworkPlayer
    {
        public string ipAddress
        {
            get
            {
                try
                {
                    var ip = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                    return ip == null ? "127.0.0.1" : ip.ToString();
                }
                catch (Exception) { return "127.0.0.1"; }
            }
        }
    }

    /// <summary>Values live in memory; Save writes them to playerprefs.txt under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_values;

        static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return s_values;
            }
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        /// <summary>
        /// A value stored by SetString that is not a number makes int.Parse throw here, while Unity
        /// returns the default for a key that holds a string.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { string v; return values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue = "") { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Quaternion
    {
        public float w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static Color green { get { return new Color(0f, 1f, 0f); } }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn in this frame's OnGUI.</summary>
        public static readonly List<string> labels = new List<string>();

        /// <summary>
        /// Records the text without drawing anything, and position and style are ignored.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
