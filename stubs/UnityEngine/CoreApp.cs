// Stand-in for Unity's Time (the player's simulated clock), Debug (to stderr), Application, PlayerPrefs
// (a JSON file under persistentDataPath, written on each change) and Resources (files under Assets/Resources).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class Time
{
    internal static int frames;
    public static float time => frames / 30f;
    /// <summary>
    /// Unity reads the real clock here. This stub returns the simulated frame time instead, so the
    /// value does not move within a frame.
    /// </summary>
    public static float realtimeSinceStartup => time;
    public static float deltaTime => 1 / 30f;
}

public static class Debug
{
    public static void Log(object message) => Write("Log", message);
    public static void LogWarning(object message) => Write("Warning", message);
    public static void LogError(object message) => Write("Error", message);
    public static void LogException(Exception exception) => Write("Exception", exception);
    static void Write(string kind, object message) => Console.Error.WriteLine($"[{kind}] {message}");
}

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public static class Application
{
    public static string persistentDataPath
    {
        get
        {
            string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-persistent");
            Directory.CreateDirectory(p);
            return p;
        }
    }
    public static string dataPath => Player.AssetsPath;
    public static string streamingAssetsPath => Path.Combine(Player.AssetsPath, "StreamingAssets");
    /// <summary>
    /// Unity reports the device's actual connection. This stub always says the local network is
    /// reachable.
    /// </summary>
    public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    public static void Quit() => Player.HasQuit = true;
}

// Each value is kept as "<kind>:<text>", kind i (int) or s (string).
public static class PlayerPrefs
{
    static Dictionary<string, string> prefs;
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    static Dictionary<string, string> P
    {
        get
        {
            if (prefs == null) Load();
            return prefs;
        }
    }

    internal static void Load() => prefs = File.Exists(FilePath)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

    static string Get(string key, char kind) => P.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(2) : null;
    static void Set(string key, char kind, string value)
    {
        P[key] = kind + ":" + value;
        // Unity writes prefs only on PlayerPrefs.Save or on quit. This stub writes the whole file
        // on every change and has no public Save.
        Save();
    }

    public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s) : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
    public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => Set(key, 's', value);
    public static bool HasKey(string key) => P.ContainsKey(key);
    public static void DeleteKey(string key)
    {
        if (P.Remove(key)) Save();
    }
    static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(P));
}

// GameObject: a layout (Resources/<path>.json) as a prefab asset; TextAsset .txt; Sprite .png;
// AudioClip .wav or .mp3. Missing file: null.
public static class Resources
{
    internal static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();

    public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

    public static Object Load(string path, Type type)
    {
        if (type == typeof(GameObject)) return Layout.Load(path);
        if (cache.TryGetValue((type, path), out Object o)) return o;
        string f = Path.Combine(Player.AssetsPath, "Resources", path);
        string File(string ext) => System.IO.File.Exists(f + ext) ? f + ext : null;
        if (type == typeof(TextAsset) && File(".txt") != null) o = new TextAsset(System.IO.File.ReadAllText(f + ".txt"));
        else if (type == typeof(Sprite) && File(".png") != null) o = Sprite.LoadFile(f + ".png");
        else if (type == typeof(AudioClip) && (File(".wav") ?? File(".mp3")) is string clip) o = AudioClip.LoadFile(clip);
        if (o == null) return null;
        o.name = Path.GetFileName(path);
        return cache[(type, path)] = o;
    }
}
