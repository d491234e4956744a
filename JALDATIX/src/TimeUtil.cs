/*
 * Keeps a stable clock built from boot seconds reported by DeviceHelper plus offsets, rather than
 * from the wall clock. The local offset and boot seconds are saved through LocalStorage and
 * restored by the static constructor. SyncServerTime records the gap between server time and boot
 * seconds, which StableServerTime adds back, and also compares local time against the server to
 * correct the local offset. ReadLocalTimeOffset and FixLocalStableTimeByStorage never move local
 * stable time backward.
 */
using System;
using UnityEngine;

/// <summary>
/// 本地局部世界没有中断 时间检测器（服务器校准好后 有本地时间波动就记录到本地存储, 这样当本地时间改动时 flytime检测不会误判) 
/// </summary>
public static class TimeUtil
{
    public static readonly DateTime EpochStart;
    /// <summary>
    /// This is the 1970 epoch converted to the device's time zone; local stable seconds are added
    /// to it.
    /// </summary>
    public static readonly DateTime LocalStart;

    private static int serverTime; // 服务器当前时间戳
    private static int _localTimeOffset; // local system bootstrap time, from 1970.
    private static int _serverLocalTimeOffset; //远端时间戳-上次系统启动时间戳 用一次减法 server time - system boot time
    public static readonly int SECOND_PER_HOUR = 3600;
    public static readonly int SECOND_PER_DAY = 86400;
    public static readonly int REMOTE_FIX_DEVIATION = 120; // 时间校正误差时间

    private static readonly string KEY_SYSTEM_BOOT_TIME = "key_system_boot_time";
    private static readonly string KEY_LOCAL_TIME_OFFSET = "key_local_time_offset";
    private static readonly string KEY_LAST_SERVER_LOCAL_OFFSET = "key_last_server_local_offset";
    public static readonly string KEY_GM_SECONDS = "key_gm_seconds";

    public static int SecondsInGM = 0; // seconds provided by GM

    static TimeUtil()
    {
        EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        LocalStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Runs on first use of the class, so the local offset is restored before any stable time
        // is read.
        ReadLocalTimeOffset();
    }

    public static void SyncServerMilliseconds(long milliseconds)
    {
        // Milliseconds are truncated to whole seconds; Convert.ToInt32 throws OverflowException if
        // the value is outside the int range.
        SyncServerTime(Convert.ToInt32(milliseconds / 1000));
    }

    public static void SyncServerTime(int timeSeconds)
    {
        int stbTime = SystemBootSeconds;
        serverTime = timeSeconds;
        // Stores the gap so that StableServerTime equals boot seconds plus the gap: boot 500 and
        // server 10000 give 9500, and 30 seconds later the result is 10030.
        _serverLocalTimeOffset = (serverTime - stbTime);

        FixLocalStableTimeByServerTime(timeSeconds);
    }

    /// <summary>
    /// 服务器当前稳定时间戳
    /// </summary>
    public static int StableServerTime
    {
        get
        {
            // A serverTime of zero means no sync has happened yet, so 0 is returned; SecondsInGM
            // shifts only server time.
            if (serverTime > 0)
            {
                return SystemBootSeconds + _serverLocalTimeOffset + SecondsInGM;
            }
            return 0;
        }
    }

    /// <summary>
    /// 客户端本地当前稳定时间
    /// </summary>
    public static int StableLocalTime
    {
        get
        {
            // A negative sum is clamped to 0.
            return Math.Max(0, SystemBootSeconds + _localTimeOffset);
        }
    }

    static int _systemBootSeconds = 0;
    static float _lastRefreshSystemBootTime = 0;
    static int SystemBootSeconds
    {
        get
        {
            // 缓存1秒
            if (_systemBootSeconds <= 0 || Time.realtimeSinceStartup - _lastRefreshSystemBootTime >= 1f)
            {
                // The value is divided by 1000 into seconds and cached, then refreshed when it is
                // not positive or once a second of realtimeSinceStartup has passed.
                _systemBootSeconds = Convert.ToInt32(DeviceHelper.GetSystemBootTime() / 1000);
                _lastRefreshSystemBootTime = Time.realtimeSinceStartup;
            }
            return _systemBootSeconds;
        }
    }

