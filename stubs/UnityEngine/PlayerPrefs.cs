// Stand-in for UnityEngine.PlayerPrefs: one JSON file "PlayerPrefs.json" in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Values keep their kind (int, float or string) as Unity's do; a getter of another kind gives
    /// its default. The file is read when first needed and written on every change; a new
    /// persistentDataPath brings a fresh read from the new folder.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static readonly object Gate = new object();
        static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        static string _loadedFile;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (Gate)
            {
                Load();
                return key != null && Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (Gate)
            {
                Load();
                if (key != null && Values.Remove(key))
                {
                    Write();
                }
            }
        }

        static void Set(string key, object value)
        {
            lock (Gate)
            {
                Load();
                Values[key] = value;
                Write();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                Load();
                return key != null && Values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
            }
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        static void Load()
        {
            string file = FilePath;
            if (file == _loadedFile)
            {
                return;
            }

            Values.Clear();
            _loadedFile = file;
            if (!File.Exists(file))
            {
                return;
            }

            using var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None };
            JObject root = JObject.Load(reader);
            foreach (JProperty property in root.Properties())
            {
                switch (property.Value.Type)
                {
                    case JTokenType.Integer:
                        Values[property.Name] = property.Value.Value<int>();
                        break;
                    case JTokenType.Float:
                        Values[property.Name] = property.Value.Value<float>();
                        break;
                    case JTokenType.String:
                        Values[property.Name] = property.Value.Value<string>();
                        break;
                }
            }
        }

        static void Write()
        {
            // Unlike Unity, whose values reach disk only on PlayerPrefs.Save or at quit, every Set
            // or DeleteKey here rewrites the whole file, going through the .tmp file that then
            // replaces it.
            var settings = new JsonSerializerSettings { FloatFormatHandling = FloatFormatHandling.Symbol, Formatting = Formatting.Indented };
            string temp = _loadedFile + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(Values, settings));
            File.Move(temp, _loadedFile, true);
        }
    }
}
