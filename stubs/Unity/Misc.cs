// Stand-in for Unity's Time, Debug, PlayerPrefs, attributes, Canvas and asset types (not Unity's code): only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogException(Exception exception)
        {
            // Only the type name and message are printed, folded onto one line, with no stack
            // trace or inner exception. Unity's LogException also records the stack trace.
            string text = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("Error: " + text.Replace("\r", "").Replace("\n", " "));
        }
    }

    // Stored as JSON in $PLAYERPREFS_PATH (default playerprefs.json); written at every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedPath;

        static string CurrentPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
                return string.IsNullOrEmpty(path) ? "playerprefs.json" : path;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = CurrentPath;
                if (values == null || path != loadedPath)
                {
                    values = Load(path);
                    loadedPath = path;
                }
                return values;
            }
        }

        static Dictionary<string, object> Load(string path)
        {
            var result = new Dictionary<string, object>();
            try
            {
                if (File.Exists(path))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out int i))
                            {
                                result[p.Name] = i;
                            }
                            else if (p.Value.ValueKind == JsonValueKind.String)
                            {
                                result[p.Name] = p.Value.GetString();
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is InvalidOperationException
                || e is UnauthorizedAccessException)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
            return result;
        }

        public static void Save()
        {
            Dictionary<string, object> v = Values;
            string dir = Path.GetDirectoryName(Path.GetFullPath(loadedPath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(loadedPath, JsonSerializer.Serialize(v, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;

        // No renderer: nothing to update.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        // The sound device's stand-in.
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("Sound: " + (clip == null ? "" : clip.name));
        }
    }
}
