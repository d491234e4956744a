// Stands in for the phone's native side of the Android bridge: the native SDK's activity (init, login, pay,
// fulfilment), the device utilities (region, up-time, android id), the package manager (the apps installed, from
// the setting GAME_INSTALLED_APPS), notifications, share and social.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Device
{
    /// <summary>A local notification the game scheduled and has not cancelled.</summary>
    public sealed class Notification
    {
        public int Id { get; private set; }
        public string Channel { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        /// <summary>When it fires, in Unix milliseconds.</summary>
        public long FireTimeMillis { get; private set; }

        internal Notification(int id, string channel, string title, string text, long fireTimeMillis)
        {
            Id = id; Channel = channel; Title = title; Text = text; FireTimeMillis = fireTimeMillis;
        }
    }

    public static class Phone
    {
        /// <summary>The GameObject the native SDK answers (the game creates it in MgManager.Init).</summary>
        public const string SdkReceiver = "MiracleGames";
        /// <summary>The guest id file, under Application.persistentDataPath.</summary>
        public const string GuestIdFile = "phone_guest_id.txt";
        /// <summary>The phone had been up this long when the game started: this machine's own up-time, so it goes on across starts.</summary>
        public static readonly long BootOffsetMillis = Environment.TickCount64;

        static readonly object s_Lock = new object();
        static readonly List<Notification> s_Notifications = new List<Notification>();
        static readonly List<string> s_SharedTexts = new List<string>();
        static readonly List<string> s_Fulfilments = new List<string>();
        static bool s_Pay;
        static float s_LastRealtime;
        static long s_CarriedMillis;
        /// <summary>The Android packages installed on this phone: the setting GAME_INSTALLED_APPS, names separated by commas.</summary>
        static readonly string[] s_InstalledApps = (Environment.GetEnvironmentVariable("GAME_INSTALLED_APPS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        /// <summary>Notifications scheduled and not cancelled, in the order scheduled.</summary>
        public static IReadOnlyList<Notification> Notifications { get { lock (s_Lock) return s_Notifications.ToArray(); } }
        /// <summary>Texts handed to the share sheet.</summary>
        public static IReadOnlyList<string> SharedTexts { get { lock (s_Lock) return s_SharedTexts.ToArray(); } }
        /// <summary>Order ids the game reported fulfilled (ReportAssestFulfillment).</summary>
        public static IReadOnlyList<string> Fulfilments { get { lock (s_Lock) return s_Fulfilments.ToArray(); } }

        /// <summary>Connects this phone to the engine's Android bridge; calling it again changes nothing.</summary>
        public static void Install()
        {
            AndroidBridge.Handler = Answer;
        }

        /// <summary>For tests only: whether a purchase gets paid (by default it is not).</summary>
        public static void PayForTests(bool pay)
        {
            lock (s_Lock) s_Pay = pay;
        }

        /// <summary>For tests: forgets the lists and the pay switch (the stored guest id stays).</summary>
        public static void Reset()
        {
            lock (s_Lock)
            {
                s_Notifications.Clear();
                s_SharedTexts.Clear();
                s_Fulfilments.Clear();
                s_Pay = false;
            }
        }

        static object Answer(string className, string method, object[] args, Type returnType)
        {
            switch (className)
            {
                case AndroidBridge.ActivityClass: return Activity(method, args);
                case "com.cooking.cookingdom.Utils":
                    if (method == "getRegion") return Region();
                    if (method == "getSystemUpTime") return UpTimeMillis().ToString(CultureInfo.InvariantCulture);
                    return null;
                case "android.provider.Settings$Secure":
                    if (method == "getString" && args.Length > 1 && (args[1] as string) == "android_id") return GuestId().Substring(16);
                    return null;
                case "com.notifications.NotificationCenter": NotificationCenter(method, args); return null;
                case "com.nativeshare.NativeShare":
                    if (method == "share") lock (s_Lock) s_SharedTexts.Add(Str(args, 0));
                    return null;
                case "com.mg.sdk.Social": return Social(method, args);
                case "android.content.pm.PackageManager":
                    if (method == "getLaunchIntentForPackage" && Array.IndexOf(s_InstalledApps, Str(args, 0)) >= 0) return "android.content.Intent";
                    return null;
            }
            return null;
        }

        // The native SDK on the unity player's activity; it answers the game's SdkReceiver on a later frame.
        static object Activity(string method, object[] args)
        {
            switch (method)
            {
                case "init":
                    AndroidBridge.UnitySendMessage(SdkReceiver, "onInitFinish", "success");
                    return null;
                case "login":
                    string token = Guid.NewGuid().ToString("N");
                    AndroidBridge.UnitySendMessage(SdkReceiver, "onLoginFinish", "success," + GuestId() + "," + token + ",Guest");
                    return null;
                case "payPurchase":
                    string storeId = Str(args, 0), cfgId = Str(args, 1);
                    bool pay;
                    lock (s_Lock) pay = s_Pay;
                    if (!pay)
                    {
                        AndroidBridge.UnitySendMessage(SdkReceiver, "onPayFinish", "fail," + storeId);
                        return null;
                    }
                    string orderId = Guid.NewGuid().ToString("N");
                    AndroidBridge.UnitySendMessage(SdkReceiver, "onPayFinish", "success," + storeId + "," + orderId);
                    AndroidBridge.UnitySendMessage(SdkReceiver, "onAssetsChange", orderId + "," + cfgId);
                    return null;
                case "ReportAssestFulfillment":
                    lock (s_Lock) s_Fulfilments.Add(Str(args, 0));
                    return null;
                case "getContentResolver":
                    return "android.content.ContentResolver";
                case "getPackageManager":
                    return "android.content.pm.PackageManager";
            }
            return null;
        }

        static void NotificationCenter(string method, object[] args)
        {
            lock (s_Lock)
            {
                if (method == "cancelAll")
                {
                    s_Notifications.Clear();
                    Console.WriteLine("phone: notifications cleared");
                }
                else if (method == "schedule")
                {
                    int id = Int(args, 0);
                    s_Notifications.RemoveAll(n => n.Id == id);
                    long fire = args.Length > 4 ? Convert.ToInt64(args[4], CultureInfo.InvariantCulture) : 0L;
                    s_Notifications.Add(new Notification(id, Str(args, 1), Str(args, 2), Str(args, 3), fire));
                    Console.WriteLine("phone: notification " + id + " at " + DateTimeOffset.FromUnixTimeMilliseconds(fire).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + ": " + Str(args, 3));
                }
            }
        }

        // No social service on this phone: nothing is supported or logged in, and a login fails a frame later.
        static object Social(string method, object[] args)
        {
            switch (method)
            {
                case "isSupported":
                case "isLoggedIn":
                    return false;
                case "login":
                    if (args.Length > 2) AndroidBridge.UnitySendMessage(Str(args, 1), Str(args, 2), Str(args, 0) + ",fail");
                    return null;
            }
            return null;
        }

        /// <summary>The guest id made once in this persistent data folder and kept there.</summary>
        static string GuestId()
        {
            lock (s_Lock)
            {
                string path = Path.Combine(Application.persistentDataPath, GuestIdFile);
                string id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                if (id.Length != 32)
                {
                    id = Guid.NewGuid().ToString("N");
                    File.WriteAllText(path, id);
                }
                return id;
            }
        }

        /// <summary>The SIM's country: the machine's region as a two-letter code, US when it has none.</summary>
        static string Region()
        {
            string code = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            if (code == null || code.Length != 2 || code == "IV" || !char.IsLetter(code[0]) || !char.IsLetter(code[1])) return "US";
            return code.ToUpperInvariant();
        }

        /// <summary>Milliseconds since boot: the boot offset plus the engine's realtime clock, carried over an
        /// engine reset so it never goes backwards.</summary>
        static long UpTimeMillis()
        {
            lock (s_Lock)
            {
                float now = Time.realtimeSinceStartup;
                if (now < s_LastRealtime) s_CarriedMillis += (long)(s_LastRealtime * 1000f);
                s_LastRealtime = now;
                return BootOffsetMillis + s_CarriedMillis + (long)(now * 1000f);
            }
        }

        static string Str(object[] args, int i) { return args.Length > i && args[i] != null ? Convert.ToString(args[i], CultureInfo.InvariantCulture) : ""; }
        static int Int(object[] args, int i) { return args.Length > i && args[i] != null ? Convert.ToInt32(args[i], CultureInfo.InvariantCulture) : 0; }
    }
}
