// Stand-in for Unity's Application and Screen. The platform answers as the Android phone the game is built for.
// persistentDataPath is moved by the GAME_PERSISTENT_DATA_PATH environment variable (or by a test).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19,
        Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35,
        Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Hungarian = 18,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); }

        static string s_PersistentDataPath;
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JALDATIX");
                    Directory.CreateDirectory(p);
                    s_PersistentDataPath = p;
                }
                return s_PersistentDataPath;
            }
        }
        /// <summary>Moves the persistent data folder (each test gets its own).</summary>
        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            s_PersistentDataPath = path;
            PlayerPrefs.Reload();
        }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        /// <summary>
        /// Unlike Unity, which reports the platform the player is really running on, this stub
        /// always answers Android.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always false here, even when run from a development tool, where Unity would answer true
        /// inside its editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always true here, while Unity answers false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string identifier { get; set; } = "com.jaldatix.restaurant";
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "JALDATIX";
        public static string companyName { get; set; } = "Rentelix";
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Settable here so tests can pick a value; in Unity this property is read-only and
        /// reflects the device's real connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Settable here and English by default; in Unity this is read-only and comes from the
        /// device settings.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isQuitting { get; private set; }

        /// <summary>
        /// Only writes a log line; Unity would open the address in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>Sends OnApplicationQuit, saves PlayerPrefs and stops the player loop's owner.</summary>
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        internal static void ResetQuit() { isQuitting = false; }
    }

    public struct Resolution { public int width; public int height; public int refreshRate; }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        /// <summary>
        /// Settable here and 1920 by default, while Unity's Screen.width is read-only and reports
        /// the real window size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 320f;
        /// <summary>
        /// Always the full screen from the origin here, whereas Unity shrinks it by any notches or
        /// system bars.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }
}
