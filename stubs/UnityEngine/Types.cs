// Stand-in for the Unity engine: values, settings, time, input, logging and saved preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        /// <summary>
        /// Only z is used and x and y are ignored; Unity's Euler combines all three angles.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double half = z * Math.PI / 360;
            return new Quaternion(0, 0, (float)Math.Sin(half), (float)Math.Cos(half));
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>The host may set it, as a device with another screen would give.</summary>
        public static int width { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    /// <summary>
    /// Always Desktop, while Unity reports the device the player runs on.
    /// </summary>
    public static class SystemInfo { public static DeviceType deviceType => DeviceType.Desktop; }

    public static class Input { public static Vector3 mousePosition { get; set; } }

    public static class Application
    {
        internal static string dataPath => Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYER_DATA") ?? "player-data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// Only sets a flag for the frame loop; a Unity player shuts down here.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    /// <summary>Strings kept in player-data/prefs.json, so that they last to the next start.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file => Path.Combine(Application.dataPath, "prefs.json");

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        static void Save()
        {
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// The file is rewritten on every change; Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key) => Values.TryGetValue(key, out var v) ? v : "";
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// Texture, pivot and pixels-per-unit are dropped and only the rect is kept, unlike Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { rect = rect };
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        internal string sceneName;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
