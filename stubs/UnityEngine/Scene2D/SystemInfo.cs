// Stand-in for Unity's SystemInfo (read off this machine) and ScreenCapture (writes a blank PNG of the
// screen's size, since nothing is drawn), with the CRC-32 and PNG writing they need.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_UniqueId;

        /// <summary>
        /// A fixed pattern of "PC " and the OS architecture, where Unity reports the device's own
        /// model name.
        /// </summary>
        public static string deviceModel { get { return "PC " + RuntimeInformation.OSArchitecture; } }
        /// <summary>Stable on one machine: a hash of its machine id (or of its name where there is none).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_UniqueId == null)
                {
                    string seed = Environment.MachineName;
                    try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim() + "/" + seed; }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                    using (SHA1 sha = SHA1.Create())
                    {
                        var sb = new StringBuilder();
                        foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(seed))) sb.Append(b.ToString("x2"));
                        s_UniqueId = sb.ToString();
                    }
                }
                return s_UniqueId;
            }
        }
        /// <summary>The memory this process may use, in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>
        /// A fixed 8192 in this stub, where Unity reports the limit of the graphics device.
        /// </summary>
        public static int maxTextureSize { get { return 8192; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
        /// <summary>Writes a blank (black) PNG of the screen's size times superSize; a relative path is under the working folder.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = Math.Max(1, superSize);
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                // The file is written at once and holds only black pixels, whereas Unity waits for
                // the end of the frame and saves what was rendered.
                File.WriteAllBytes(filename, Png.EncodeBlank(Screen.width * scale, Screen.height * scale));
            }
            catch (Exception ex) { Debug.LogError("Failed to store screen shot (" + filename + "): " + ex.Message); }
        }
    }

    /// <summary>Writes a PNG image (8-bit RGBA).</summary>
    internal static class Png
    {
        /// <summary>An opaque black image.</summary>
        public static byte[] EncodeBlank(int width, int height)
        {
            var pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(0, 0, 0, 255);
            return Encode(width, height, pixels);
        }
        /// <summary>Rows are stored bottom row first, as in Unity textures.</summary>
        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new byte[(width * 4 + 1) * height];
            int o = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
                }
            }
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new byte[13];
                BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
                header[8] = 8; header[9] = 6;
                Chunk(png, "IHDR", header);
                Chunk(png, "IDAT", idat);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[4];
            BigEndian(b, 0, (uint)data.Length); s.Write(b, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            s.Write(typeAndData, 0, typeAndData.Length);
            BigEndian(b, 0, Crc32.Compute(typeAndData)); s.Write(b, 0, 4);
        }
        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    /// <summary>The CRC-32 of PNG and zip (polynomial 0xEDB88320).</summary>
    internal static class Crc32
    {
        static readonly uint[] s_Table = MakeTable();
        static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }
        public static uint Compute(byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in data) c = s_Table[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }
}
