// Stand-in for Easy Save 3's ES3Settings: the default save file path.
using System.IO;
using UnityEngine;

/// <summary>Only the default settings' path is used; relative paths lie under Application.persistentDataPath.</summary>
public class ES3Settings
{
    static ES3Settings _defaultSettings;

    public static ES3Settings defaultSettings => _defaultSettings ??= new ES3Settings();

    public string path = "SaveFile.es3";

    /// <summary>The full path of a file path as given to ES3.</summary>
    internal static string FullPath(string filePath)
    {
        return Path.IsPathRooted(filePath) ? filePath : Path.Combine(Application.persistentDataPath, filePath);
    }

    internal string FullPath() => FullPath(path);
}
