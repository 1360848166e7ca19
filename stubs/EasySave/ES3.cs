// Stand-in for Easy Save 3 (ES3): keys per file, each file one JSON object {key: value} through Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Every call reads the file and every save writes it whole (through a temporary file), so what
/// is saved is on disk at once. Values are written with their runtime type under Unity's field
/// rules (see JsonUtility).
/// </summary>
public static class ES3
{
    static readonly object Gate = new object();
    static readonly JsonSerializer Serializer = JsonSerializer.Create(UnityFieldContractResolver.Settings);

    /// <summary>Writes the value under the key in the default file, replacing any earlier one.</summary>
    public static void Save<T>(string key, T value)
    {
        string file = ES3Settings.defaultSettings.FullPath();
        lock (Gate)
        {
            JObject root = Read(file) ?? new JObject();
            root[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
            string directory = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string temp = file + ".tmp";
            File.WriteAllText(temp, root.ToString(Formatting.Indented));
            File.Move(temp, file, true);
        }
    }

    /// <summary>Throws FileNotFoundException when the default file is missing, KeyNotFoundException when the key is.</summary>
    public static T Load<T>(string key)
    {
        return LoadFrom<T>(key, ES3Settings.defaultSettings.FullPath());
    }

    /// <summary>Throws FileNotFoundException when the file is missing, KeyNotFoundException when the key is.</summary>
    public static T Load<T>(string key, string filePath)
    {
        return LoadFrom<T>(key, ES3Settings.FullPath(filePath));
    }

    /// <summary>The default value when the default file or the key is missing.</summary>
    public static T Load<T>(string key, T defaultValue)
    {
        JObject root;
        lock (Gate)
        {
            root = Read(ES3Settings.defaultSettings.FullPath());
        }

        return root != null && root.TryGetValue(key, out JToken token) ? token.ToObject<T>(Serializer) : defaultValue;
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(ES3Settings.FullPath(filePath));
    }

    /// <summary>Whether the default file holds the key (false when the file is missing).</summary>
    public static bool KeyExists(string key)
    {
        lock (Gate)
        {
            JObject root = Read(ES3Settings.defaultSettings.FullPath());
            return root != null && root.ContainsKey(key);
        }
    }

    /// <summary>The names (not paths) of the files in the default file's folder.</summary>
    public static string[] GetFiles()
    {
        string directory = Path.GetDirectoryName(ES3Settings.defaultSettings.FullPath());
        if (!Directory.Exists(directory))
        {
            return new string[0];
        }

        string[] files = Directory.GetFiles(directory);
        for (int i = 0; i < files.Length; i++)
        {
            files[i] = Path.GetFileName(files[i]);
        }

        return files;
    }

    /// <summary>Deletes the file if it is there.</summary>
    public static void DeleteFile(string filePath)
    {
        lock (Gate)
        {
            string file = ES3Settings.FullPath(filePath);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }
    }

    static T LoadFrom<T>(string key, string file)
    {
        JObject root;
        lock (Gate)
        {
            root = Read(file);
        }

        if (root == null)
        {
            throw new FileNotFoundException("File \"" + file + "\" could not be found.", file);
        }

        if (!root.TryGetValue(key, out JToken token))
        {
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + file + "\".");
        }

        return token.ToObject<T>(Serializer);
    }

    static JObject Read(string file)
    {
        if (!File.Exists(file))
        {
            return null;
        }

        using var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None };
        return JObject.Load(reader);
    }
}
