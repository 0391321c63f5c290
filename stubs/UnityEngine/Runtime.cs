// Stands in for Unity's runtime services: Time, Debug, Application, Screen, Input, PlayerPrefs, JsonUtility and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; Unity gives false in a player that was built without the development
        /// option.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// Always true here, whereas Unity gives false while in edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public struct Touch
    {
        public Vector2 position;
    }
    public enum KeyCode { None, UpArrow, DownArrow }

    public static class Input
    {
        /// <summary>
        /// Only button 0 can read as pressed here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && Engine.mMouseButton; }
        public static int touchCount { get { return Engine.mTouches.Count; } }
        public static Touch GetTouch(int index) { return Engine.mTouches[index]; }
        public static bool GetKey(KeyCode key) { return Engine.mKeys.Contains(key); }
    }

    /// <summary>Kept in one JSON file per user; the host may point FilePath elsewhere.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stoneblast", "playerprefs.json");
        static Dictionary<string, string> mValues;
        static string mLoadedFrom;

        static Dictionary<string, string> mPrefs()
        {
            if (mValues == null || mLoadedFrom != FilePath)
            {
                mLoadedFrom = FilePath;
                mValues = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
            }
            return mValues;
        }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return mPrefs().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return mPrefs().TryGetValue(key, out string v) ? v : defaultValue;
        }
        /// <summary>
        /// Both setters write the file at once; Unity keeps changes in memory until Save is called
        /// or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { mPrefs()[key] = value.ToString(); Save(); }
        public static void SetString(string key, string value) { mPrefs()[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(mPrefs()));
        }
    }

    /// <summary>Writes the fields Unity serializes: public or [SerializeField], not [NonSerialized].</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return mWrite(obj); }

        static string mWrite(object v)
        {
            if (v == null) return "null";
            if (v is string s) return JsonSerializer.Serialize(s);
            if (v is bool b) return b ? "true" : "false";
            if (v.GetType().IsPrimitive) return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
            if (v.GetType().IsEnum) return Convert.ToInt32(v).ToString();
            if (v is IList list) return "[" + string.Join(",", list.Cast<object>().Select(mWrite)) + "]";
            return "{" + string.Join(",", Clone.SerializedFields(v.GetType())
                .Select(f => JsonSerializer.Serialize(f.Name) + ":" + mWrite(f.GetValue(v)))) + "}";
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.mPendingScene = sceneName; }
    }
}
