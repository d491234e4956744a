using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's general helpers: clock and days, time texts, weighted picks, search, labels, animator
/// jumps, scroll measures, delays.
/// </summary>
public static class Utils
{
    static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    #region Clock
    /// <summary>
    /// Seconds since 1970 by the device clock (UTC). Server time is this plus the bias the network
    /// code keeps.
    /// </summary>
    public static int TotalSeconds()
    {
        return (int)(DateTime.UtcNow - s_Epoch).TotalSeconds;
    }

    /// <summary>
    /// Milliseconds since 1970 by the device clock (UTC).
    /// </summary>
    public static long TotalMilliseconds()
    {
        return (long)(DateTime.UtcNow - s_Epoch).TotalMilliseconds;
    }

    /// <summary>
    /// Today's date by the device clock, as "yyyyMMdd".
    /// </summary>
    public static string GetDateString()
    {
        return DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The moment that lies the given number of seconds from now (UTC); Countdown reads it back.
    /// </summary>
    public static DateTime ParseTimeFromNow(long seconds)
    {
        return DateTime.UtcNow.AddSeconds(seconds);
    }

    /// <summary>
    /// Seconds left until the moment made by ParseTimeFromNow; negative once it has passed.
    /// </summary>
    public static double Countdown(DateTime time)
    {
        return (time - DateTime.UtcNow).TotalSeconds;
    }

    /// <summary>
    /// Seconds since 1970 of a JavaScript ISO time such as "2019-03-01T08:00:00.000Z"; 0 if it
    /// does not parse.
    /// </summary>
    public static long GetTimestampFromJSISOTime(string isoTime)
    {
        DateTime time;
        if (string.IsNullOrEmpty(isoTime) || !DateTime.TryParse(isoTime, CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
        {
            return 0;
        }
        return (long)(time - s_Epoch).TotalSeconds;
    }
    #endregion

    #region Days
    // A day is a calendar day of the device's time zone; the UTC variants say so in their name.
    static DateTime LocalDate(long seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime.Date;
    }

    static DateTime UtcDate(long seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime.Date;
    }

    public static bool IsSameDay(long seconds1, long seconds2)
    {
        return LocalDate(seconds1) == LocalDate(seconds2);
    }

    public static bool IsSameDayUTC(long seconds1, long seconds2)
    {
        return UtcDate(seconds1) == UtcDate(seconds2);
    }

    public static bool IsSameDayByMillSeconds(long milliseconds1, long milliseconds2)
    {
        return LocalDate(milliseconds1 / 1000) == LocalDate(milliseconds2 / 1000);
    }

    /// <summary>
    /// Number of the local calendar day (days since 1 January 1970), so two times compare by day.
    /// </summary>
    public static int GetDayBySeconds(long seconds)
    {
        return (int)(LocalDate(seconds) - new DateTime(1970, 1, 1)).TotalDays;
    }

    public static int GetDayByMillSeconds(long milliseconds)
    {
        return GetDayBySeconds(milliseconds / 1000);
    }

    /// <summary>
    /// Calendar days from earlier to later: 0 on the same day, 1 from yesterday, negative when
    /// earlier is the later one.
    /// </summary>
    public static int GetDayInterval(long later, long earlier)
    {
        return GetDayBySeconds(later) - GetDayBySeconds(earlier);
    }
    #endregion

    #region Time texts
    /// <summary>
    /// Fills a pattern such as "%hh:%mm:%ss" with a duration. %dd, %hh, %mm and %ss are two-digit
    /// fields; the largest field in the pattern takes the whole rest, so "%mm:%ss" of 3700 is
    /// "61:40".
    /// </summary>
    public static string GetTimeString(string format, int seconds)
    {
        if (string.IsNullOrEmpty(format))
        {
            return string.Empty;
        }
        long rest = Math.Max(0, seconds);
        long days = 0, hours = 0, minutes = 0;
        if (format.Contains("%dd"))
        {
            days = rest / 86400;
            rest %= 86400;
        }
        if (format.Contains("%hh"))
        {
            hours = rest / 3600;
            rest %= 3600;
        }
        if (format.Contains("%mm"))
        {
            minutes = rest / 60;
            rest %= 60;
        }
        return format.Replace("%dd", days.ToString("00"))
            .Replace("%hh", hours.ToString("00"))
            .Replace("%mm", minutes.ToString("00"))
            .Replace("%ss", rest.ToString("00"));
    }

    /// <summary>
    /// A countdown in its two largest units with letters: "2d05h", "05h30m", "05m09s".
    /// </summary>
    public static string GetTimeString2(int seconds)
    {
        int s = Math.Max(0, seconds);
        int days = s / 86400;
        int hours = s % 86400 / 3600;
        int minutes = s % 3600 / 60;
        if (days > 0)
        {
            return string.Format("{0}d{1:00}h", days, hours);
        }
        if (hours > 0)
        {
            return string.Format("{0:00}h{1:00}m", hours, minutes);
        }
        return string.Format("{0:00}m{1:00}s", minutes, s % 60);
    }

    /// <summary>
    /// A duration in letters: "2d 5h", "5h 30m", then "30m"; with withSeconds the last hour shows
    /// seconds too ("30m 9s", "9s").
    /// </summary>
    public static string GetLetterTime(int seconds, bool withSeconds = false)
    {
        int s = Math.Max(0, seconds);
        int days = s / 86400;
        int hours = s % 86400 / 3600;
        int minutes = s % 3600 / 60;
        int secs = s % 60;
        if (days > 0)
        {
            return string.Format("{0}d {1}h", days, hours);
        }
        if (hours > 0)
        {
            return string.Format("{0}h {1}m", hours, minutes);
        }
        if (withSeconds)
        {
            return minutes > 0 ? string.Format("{0}m {1}s", minutes, secs) : string.Format("{0}s", secs);
        }
        return minutes > 0 ? string.Format("{0}m", minutes) : string.Format("{0}s", secs);
    }
    #endregion

    #region Random and search
    /// <summary>
    /// Index picked with a chance proportional to its weight (weights of 0 or less never win); -1
    /// for no entries, 0 when no weight is positive.
    /// </summary>
    public static int RandomByWeight(int[] weights)
    {
        if (weights == null || weights.Length == 0)
        {
            return -1;
        }
        int total = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            total += Math.Max(0, weights[i]);
        }
        if (total <= 0)
        {
            return 0;
        }
        int roll = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < weights.Length; i++)
        {
            roll -= Math.Max(0, weights[i]);
            if (roll < 0)
            {
                return i;
            }
        }
        return weights.Length - 1;
    }

    /// <summary>
    /// Key picked with a chance proportional to its weight; default when the map is empty.
    /// </summary>
    public static T RandomByWeight<T>(Dictionary<T, int> weights)
    {
        if (weights == null || weights.Count == 0)
        {
            return default(T);
        }
        var keys = new List<T>(weights.Keys);
        var values = new int[keys.Count];
        for (int i = 0; i < keys.Count; i++)
        {
            values[i] = weights[keys[i]];
        }
        return keys[RandomByWeight(values)];
    }

    /// <summary>
    /// The numbers from min to max (both included) in random order.
    /// </summary>
    public static List<int> GetRandomList(int min, int max)
    {
        var list = new List<int>();
        for (int i = min; i <= max; i++)
        {
            list.Add(i);
        }
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            int tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
        return list;
    }

    /// <summary>
    /// Index of the first element that matches, or -1 (also for a null array).
    /// </summary>
    public static int ArrayFindIndex<T>(T[] array, Predicate<T> match)
    {
        if (array == null || match == null)
        {
            return -1;
        }
        return Array.FindIndex(array, match);
    }
    #endregion

    #region Text
    public static void SetTextByKey(Text text, EnumTextKey key)
    {
        SetTextByKey(text, key.ToString());
    }

    public static void SetTextByKey(Text text, string key)
    {
        if (text != null)
        {
            text.text = Singleton<LanguageManager>.Instance.GetStringByKey(key);
        }
    }

    /// <summary>
    /// Compares dotted versions part by part as numbers: negative when a is older than b, 0 when
    /// equal ("1.2" equals "1.2.0"), positive when newer. An empty version is the oldest.
    /// </summary>
    public static int compareVersion(string a, string b)
    {
        string[] pa = string.IsNullOrEmpty(a) ? new string[0] : a.Split('.');
        string[] pb = string.IsNullOrEmpty(b) ? new string[0] : b.Split('.');
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            string sa = i < pa.Length ? pa[i].Trim() : "0";
            string sb = i < pb.Length ? pb[i].Trim() : "0";
            int na, nb;
            int c = int.TryParse(sa, out na) && int.TryParse(sb, out nb)
                ? na.CompareTo(nb)
                : string.Compare(sa, sb, StringComparison.OrdinalIgnoreCase);
            if (c != 0)
            {
                return c < 0 ? -1 : 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Drops what a name field cannot show: control characters and characters outside the basic
    /// plane (emoji and other surrogate pairs).
    /// </summary>
    public static string Validate(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        var sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (!char.IsControl(c) && !char.IsSurrogate(c))
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// The consent prompt: a message box whose first button agrees (then onAgree runs) and whose
    /// second opens the licence link and asks again.
    /// </summary>
    public static void showSystemGdpr(string title, string desc, string btnLicense, string btnAgree, string link, Action onAgree)
    {
        Singleton<UIManager>.Instance.ShowMsgBox(desc, btnAgree + "|" + btnLicense, (object arg) =>
        {
            if (arg is int && (int)arg == 1)
            {
                Application.OpenURL(link);
                showSystemGdpr(title, desc, btnLicense, btnAgree, link, onAgree);
                return;
            }
            if (onAgree != null)
            {
                onAgree();
            }
        }, true, false, title);
    }
    #endregion

    #region Animation and delay
    /// <summary>
    /// Puts the animator straight into a state at the given point (0 start, 1 end); layer -1 is
    /// the first layer holding the state.
    /// </summary>
    public static void JumpToAnimation(Animator animator, string stateName, float normalizedTime = 0f, int layer = -1)
    {
        if (animator == null || string.IsNullOrEmpty(stateName))
        {
            return;
        }
        animator.Play(stateName, layer, normalizedTime);
        animator.Update(0f);
    }

    /// <summary>
    /// Runs action after the given game seconds on the behaviour's coroutines, so it is dropped if
    /// the behaviour is destroyed or deactivated first.
    /// </summary>
    public static Coroutine Delay(this MonoBehaviour owner, float seconds, Action action)
    {
        if (owner == null)
        {
            return null;
        }
        return owner.StartCoroutine(DelayRoutine(seconds, action));
    }

    static IEnumerator DelayRoutine(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        if (action != null)
        {
            action();
        }
    }
    #endregion

    #region Scroll views
    /// <summary>
    /// The target's rectangle, in the local space of another transform (such as a scroll view's
    /// viewport).
    /// </summary>
    public static Bounds TransformBoundsTo(RectTransform target, Transform space)
    {
        var corners = new Vector3[4];
        target.GetWorldCorners(corners);
        var bounds = new Bounds(space.InverseTransformPoint(corners[0]), Vector3.zero);
        for (int i = 1; i < 4; i++)
        {
            bounds.Encapsulate(space.InverseTransformPoint(corners[i]));
        }
        return bounds;
    }

    /// <summary>
    /// A distance along an axis (0 horizontal, 1 vertical) as a share of how far the content can
    /// scroll; 0 when it cannot scroll.
    /// </summary>
    public static float NormalizeScrollDistance(ScrollRect scrollRect, int axis, float distance)
    {
        float hidden = ContentSize(scrollRect, axis) - ViewSize(scrollRect, axis);
        return hidden > 0f ? distance / hidden : 0f;
    }

    /// <summary>
    /// True when the content is larger than the view along a direction the scroll view moves in.
    /// </summary>
    public static bool IsScrollRectNeedScroll(ScrollRect scrollRect)
    {
        if (scrollRect == null || scrollRect.content == null)
        {
            return false;
        }
        return (scrollRect.vertical && ContentSize(scrollRect, 1) > ViewSize(scrollRect, 1))
            || (scrollRect.horizontal && ContentSize(scrollRect, 0) > ViewSize(scrollRect, 0));
    }

    static float ContentSize(ScrollRect scrollRect, int axis)
    {
        Rect r = scrollRect.content.rect;
        return axis == 0 ? r.width : r.height;
    }

    static float ViewSize(ScrollRect scrollRect, int axis)
    {
        RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
        if (view == null)
        {
            return 0f;
        }
        Rect r = view.rect;
        return axis == 0 ? r.width : r.height;
    }
    #endregion
}
