// Stand-in for the Unity engine, which is not rebuilt here: the value types, assets, settings and
// services the game's scripts call. Assets load from the Resources folder beside the program;
// PlayerPrefs and the remote settings live in files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color cyan { get { return new Color(0, 1, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
        public static Color white { get { return new Color(1, 1, 1); } }

        public override string ToString()
        {
            string[] names = { "red", "green", "cyan", "yellow", "white" };
            Color c = this;
            // A color matching one of these five prints its name; Unity always prints the RGBA
            // values instead.
            return names.FirstOrDefault(n => typeof(Color).GetProperty(n).GetValue(null).Equals(c)) ?? "rgba(" + r + "," + g + "," + b + "," + a + ")";
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>The max is excluded, as in the engine's int overload.</summary>
        public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }
    }

    public static class Time
    {
        /// <summary>
        /// A plain settable field here; Unity's Time.deltaTime is read-only.
        /// </summary>
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioSource : MonoBehaviour
    {
        // No sound device here: the clip played is logged.
        public void PlayOneShot(AudioClip clip) { Debug.Log("[sound] " + clip?.name); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Loads Resources/PATH.* from the program's folder; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out Object asset))
            {
                string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                string dir = Path.GetDirectoryName(full);
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
                if (file == null)
                {
                    return null;
                }
                asset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : (Object)Activator.CreateInstance<T>();
                asset.name = Path.GetFileName(path);
                loaded[path] = asset;
            }
            return asset as T;
        }
    }

    public static class Application
    {
        /// <summary>The save folder; the host and the tests set it.</summary>
        public static string persistentDataPath = ".";

        // The device's mail app or browser is not here: the URL is printed.
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public class WWW
    {
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                // Changing Application.persistentDataPath drops values not yet saved and reads the
                // new folder's file; Unity keeps one store per application.
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // A stored value that is not an integer makes int.Parse throw here. Unity keeps ints
            // and strings apart and returns the default for a key of another type.
            return Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>Stand-in for the remote settings service: key=value lines of RemoteSettings.txt in the save folder.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        static Dictionary<string, string> values;
        static string loadedFrom;

        public static float GetFloat(string key)
        {
            if (loadedFrom != Application.persistentDataPath)
            {
                Read();
            }
            return values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0f;
        }

        /// <summary>
        /// Reads the file and raises Updated before returning; Unity's ForceUpdate fetches from the
        /// service and raises Updated later.
        /// </summary>
        public static void ForceUpdate()
        {
            Read();
            Updated?.Invoke();
        }

        static void Read()
        {
            loadedFrom = Application.persistentDataPath;
            string file = Path.Combine(Application.persistentDataPath, "RemoteSettings.txt");
            values = (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                .Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
        }
    }
}
