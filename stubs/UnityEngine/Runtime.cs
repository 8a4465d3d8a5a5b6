// Stand-in for Unity's runtime services (UnityEngine): the real-time clock, one-finger touch
// input on Android, the log, Resources read from src/Resources/, PlayerPrefs kept in memory
// and saved to the host's file, quality levels and the Social front of the active platform.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>Scaled time since the start, the clock of WaitForSeconds.</summary>
        public static float time { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        internal static Touch? finger;

        public static int touchCount => finger.HasValue ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !finger.HasValue) throw new ArgumentException("Index out of bounds.");
            return finger.Value;
        }

        /// <summary>
        /// Fixed at zero and false in this stub whatever the touch, unlike Unity, which reports the
        /// real pointer and by default also turns the first touch into mouse input.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Always Android here; Unity gives the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Write(message == null ? "Null" : message.ToString());
    }

    /// <summary>
    /// Assets under src/Resources/ (copied beside the program): the extension gives the type,
    /// .wav an AudioClip, .png a Sprite, .prefab an empty object that Instantiate clones.
    /// </summary>
    public static class Resources
    {
        static Dictionary<string, Object> assets;

        static Dictionary<string, Object> Assets
        {
            get
            {
                if (assets != null) return assets;
                assets = new Dictionary<string, Object>();
                string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
                if (!Directory.Exists(root)) return assets;
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string relative = file.Substring(root.Length + 1).Replace('\\', '/');
                    string path = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    string name = Path.GetFileNameWithoutExtension(file);
                    Object asset;
                    switch (Path.GetExtension(file))
                    {
                        case ".wav": asset = new AudioClip { name = name }; break;
                        case ".png": asset = new Sprite { name = name }; break;
                        case ".prefab": asset = new GameObject(name, true); break;
                        // Files of other extensions are skipped and Load finds nothing for them,
                        // whereas Unity also loads text, meshes and other asset types.
                        default: continue;
                    }
                    assets[path] = asset;
                }
                return assets;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            return Assets.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object[] LoadAll(string path, Type type)
        {
            // Only assets inside the folder match, so the empty path becomes "/" and finds
            // nothing, while Unity's LoadAll on an empty path loads the whole Resources folder.
            string folder = path.TrimEnd('/') + "/";
            return Assets.Where(a => a.Key.StartsWith(folder, StringComparison.Ordinal) && type.IsInstanceOfType(a.Value)).Select(a => a.Value).ToArray();
        }
    }

    /// <summary>Kept in memory; Save writes them to the host's file, which is read at start.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void Save()
        {
            if (EngineHost.PrefsFile == null) return;
            File.WriteAllLines(EngineHost.PrefsFile, values.Select(v =>
                v.Key + "\t" + (v.Value is int ? "int" : "float") + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
        }

        internal static void Load(string file)
        {
            values.Clear();
            if (!File.Exists(file)) return;
            foreach (string[] parts in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3))
            {
                if (parts[1] == "int") values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }
    }

    public static class QualitySettings
    {
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        static int level = 3;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index)
        {
            level = index;
            // Logs a line on each change, which Unity does not do.
            Debug.Log("quality level " + names[index]);
        }
    }

    /// <summary>Until a platform is activated, its local user is not signed in.</summary>
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser => Active.localUser;

        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();

        sealed class Local : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated => false;
            public void ShowAchievementsUI() => Debug.Log("achievements screen shown");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
    }
}