    /// <summary>
    /// 获取服务器当前稳定时间的标准时间
    /// </summary>
    /// <returns></returns>
    public static DateTime GetServerUTCTime()
    {
        return TimeStampToUtcDateTime(StableServerTime);
    }

    /// <summary>
    /// 本地稳定时间的 datetime
    /// </summary>
    /// <returns></returns>
    public static DateTime GetLocalStableDateTime()
    {
        var dateTime = LocalStart;
        dateTime = dateTime.AddSeconds(StableLocalTime);
        return dateTime.ToLocalTime();
    }

    public static long getLocalStableTimeStamp()
    {
        var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Returns the milliseconds between the stable local time and the local-zone epoch.
        return (long)(GetLocalStableDateTime() - startTime).TotalMilliseconds;
    }


    public static DateTime GetLocalStableDateTime(int localStableTime)
    {
        var dateTime = LocalStart;
        dateTime = dateTime.AddSeconds(localStableTime);
        return dateTime.ToLocalTime();
    }
    #region 没有服务器信息时的本地稳定时间计算

    public static void SaveLocalSystemBootTime()
    {
        int stbTime = SystemBootSeconds;
        // Records the current boot seconds only; the local offset key is left unchanged.
        LocalStorage.SetInt(KEY_SYSTEM_BOOT_TIME, stbTime);
    }


    /// <summary>
    /// 服务器时间矫正 本地时间 选择误差较小的
    /// </summary>
    /// <param name="time"></param>
    public static void FixLocalStableTimeByServerTime(int time)
    {
        if (time <= 0)
        {
            return;
        }
        var stbTime = SystemBootSeconds;

        // 获取当前以存储过本地服务器的偏移时间
        if (LocalStorage.HasKey(KEY_LAST_SERVER_LOCAL_OFFSET))
        {
            var lastServerLocalOffset = LocalStorage.GetInt(KEY_LAST_SERVER_LOCAL_OFFSET, 0);
            var localSeconds = _localTimeOffset + stbTime;
            // The deviation is how many seconds the local stable clock is ahead of the server.
            var localDeviationSeconds = localSeconds - time;



            // Corrects only when the stored deviation exceeds the current one by more than 120
            // seconds: stored 300 and current 100 give 300 > 220, so local time becomes server
            // time plus 300.
            if (lastServerLocalOffset > localDeviationSeconds + REMOTE_FIX_DEVIATION)
            {
                // 修正本地误差
                _localTimeOffset = time + lastServerLocalOffset - stbTime;
                LocalStorage.SetInt(KEY_SYSTEM_BOOT_TIME, stbTime);
                LocalStorage.SetInt(KEY_LOCAL_TIME_OFFSET, _localTimeOffset);
                Debug.LogWarningFormat("QA-DEBUG: [TIME] fix local time by server {0} --> {1}", localSeconds, time + lastServerLocalOffset);
            }
        }

        // Always stores the deviation after any correction, for the next sync to compare against.
        LocalStorage.SetInt(KEY_LAST_SERVER_LOCAL_OFFSET, _localTimeOffset + stbTime - time);
    }

    /// <summary>
    /// 根据存储过的时间修正本地时间 取误差较小的
    /// </summary>
    /// <param name="time"></param>
    public static void FixLocalStableTimeByStorage(int time)
    {
        if (time <= 0)
        {
            return;
        }
        var localSeconds = StableLocalTime;
        // Local time only moves forward: a stored time at or before the current stable time is
        // ignored.
        if (time > localSeconds)
        {
            var stbTime = SystemBootSeconds;
            // 修正本地误差
            _localTimeOffset = time - stbTime;
            LocalStorage.SetInt(KEY_SYSTEM_BOOT_TIME, stbTime);
            LocalStorage.SetInt(KEY_LOCAL_TIME_OFFSET, _localTimeOffset);
            Debug.LogWarningFormat("QA-DEBUG: [TIME] fix local time by storage {0} --> {1}", localSeconds, time);
        }
    }

