/*
 * Keeps two clocks that do not move when the user changes the device clock: a network time and a
 * "stable" local time, each anchored to device uptime and, for the local one, a saved offset. The
 * static constructor loads the saved local offset. SyncNtpTime and SyncServerTime set the network
 * anchor and fire NetworkTimeAvailable on the first sync. Each sync also calls
 * CheckLocalStableTimeByServerTime to move the local clock forward. Before any sync, GetServerTime
 * falls back to the device clock. The remaining helpers handle the daily refresh at
 * REFRESH_HOUR_UTC, weekday arithmetic and timestamp conversions, with state kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Globalization;

/*
 * 获取到的时间后，调用SyncServerTime设置时间
 * 每次启动，使用SyncServerTime会自动校正
 *
 * 示例
 * NewTimeUtils.GetServerTime()
 **/

public static class NewTimeUtils
{

    //每日几点刷新，UTC时间
    public static int REFRESH_HOUR_UTC = 5; 
    /// <summary>
    /// PlayerPrefs key for extra seconds added to every GetServerTime result; SetTimeOffest adds to
    /// it.
    /// </summary>
    public const string KEY_SERVER_TIME_OFFSET = "serverTimeOffset";

    /// <summary>
    /// The Unix epoch as local wall-clock time, so DateTime.Now minus this gives a Unix-style
    /// timestamp read from the device clock.
    /// </summary>
    public static readonly System.DateTime local1970 =
        System.TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1), System.TimeZoneInfo.Local);

    public static readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static readonly int SECOND_PER_HOUR = 3600; // 60 * 60 
    public static readonly int SECOND_PER_DAY = 86400; // 60 * 60 * 24

    /// <summary>
    /// Network time in seconds at the last anchor, paired with the uptime below; GetServerTime adds
    /// the uptime elapsed since then.
    /// </summary>
    static int _loginNetworkTime = 0;
    static int _loginSystemUpTime = 0;
    static NTP.NtpTimeManager _ntpTimeManager = new NTP.NtpTimeManager();

    /// <summary>
    /// Runs before the first use of any member, so the local offset is loaded before
    /// GetLocalStableTime can be read; it also makes new threads default to the invariant culture.
    /// </summary>
    static NewTimeUtils()
    {
        ReadLocalTimeOffset();
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
    }

    public static void GetNtpTime()
    {
        _ntpTimeManager.GetNTPTimeAsync();
    }

    public static bool isTimeValid = false;
    public static string timeSlot = "";

    /// <summary>
    /// The first source to sync wins: once isTimeValid is set, NTP results are ignored, while
    /// server times can still re-anchor.
    /// </summary>
    public static void SyncNtpTime(int time)
    {
        if (isTimeValid) return;
        _loginNetworkTime = time;
        _loginSystemUpTime = GetSystemUpTime();
        isTimeValid = true;
        timeSlot = "ntp";

        CheckLocalStableTimeByServerTime(time);

        EventManager.Instance.Trigger<NetworkTimeAvailable>().Data().Trigger();
    }

    /// <summary>
    /// The first call anchors and notifies listeners. Later calls re-anchor only on drift over 60
    /// seconds, without firing the event again or changing timeSlot. Example: computed 1000, server
    /// sends 1070, re-anchor; server sends 1050, ignored.
    /// </summary>
    public static void SyncServerTime(int time)
    {
        if (!isTimeValid)
        {
            _loginNetworkTime = time;
            _loginSystemUpTime = GetSystemUpTime();
            isTimeValid = true;
            timeSlot = "server";

            CheckLocalStableTimeByServerTime(time);

            EventManager.Instance.Trigger<NetworkTimeAvailable>().Data().Trigger();
        }
        else //低于一分钟的误差就不更新了
        {
            int la = GetServerTime();
            if (Mathf.Abs(time - la) > 60)
            {
                _loginNetworkTime = time;
                _loginSystemUpTime = GetSystemUpTime();

                CheckLocalStableTimeByServerTime(time);
            }
        }
    }

    public static int GetLocalNowTime()
    {
        // Follows the device clock, so it jumps when the user changes the time.
        return (int)(System.DateTime.Now - local1970).TotalSeconds;
    }

    /// <summary>
    /// Shifts both the server offset and the local offset by the same amount; offestDay 1 with
    /// offestSec 30 adds 86430 seconds to each.
    /// </summary>
    public static void SetTimeOffest(int offestDay, int offestSec)
    {
        int offest = PlayerPrefs.GetInt(KEY_SERVER_TIME_OFFSET, 0);
        offest += offestDay * 24 * 3600 + offestSec;
        PlayerPrefs.SetInt(KEY_SERVER_TIME_OFFSET, offest);

        offest = PlayerPrefs.GetInt(KEY_LOCAL_TIME_OFFEST, 0);
        offest += offestDay * 24 * 3600 + offestSec;
        PlayerPrefs.SetInt(KEY_LOCAL_TIME_OFFEST, offest);
        _localTimeOffset = offest;
    }

    /// <summary>
    /// Seconds such that uptime plus this value gives the stable local timestamp.
    /// </summary>
    private static int _localTimeOffset = 0;
    private const string KEY_LOCAL_TIME_OFFEST = "ck_local_time_offest";
    /// <summary>
    /// Uptime saved with the offset; an uptime lower than this means the device rebooted and uptime
    /// restarted.
    /// </summary>
    private const string KEY_SYSTEM_UP_TIME = "ck_system_up_time";
    /// <summary>
    /// Last stored difference of stable local time minus server time, in seconds.
    /// </summary>
    private const string Key_SERVERLOCALOFFEST = "ck_server_local_offset";

    /// <summary>
    /// The saved offset is reused only while both stored values are positive and uptime has grown
    /// since the save, meaning no reboot. Otherwise the offset is rebuilt from the device clock.
    /// Example: saved uptime 5000, now 6000, keep; now 300 after a reboot, recompute.
    /// </summary>
    private static void ReadLocalTimeOffset()
    {
        int upTime = GetSystemUpTime();
        int lastUpTime = PlayerPrefs.GetInt(KEY_SYSTEM_UP_TIME, 0);
        int timeOffset = PlayerPrefs.GetInt(KEY_LOCAL_TIME_OFFEST, 0);
        if (lastUpTime > 0 && timeOffset > 0)
        {
            if (upTime > lastUpTime || Application.isEditor) //在编辑器下，重启也没有清空PlayerPrefs，所以这里写死成功
            {
                _localTimeOffset = timeOffset;
                PlayerPrefs.SetInt(KEY_SYSTEM_UP_TIME, upTime);
                return;
            }
        }
        _localTimeOffset = GetLocalNowTime() - upTime;
        PlayerPrefs.SetInt(KEY_SYSTEM_UP_TIME, upTime);
        PlayerPrefs.SetInt(KEY_LOCAL_TIME_OFFEST, _localTimeOffset);
    }

    /// <summary>
    /// Only moves the stable clock forward, and only when the given time is more than an hour
    /// ahead. Example: stable 1000, time 5000, difference 4000 &gt; 3600, so the clock is
    /// re-anchored to read 5000. Non-positive input is ignored.
    /// </summary>
    public static void CheckLocalStableTimeByStorage(int time)
    {
        if (time <= 0) 
            return;
        int origin = GetLocalStableTime();
        if (time - origin > SECOND_PER_HOUR)
        {
            //重新计算，并存储
            int upTime = GetSystemUpTime();
            _localTimeOffset = time - upTime;
            PlayerPrefs.SetInt(KEY_SYSTEM_UP_TIME, upTime);
            PlayerPrefs.SetInt(KEY_LOCAL_TIME_OFFEST, _localTimeOffset);
            Debug.LogWarningFormat("[TIME] correct local time by storage {0} --> {1}", origin, GetLocalStableTime());
        }
    }

    /// <summary>
    /// A stored difference larger than the current one means the local clock fell behind relative
    /// to the server, so it is pushed to restore the old difference. Example: stored 10, stable
    /// 990, server 1000, current -10, so stable becomes 1010. The stored difference therefore never
    /// decreases.
    /// </summary>
    private static void CheckLocalStableTimeByServerTime(int time)
    {
        if (time <= 0)
            return;

        int origin = GetLocalStableTime();
        //服务器时间和本地时间的误差
        int localOffest = origin - time;
        if (PlayerPrefs.HasKey(Key_SERVERLOCALOFFEST))
        {
            int lastOffest = PlayerPrefs.GetInt(Key_SERVERLOCALOFFEST, 0);
            //比之前走更快，说明本地时间过旧，校正本地时间
            if (lastOffest - localOffest > 0)
            {
                int upTime = GetSystemUpTime();
                _localTimeOffset = time + lastOffest - upTime;
                PlayerPrefs.SetInt(KEY_SYSTEM_UP_TIME, upTime);
                PlayerPrefs.SetInt(KEY_LOCAL_TIME_OFFEST, _localTimeOffset);
                Debug.LogWarningFormat("[TIME] correct local time by server {0} --> {1}", origin, GetLocalStableTime());
                localOffest = GetLocalStableTime() - time;
            }
        }
        PlayerPrefs.SetInt(Key_SERVERLOCALOFFEST, localOffest);
    }

    public static int GetServerTime()
    {
        int timeOffset = PlayerPrefs.GetInt(KEY_SERVER_TIME_OFFSET, 0);
        if(!isTimeValid)
        {
            // Without a sync the result follows the device clock, plus the saved offset.
            DateTime curTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now, System.TimeZoneInfo.Local);
            curTime = curTime.AddSeconds(timeOffset);
            return UtcDateTimeToTimeStamp(curTime);
        }
        // Example: anchored at 1000 with uptime 200; at uptime 260 this returns 1060 plus the
        // offset.
        return _loginNetworkTime + GetSystemUpTime() - _loginSystemUpTime + timeOffset;
    }

    public static DateTime GetServerUTCDateTime()
    {
        return TimeStampToUtcDateTime(GetServerTime());
    }

    public static DateTime GetServerUTCDateTime(int offsetTime)
    {
        return TimeStampToUtcDateTime(GetServerTime() + offsetTime);
    }

    //获取按刷新时间偏移后的当前时间
    public static DateTime GetRefreshDataTime()
    {
        DateTime now = GetServerUTCDateTime();
        // Shifting back by the refresh hour makes the calendar date the game day: 03:00 UTC still
        // counts as the previous day until 05:00.
        now = now.AddHours(-NewTimeUtils.REFRESH_HOUR_UTC);
        return now;
    }

    public static DateTime GetNextRefreshUTCTime()
    {
        int hour = NewTimeUtils.REFRESH_HOUR_UTC;
        DateTime now = GetServerUTCDateTime();
        DateTime today = new DateTime(now.Year, now.Month, now.Day, hour, 0, 0, DateTimeKind.Utc);
        // At exactly the refresh hour today's refresh has already happened, so 05:00 returns
        // tomorrow at 05:00.
        if (now.Hour >= hour)
        {
            return today.AddDays(1);
        }
        else
        {
            return today;
        }
    }

    public static DateTime GetNextRefreshTimeInLocalZone()
    {
        int hour = NewTimeUtils.REFRESH_HOUR_UTC;
        DateTime now = GetServerUTCDateTime();
        DateTime nextRefresh = default(DateTime);
        DateTime today = new DateTime(now.Year, now.Month, now.Day, hour, 0, 0, DateTimeKind.Utc);
        if (now.Hour >= hour)
        {
            nextRefresh = today.AddDays(1);
        }
        else
        {
            nextRefresh =  today;
        }
        // Same instant as GetNextRefreshUTCTime, expressed in the device's time zone.
        return nextRefresh.ToLocalTime();
    }

    public static int GetLocalStableTime()
    {
        // Clamped so a large negative offset never yields a timestamp below 0.
        return Math.Max(0, GetSystemUpTime() + _localTimeOffset);
    }

    public static DateTime GetLocalStableDateTime()
    {
        DateTime d = NewTimeUtils.local1970;
        // Same seconds as GetLocalStableTime, unclamped, added to the local epoch.
        d = d.AddSeconds(GetSystemUpTime() + _localTimeOffset);
        return d.ToLocalTime();
    }

    //返回1秒一次变化
    public static int GetSystemUpTime()
    {
        // Dividing by 1000 turns the DeviceHelper count into whole seconds; ReadLocalTimeOffset
        // relies on this value dropping after a reboot.
        return (int)(DeviceHelper.GetSystemBootTime() / 1000L);
    }

    public static DateTime TimeStampToLocalTime(int timeStamp)
    {
        // Result is in local time: the epoch is converted to the current zone and the seconds are
        // added.
        return System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddSeconds(timeStamp);
    }

    //用于表填写
    public static int GetDayOfWeek(DayOfWeek dayOfWeek)
    {
        // Days left until Sunday: Monday 6 down to Saturday 1, Sunday 0.
        if (dayOfWeek == DayOfWeek.Monday)
            return 6;
        if (dayOfWeek == DayOfWeek.Tuesday)
            return 5;
        if (dayOfWeek == DayOfWeek.Wednesday)
            return 4;
        if (dayOfWeek == DayOfWeek.Thursday)
            return 3;
        if (dayOfWeek == DayOfWeek.Friday)
            return 2;
        if (dayOfWeek == DayOfWeek.Saturday)
            return 1;
        return 0;
    }

    /// <summary>
    /// Monday-based index 0 to 6; values outside the enum also give 0.
    /// </summary>
    public static int GetDayFromMonday(DayOfWeek dayOfWeek)
    {
        if (dayOfWeek == DayOfWeek.Monday)
            return 0;
        if (dayOfWeek == DayOfWeek.Tuesday)
            return 1;
        if (dayOfWeek == DayOfWeek.Wednesday)
            return 2;
        if (dayOfWeek == DayOfWeek.Thursday)
            return 3;
        if (dayOfWeek == DayOfWeek.Friday)
            return 4;
        if (dayOfWeek == DayOfWeek.Saturday)
            return 5;
        if (dayOfWeek == DayOfWeek.Sunday)
            return 6;
        return 0;
    }

    //校正到周日
    public static DateTime GetSundayOfTheWeek(DateTime date)
    {
        // Adds the days left, keeping the time of day; a Wednesday moves forward 4 days.
        int postAmount = GetDayOfWeek(date.DayOfWeek);
        return date + new TimeSpan(postAmount, 0, 0, 0);
    }

    public static bool IsInSameWeek(DateTime date1, DateTime date2)
    {
        // Subtracting DayOfWeek (Sunday is 0) and the time of day gives midnight of the Sunday
        // that starts each date's week. Weeks here run Sunday to Saturday, while
        // GetSundayOfTheWeek treats Sunday as the last day.
        return date1 - new TimeSpan(Convert.ToInt32(date1.DayOfWeek), 0, 0, 0) - date1.TimeOfDay ==
      date2 - new TimeSpan(Convert.ToInt32(date2.DayOfWeek), 0, 0, 0) - date2.TimeOfDay;
    }

    public static DateTime TimeStampToUtcDateTime(int timeStamp)
    {
        DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return startTime.AddSeconds(timeStamp);
    }

    public static int UtcDateTimeToTimeStamp(DateTime time)
    {
        DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        TimeSpan ts = time - startTime;
        // The cast drops fractional seconds.
        int seconds = (int)ts.TotalSeconds;
        return seconds;
    }

    public static int TimeToDateInt(DateTime time)
    {
        // Year*10000 + month*100 + day, so the digits read as YYYYMMDD and sort in calendar order.
        return time.Year * 10000 + time.Month * 100 + time.Day;
    }

    public static int UtcTimeToDateInt(int timeStamp)
    {
        // Uses the UTC calendar date of the timestamp, not the local one.
        DateTime t = TimeStampToUtcDateTime(timeStamp);
        return t.Year * 10000 + t.Month * 100 + t.Day;
    }

    public static int GetMonthDaysCount(DateTime dt)
    {
        return System.DateTime.DaysInMonth(dt.Year,dt.Month);
    }
}
