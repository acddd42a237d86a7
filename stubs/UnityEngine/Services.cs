// Stand-in for Unity's UnityEngine (logging, application, resources, player prefs, yield instructions): only what the project's scripts use; no engine behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine;

/// <summary>
/// Stands in for Unity's logging, application, resource and preference services on plain .NET: logs
/// go to standard output, assets are read from disk beside the executable, and preferences are kept
/// in a JSON file.
/// </summary>
public class YieldInstruction
{
}

public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;

    public virtual void Reset()
    {
    }
}

public class AsyncOperation : YieldInstruction
{
    private volatile bool done;

    public bool isDone { get => done; internal set => done = value; }
}

public static class Debug
{
    private static readonly object Gate = new object();

    internal static void Write(string line)
    {
        lock (Gate)
        {
            Console.Out.WriteLine(line);
        }
    }

    private static string Text(object message) => message == null ? "Null" : message.ToString();

    /// <summary>
    /// Writes to standard output, prefixed by level, not to the Unity console.
    /// </summary>
    public static void Log(object message) => Write(Text(message));
    public static void LogWarning(object message) => Write("Warning: " + Text(message));
    public static void LogError(object message) => Write("Error: " + Text(message));
    public static void LogException(Exception exception) => Write("Error: " + Text(exception));
}

public enum RuntimePlatform
{
    OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
}

public enum SystemLanguage
{
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
    Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
    Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
    Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
}

public static class Application
{
    private static volatile string dataPath;

    /// <summary>
    /// A fixed folder under local application data, created on each read, not one built from the
    /// company and product names as in Unity.
    /// </summary>
    public static string persistentDataPath
    {
        get
        {
            string p = dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Viewer");
            Directory.CreateDirectory(p);
            return p;
        }
        internal set => dataPath = value;
    }

    /// <summary>
    /// Always LinuxPlayer, unlike Unity, which reports the platform actually running.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

    /// <summary>
    /// Only the fifteen listed culture codes are known; any other, such as Dutch, gives Unknown,
    /// where Unity would name the language.
    /// </summary>
    public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
    {
        "ar" => SystemLanguage.Arabic,
        "ca" => SystemLanguage.Catalan,
        "zh" => SystemLanguage.Chinese,
        "de" => SystemLanguage.German,
        "en" => SystemLanguage.English,
        "es" => SystemLanguage.Spanish,
        "fr" => SystemLanguage.French,
        "it" => SystemLanguage.Italian,
        "ja" => SystemLanguage.Japanese,
        "ko" => SystemLanguage.Korean,
        "pt" => SystemLanguage.Portuguese,
        "ru" => SystemLanguage.Russian,
        "th" => SystemLanguage.Thai,
        "tr" => SystemLanguage.Turkish,
        "uk" => SystemLanguage.Ukrainian,
        _ => SystemLanguage.Unknown
    };

    /// <summary>
    /// Only logs the URL; nothing is opened, unlike Unity.
    /// </summary>
    public static void OpenURL(string url) => Debug.Write("Application.OpenURL(): " + url);
}

public class TextAsset : Object
{
    private readonly byte[] data;

    public TextAsset(string text = "")
    {
        data = Encoding.UTF8.GetBytes(text ?? "");
    }

    internal TextAsset(byte[] bytes)
    {
        data = bytes;
    }

    public byte[] bytes => (byte[])data.Clone();
    public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
    public override string ToString() => text;
}

public static class Resources
{
    private static readonly string[] TextTypes = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
    private static readonly string[] ImageTypes = { ".png", ".jpg", ".jpeg" };
    private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

    public static Object Load(string path) => Load(path, typeof(Object));
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

    /// <summary>
    /// Loads only files with the listed text or image extensions from a Resources folder beside the
    /// executable; other files, and paths leaving that folder, give null, unlike Unity's packed
    /// build assets.
    /// </summary>
    public static Object Load(string path, Type systemTypeInstance)
    {
        string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "Resources"));
        string full = Path.GetFullPath(Path.Combine(root, (path ?? "").Trim('/')));
        string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
        if (!full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !Directory.Exists(dir))
        {
            return null;
        }
        foreach (string file in Directory.EnumerateFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).Order(StringComparer.Ordinal))
        {
            Object asset = LoadFile(file, stem);
            if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
        }
        return null;
    }

    private static Object LoadFile(string file, string stem)
    {
        lock (Loaded)
        {
            if (Loaded.TryGetValue(file, out Object asset) && asset != null)
            {
                return asset;
            }
            string type = Path.GetExtension(file).ToLowerInvariant();
            asset = null;
            if (TextTypes.Contains(type))
            {
                asset = new TextAsset(File.ReadAllBytes(file)) { name = stem };
            }
            else if (ImageTypes.Contains(type))
            {
                var texture = new Texture2D(2, 2) { name = stem };
                asset = texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
            }
            return Loaded[file] = asset;
        }
    }
}

public static class PlayerPrefs
{
    private static readonly object Gate = new object();
    private static Dictionary<string, object> values;
    private static string loadedFrom;

    private static Dictionary<string, object> Values
    {
        get
        {
            string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (file != loadedFrom)
            {
                values = Read(file);
                loadedFrom = file;
            }
            return values;
        }
    }

    private static Dictionary<string, object> Read(string file)
    {
        var result = new Dictionary<string, object>();
        try
        {
            using JsonDocument doc = JsonDocument.Parse(File.Exists(file) ? File.ReadAllText(file) : "{}");
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                bool isInt = p.Value.ValueKind == JsonValueKind.Number && p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
                result[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : isInt ? p.Value.GetInt32() : p.Value.GetSingle();
            }
        }
        catch (Exception e) when (e is IOException || e is JsonException || e is InvalidOperationException || e is FormatException)
        {
            Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
        }
        return result;
    }

    private static void Write()
    {
        var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                writer.WritePropertyName(kv.Key);
                if (kv.Value is string s)
                {
                    writer.WriteStringValue(s);
                }
                else
                {
                    writer.WriteRawValue(kv.Value is float f ? (float.IsFinite(f) ? JsonUtility.FormatFloat(f, true) : "0.0") : kv.Value.ToString());
                }
            }
            writer.WriteEndObject();
        }
        File.WriteAllBytes(loadedFrom + ".tmp", stream.ToArray());
        File.Move(loadedFrom + ".tmp", loadedFrom, true);
    }

    private static T Get<T>(string key, T defaultValue)
    {
        lock (Gate)
        {
            return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }
    }

    /// <summary>
    /// Every Set, DeleteKey or DeleteAll rewrites the whole JSON file at once, unlike Unity, which
    /// keeps changes in memory until Save or quitting.
    /// </summary>
    private static void Change(Func<Dictionary<string, object>, bool> change)
    {
        lock (Gate)
        {
            if (change(Values))
            {
                Write();
            }
        }
    }

    public static bool HasKey(string key) => Get<object>(key, null) != null;
    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
    public static void SetString(string key, string value) => Set(key, value ?? "");
    public static void SetInt(string key, int value) => Set(key, value);
    public static void SetFloat(string key, float value) => Set(key, value);

    private static void Set(string key, object value) => Change(d =>
    {
        d[key] = value;
        return true;
    });

    public static void DeleteKey(string key) => Change(d => d.Remove(key));

    public static void DeleteAll() => Change(d =>
    {
        d.Clear();
        return true;
    });

    public static void Save() => Change(d => true);
}