    /// <summary>
    /// 从本地偏移文件读取 本地系统稳定时间戳
    /// </summary>
    private static void ReadLocalTimeOffset()
    {
        int stbTime = SystemBootSeconds;
        var lastSTBTime = LocalStorage.GetInt(KEY_SYSTEM_BOOT_TIME, 0);
        var lastLocalOffset = LocalStorage.GetInt(KEY_LOCAL_TIME_OFFSET, 0);

        // 存储过 上次系统启动时间 && 存储过本地偏移 && 本次系统启动时间 > 上次系统启动时间 
        if (lastSTBTime > 0 && lastLocalOffset > 0 && stbTime > lastSTBTime)
        {
            // When both stored values are positive and boot seconds have grown since they were
            // saved, the saved offset is reused unchanged.
            _localTimeOffset = lastLocalOffset;
            LocalStorage.SetInt(KEY_SYSTEM_BOOT_TIME, stbTime);
        }
        else
        {
            // Otherwise local time is rebuilt from the wall clock in UTC seconds.
            var localTime = GetLocalUtcNow();
            var lastLocalTime = lastSTBTime + lastLocalOffset;

            // The rebuilt time never falls below the last saved one: stored boot 1000 and offset
            // 5000 give 6000, so a wall clock at 5900 is raised to 6000.
            if (localTime < lastLocalTime)
            {
                Debug.LogWarningFormat("QA-DEBUG: [TIME] fix local time by last cached time. {0} --> {1}", localTime, lastLocalTime);
                localTime = lastLocalTime;
            }

            // The offset is chosen so that boot seconds plus offset equals the chosen local time.
            _localTimeOffset = localTime - stbTime;
            LocalStorage.SetInt(KEY_SYSTEM_BOOT_TIME, stbTime);
            LocalStorage.SetInt(KEY_LOCAL_TIME_OFFSET, _localTimeOffset);
        }
    }

    public static void ResetLocalStableTime()
    {
        LocalStorage.SetInt(KEY_SYSTEM_BOOT_TIME, 0);
        LocalStorage.SetInt(KEY_LOCAL_TIME_OFFSET, 0);
        LocalStorage.SetInt(KEY_LAST_SERVER_LOCAL_OFFSET, 0);

        // With all keys zeroed, the reread takes the wall-clock branch with no floor applied.
        ReadLocalTimeOffset();
    }
    #endregion

    /// <summary>  
    /// 时间戳转为本地时间
    /// </summary>  
    public static DateTime TimeStampToLocalTime(int timeStamp)
    {
        // Both this method and LocalTimeToTimeStamp measure from the epoch converted to the local
        // zone, not from UTC.
        return TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddSeconds(timeStamp);
    }


    public static int LocalTimeToTimeStamp(DateTime time)
    {
        return (int)(time - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1))).TotalSeconds;
    }

    public static DateTime TimeStampToUtcDateTime(int timeStamp)
    {
        DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return dt.AddSeconds(timeStamp);
    }

    public static int UtcDateTimeToTimeStamp(DateTime time)
    {
        return (int)(time - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    public static int GetLocalUtcNow()
    {
        return (int)(DateTime.UtcNow - EpochStart).TotalSeconds;
    }

    public static DateTime GetLocalDateTime(long utcMilliseconds)
    {
        var dateTime = EpochStart;
        dateTime = dateTime.AddMilliseconds(utcMilliseconds);

        return dateTime.ToLocalTime();
    }

    public static DateTime GetLocalDate(long utcMilliseconds)
    {
        return GetLocalDateTime(utcMilliseconds).Date;
    }

    public static DateTime GetUtcStableDateTime()
    {
        return GetLocalStableDateTime().ToUniversalTime();
    }

    public static int GetRemainSecondsOfDay(int utcSeconds)
    {
        var start = EpochStart;
        start = start.AddSeconds(utcSeconds);

        var localTime = start.ToLocalTime();
        // Counts the seconds left until 23:59:59 of the same local day, so a local time of
        // 23:00:00 gives 3599; the date string is formatted and parsed with the current culture.
        var nextDay = DateTime.Parse(localTime.ToShortDateString() + " 23:59:59");
        var left = nextDay - localTime;

        return Convert.ToInt32(left.TotalSeconds);
    }

    /// <summary>
    /// 获取UTC时间 sec内 的剩余时间
    /// </summary>
    /// <param name="utcSeconds"></param>
    /// <returns></returns>
    public static int GetRemainSecondsOfDayUTC(int utcSeconds)
    {
        // Counts whole UTC days: 90000 seconds is 3600 into a day, leaving 82800; exactly at
        // midnight it returns 86400.
        return SECOND_PER_DAY - utcSeconds % SECOND_PER_DAY;
    }
}
