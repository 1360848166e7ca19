// Stand-in for UnityEngine Screen, Resolution, QualitySettings, Cursor, ScreenCapture and UnityEngine.Profiling.Profiler: holders of what is set.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => $"{width} x {height}";
    }

    /// <summary>A 1920x1080 screen until SetResolution changes it.</summary>
    public static class Screen
    {
        static readonly Resolution[] _resolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>The supported resolutions, lowest first (a copy).</summary>
        public static Resolution[] resolutions => (Resolution[])_resolutions.Clone();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) return;
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int _level;

        public static float lodBias { get; set; } = 1f;
        public static void SetQualityLevel(int index) => _level = Mathf.Max(0, index);
        public static int GetQualityLevel() => _level;
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }

    /// <summary>Nothing is rendered, so no file is written.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static string logFile { get; set; } = "";
        public static bool enableBinaryLog { get; set; }
        public static bool enabled { get; set; }
    }
}
