// Stand-in for UnityEngine.Application: data folder (set by the host or an environment variable), version, frame rate.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Environment variable naming the persistent data folder (read on every get).</summary>
        public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";

        /// <summary>Host-facing: when set, the data folder (a second copy of the game in this process has its own).</summary>
        public static string DataFolder;

        /// <summary>
        /// DataFolder, or UNITY_PERSISTENT_DATA_PATH when set, else "PersistentData" beside the program; the folder
        /// is created when missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = DataFolder ?? Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                }

                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version { get; internal set; } = "1.0.0";

        /// <summary>Only stored; the host runs frames at its own fixed step.</summary>
        public static int targetFrameRate { get; set; } = -1;
    }
}
