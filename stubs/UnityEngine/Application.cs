// Stand-in for Unity's Application, Screen, Display, SystemInfo, Time, Input, Debug and PlayerPrefs (file-backed) and IMGUI (GUI, GUILayout).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Spanish = 34, Unknown = 42 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum KeyCode { None = 0, Escape = 27 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Application
    {
        internal static string dataPath;
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") is string s && s.Length > 0 ? s : "./persistent");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string version => Setting("version") ?? "";
        internal static string Setting(string key)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "BuildSettings.txt");
            if (!File.Exists(file)) return null;
            return File.ReadAllLines(file).Select(l => l.Split('=', 2)).Where(p => p.Length == 2 && p[0].Trim() == key).Select(p => p[1].Trim()).FirstOrDefault();
        }
        public static string unityVersion => "2018.4.0f1";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.English;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemHeight => Screen.height;
    }

    public static class SystemInfo
    {
        public static string deviceName => "Stand-in Device";
        public static string deviceModel => "StandIn Model 1";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static int systemMemorySize => 4096;
        public static string operatingSystem => "Android OS 9 / API-28 (PPR1.180610.011)";
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && Engine.backThisFrame;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.WriteLog(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Engine.WriteLog("[Warning] " + message);
        public static void LogError(object message) => Engine.WriteLog("[Error] " + message);
        public static void LogException(Exception e) => Engine.WriteLog("[Exception] " + e);
    }

    // Persisted to <persistentDataPath>/PlayerPrefs.txt on every change ("i|f|s <tab> key <tab> value", escaped).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, object> Store
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string k = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                        store[k] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return store;
            }
        }
        internal static void Forget() => store = null;
        static T Get<T>(string key, T def) => Store.TryGetValue(key, out object v) && v is T t ? t : def;
        static void Set(string key, object value) { Store[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
        public static void Save()
        {
            var lines = Store.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t"
                + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            string tmp = FilePath + ".tmp";
            File.WriteAllLines(tmp, lines);
            File.Move(tmp, FilePath, true);
        }
    }

    public sealed class GUILayoutOption { }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    // IMGUI: buttons return true once, in the frame after Engine.Gui(label); buttons, boxes and labels are listed by Describe.
    public static class GUI
    {
        internal static bool Pressed(string label) { Engine.guiDrawn.Add("[" + label + "]"); return Engine.guiThisFrame.Remove(label); }
        internal static void Draw(string text) => Engine.guiDrawn.Add("\"" + text + "\"");
        public static bool Button(Rect position, string text) => Pressed(text);
        public static void Box(Rect position, string text) => Draw(text);
        public static void Label(Rect position, string text) => Draw(text);
        public static string TextField(Rect position, string text) => text;
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static void Box(string text, params GUILayoutOption[] options) => GUI.Draw(text);
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
    }
}
