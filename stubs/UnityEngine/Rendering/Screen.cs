// Stand-in for Unity's UnityEngine.Screen, Resolution, FullScreenMode, QualitySettings, Cursor and ScreenCapture: display settings kept as data; a screenshot is a blank image of the screen's size.
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        Windowed = 3,
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString()
        {
            return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen starts at, and is reset to, 1920 by 1080 in a full-screen window. Unity
        /// instead reports the size of the real window or display.
        /// </summary>
        private const int DefaultWidth = 1920;
        private const int DefaultHeight = 1080;
        private const int DefaultRefreshRate = 60;

        private static readonly Resolution[] s_resolutions =
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1280, height = 1024, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 144 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 144 },
            new Resolution { width = 3840, height = 2160, refreshRate = 60 },
        };

        private static int s_width = DefaultWidth;
        private static int s_height = DefaultHeight;
        private static FullScreenMode s_fullScreenMode = FullScreenMode.FullScreenWindow;

        static Screen()
        {
            Engine.Resetting += () =>
            {
                s_width = DefaultWidth;
                s_height = DefaultHeight;
                s_fullScreenMode = FullScreenMode.FullScreenWindow;
            };
        }

        public static int width => s_width;

        public static int height => s_height;

        /// <summary>
        /// The display's current mode: the size the game runs at.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = s_width, height = s_height, refreshRate = DefaultRefreshRate };

        /// <summary>
        /// A fixed list of common display modes, smallest first.
        /// </summary>
        public static Resolution[] resolutions => (Resolution[])s_resolutions.Clone();

        public static FullScreenMode fullScreenMode
        {
            get { return s_fullScreenMode; }
            set { s_fullScreenMode = value; }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The new size shows in Screen.width and Screen.height as soon as this returns. Unity
            // applies a new resolution only at the end of the frame, so until then it still
            // reports the old size.
            s_width = width;
            s_height = height;
            s_fullScreenMode = fullscreenMode;
        }
    }

    public static class QualitySettings
    {
        private const int DefaultVSyncCount = 1;

        private static int s_vSyncCount = DefaultVSyncCount;

        static QualitySettings()
        {
            Engine.Resetting += () => s_vSyncCount = DefaultVSyncCount;
        }

        /// <summary>
        /// 0 to 4, as the engine clamps it.
        /// </summary>
        public static int vSyncCount
        {
            get { return s_vSyncCount; }
            set { s_vSyncCount = Math.Max(0, Math.Min(4, value)); }
        }
    }

    public static class Cursor
    {
        private static bool s_visible = true;

        static Cursor()
        {
            Engine.Resetting += () => s_visible = true;
        }

        public static bool visible
        {
            get { return s_visible; }
            set { s_visible = value; }
        }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Nothing is drawn, so the file is a black image of the screen's size times superSize
        /// (a relative path is taken from the working folder).
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException("A screenshot needs a file name.", nameof(filename));
            }
            int scale = Math.Max(1, superSize);
            string path = Path.GetFullPath(filename);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // The file exists as soon as this call returns. Unity captures the screenshot at the
            // end of the frame, so there the file is not there right after the call.
            File.WriteAllBytes(path, BlankPng(Screen.width * scale, Screen.height * scale));
        }

        private static byte[] BlankPng(int width, int height)
        {
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                header[8] = 8; // bit depth
                header[9] = 2; // colour type: RGB
                WriteChunk(png, "IHDR", header);

                // Each row: filter byte 0, then black RGB pixels.
                byte[] row = new byte[1 + width * 3];
                byte[] data;
                using (MemoryStream compressed = new MemoryStream())
                {
                    using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                    {
                        for (int y = 0; y < height; y++)
                        {
                            zlib.Write(row, 0, row.Length);
                        }
                    }
                    data = compressed.ToArray();
                }
                WriteChunk(png, "IDAT", data);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length, 0, 4);

            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                typeAndData[i] = (byte)type[i];
            }
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            stream.Write(typeAndData, 0, typeAndData.Length);

            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, StandInCrc32.Compute(typeAndData));
            stream.Write(crc, 0, 4);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
