// Stand-in for the Mobile Notifications package (Android): notifications sent are kept on a list that the
// phone side can read (AndroidNotificationCenter.ScheduledNotifications) and passed through the Android bridge
// to the Java class AndroidNotificationCenter.JavaClass: schedule(id, channel, title, text, fireTimeMillis) and
// cancelAll().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
    }

    /// <summary>A notification sent and not cancelled: its id, channel and content.</summary>
    public sealed class ScheduledNotification
    {
        public int Id { get; private set; }
        public string Channel { get; private set; }
        public AndroidNotification Notification { get; private set; }
        internal ScheduledNotification(int id, string channel, AndroidNotification notification) { Id = id; Channel = channel; Notification = notification; }
    }

    public static class AndroidNotificationCenter
    {
        public const string JavaClass = "com.notifications.NotificationCenter";
        static readonly List<ScheduledNotification> s_Scheduled = new List<ScheduledNotification>();
        static int s_NextId = 1;

        static AndroidNotificationCenter()
        {
            Engine.AddResetHook(() =>
            {
                lock (s_Scheduled)
                {
                    s_Scheduled.Clear();
                    s_NextId = 1;
                }
            });
        }

        /// <summary>The notifications sent since the last cancel, in the order sent.</summary>
        public static IReadOnlyList<ScheduledNotification> ScheduledNotifications
        {
            get { lock (s_Scheduled) return s_Scheduled.ToArray(); }
        }

        /// <summary>Schedules the notification on the channel; returns its id.</summary>
        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            int id;
            lock (s_Scheduled)
            {
                id = s_NextId++;
                s_Scheduled.Add(new ScheduledNotification(id, channelId, notification));
            }
            long millis = (long)(notification.FireTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            new AndroidJavaClass(JavaClass).CallStatic("schedule", id, channelId, notification.Title ?? "", notification.Text ?? "", millis);
            return id;
        }

        /// <summary>Cancels every notification, scheduled or shown.</summary>
        public static void CancelAllNotifications()
        {
            lock (s_Scheduled) s_Scheduled.Clear();
            new AndroidJavaClass(JavaClass).CallStatic("cancelAll");
        }
    }
}
