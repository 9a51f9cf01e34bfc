// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in <EngineHost.DataPath>/PlayerPrefs.json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object _lock = new object();
        private static JObject _values;
        private static string _file;

        /// <summary>The values of the current data folder, read on first use (and again when the folder changes).</summary>
        private static JObject Values
        {
            get
            {
                string file = Path.Combine(EngineHost.DataPath, "PlayerPrefs.json");
                if (_values == null || _file != file)
                {
                    _file = file;
                    _values = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                }
                return _values;
            }
        }

        private static void Set(string key, JToken value)
        {
            lock (_lock)
            {
                Values[key] = value;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                JToken token = Values[key];
                if (token == null || token.Type == JTokenType.Null)
                {
                    return defaultValue;
                }
                try
                {
                    // Converts across types, so an int read with GetString gives its digits,
                    // unlike Unity, which gives the default when the stored type differs.
                    return token.ToObject<T>();
                }
                catch (System.Exception)
                {
                    return defaultValue;
                }
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return Get(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            return Get(key, 0);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        /// <summary>Drops the values read or set so far: the next read comes from the file, as in a new run.</summary>
        internal static void Forget()
        {
            lock (_lock)
            {
                _values = null;
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                File.WriteAllText(Path.Combine(EngineHost.DataPath, "PlayerPrefs.json"), Values.ToString(Formatting.Indented));
            }
        }
    }
}
