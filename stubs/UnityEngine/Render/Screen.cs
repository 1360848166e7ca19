// Stand-in for UnityEngine Screen, Resolution, QualitySettings, Cursor (holders of what is set), ScreenCapture and UnityEngine.Profiling.Profiler (files in the data folder).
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
        /// <summary>
        /// A fixed list, unlike Unity, whose Screen.resolutions reports the modes of the actual
        /// monitor.
        /// </summary>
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
            // The change takes effect at once, unlike Unity, where the resolution switch happens
            // at the end of the current frame.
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

    /// <summary>Nothing is rendered, so the shot is a blank PNG of the screen's size; a relative name lands in the data folder.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = System.IO.Path.Combine(Application.persistentDataPath, filename);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            var raw = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + 3 * Screen.width];
                for (int y = 0; y < Screen.height; y++) z.Write(row, 0, row.Length);
            }
            using var f = System.IO.File.Create(path);
            f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, Screen.width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(System.MemoryExtensions.AsSpan(header, 4), Screen.height);
            header[8] = 8; header[9] = 2;
            Chunk(f, "IHDR", header);
            Chunk(f, "IDAT", raw.ToArray());
            Chunk(f, "IEND", new byte[0]);
        }

        static void Chunk(System.IO.Stream f, string type, byte[] data)
        {
            byte[] b = new byte[12 + data.Length];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(System.MemoryExtensions.AsSpan(b, 8 + data.Length), ~crc);
            f.Write(b);
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>
    /// While enabled with the binary log on, each frame appends a line (frame, time, frame seconds, managed
    /// bytes) to logFile, ".raw" added when missing; a relative name lands in the data folder.
    /// </summary>
    public static class Profiler
    {
        public static string logFile { get; set; } = "";
        public static bool enableBinaryLog { get; set; }
        public static bool enabled { get; set; }

        static Profiler() => Engine.FrameEnded += Record;

        static void Record()
        {
            if (!enabled || !enableBinaryLog || string.IsNullOrEmpty(logFile)) return;
            string path = System.IO.Path.Combine(Application.persistentDataPath, logFile.EndsWith(".raw") ? logFile : logFile + ".raw");
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            // Each record is a line of text, unlike Unity's binary .raw profiler capture, which
            // the Profiler window loads; tools that expect that format can't read these files.
            System.IO.File.AppendAllText(path, System.FormattableString.Invariant($"{Time.frameCount} {Time.time:0.###} {Time.unscaledDeltaTime:0.####} {System.GC.GetTotalMemory(false)}\n"));
        }
    }
}
