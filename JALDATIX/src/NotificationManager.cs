/*
 * Schedules Android local notifications for energy, delivery and return reminders.
 * SetNotifications gathers candidate times from four sources into _notifyInfoList. AddNotification
 * drops times between 22:00 and 08:00 and times under an hour away. The rest are sorted, any
 * within two hours of the previous kept one are removed, each gets localized text, and each is
 * sent. The list is then cleared, and the GM path sends one of each type two seconds out without
 * filtering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Notifications.Android;
using UnityEngine;

public class NotificationManager : Singleton<NotificationManager>
{
    /// <summary>
    /// Created by the first AddNotification call and cleared after each scheduling pass.
    /// </summary>
    private List<NotifyInfo> _notifyInfoList;

    #region Notify type

    /// <summary>
    /// Values start at 1. The enum name also becomes part of the notice id string.
    /// </summary>
    private enum NotifyType
    {
        InfiEnergy = 1,
        EnergyFull,
        DeliveryFinish,
        Recall
    }

    /// <summary>
    /// Language keys; SetNotifyContent picks one at random per notification.
    /// </summary>
    private readonly string[] DailyInfiEnergyKeys = new[]
    {
        "key_noti_dailyenergy"
    };

    private readonly string[] EnergyFullKeys = new[]
    {
        "key_noti_lives1_1",
        "key_noti_lives1_2",
        "key_noti_lives1_3"
    };

    private readonly string[] DeliveryFinishKeys = new[]
    {
        "key_noti_delivery_get1_1"
    };

    private readonly string[] RecallKeys = new[]
    {
        "key_noti_leave1_1",
        "key_noti_leave1_2",
        "key_noti_leave1_3"
    };

    /// <summary>
    /// Local times of day in hh:mm:ss form, parsed by splitting on ':'.
    /// </summary>
    private readonly string[] InfiEnergyNotifyTimes = new[]
    {
        "08:00:00", 
        "12:00:00",
        "18:00:00"
    };

    private readonly string RecallNotifyTime = "19:55:00";

    /// <summary>
    /// NotifyTypeIdx records which key was chosen and is used to build the notice id.
    /// </summary>
    private class NotifyInfo
    {
        public NotifyType Type { get; set; }
        public int NotifyTypeIdx { get; set; }
        public string Content { get; set; }
        public DateTime Time { get; set; }
    }
    #endregion

    public void SetNotifications()
    {
        if (SingletonPersistent<StorageManager>.Instance.GetStorage() == null)
            return;

        Debug.Log("SetNotifications");

        // Infinity Energy
        SetInfiEnergyNotification();

        // Energy full
        SetEnergyFullNotification();

        // Delivery Finish
        SetDeliveryFinishNotification();

        // Recall
        SetRecallNotification();

        // Remove the notification too close to each other
        RemoveImproperAndSetNotifications();

        if (_notifyInfoList != null)
        {
            _notifyInfoList.Clear();
        }
    }

    /// <summary>
    /// Clear all notifications
    /// </summary>
    public void ClearNotifications()
    {
        AndroidNotificationCenter.CancelAllNotifications();
    }

    #region Private and local functions
    #region Set Notify
    /// <summary>
    /// Infi engery notification
    /// </summary>
    private void SetInfiEnergyNotification()
    {
        NotifyType notifyType = NotifyType.InfiEnergy;
        // A slot already reached today is scheduled for days 1–3; otherwise for today and days
        // 1–3. Example: at 10:00, the 08:00 slot gives days 1–3, while 12:00 also gives today.
        for (int i = 0; i < InfiEnergyNotifyTimes.Length; i++)
        {
            string[] times = InfiEnergyNotifyTimes[i].Split(':');
            if (times.Length != 3)
            {
                throw new UnityException("Error converting time.");
            }

            int hour = Convert.ToInt32(times[0]);
            int min = Convert.ToInt32(times[1]);
            int sec = Convert.ToInt32(times[2]);
            DateTime now = System.DateTime.Now;

            // Both values are seconds since midnight, so only the time of day is compared.
            TimeSpan setTime = TimeSpan.FromSeconds(((hour * 60 + min) * 60 + sec));
            TimeSpan nowTime = TimeSpan.FromSeconds((now.Hour * 60 + now.Minute) * 60 + now.Second);
            if (nowTime >= setTime)
            {
                // If time for notification has past, set tomorrow
                DateTime tommorowTime = DateTime.Today + new TimeSpan(1, hour, min, sec);
                DateTime tommorowTime2 = DateTime.Today + new TimeSpan(2, hour, min, sec);
                DateTime tommorowTime3 = DateTime.Today + new TimeSpan(3, hour, min, sec);

                AddNotification(tommorowTime, notifyType);
                AddNotification(tommorowTime2, notifyType);
                AddNotification(tommorowTime3, notifyType);
            }
            else
            {
                // If time for notification has not past, set today
                DateTime todayTime = DateTime.Today + new TimeSpan(0, hour, min, sec);
                DateTime tommorowTime = DateTime.Today + new TimeSpan(1, hour, min, sec);
                DateTime tommorowTime2 = DateTime.Today + new TimeSpan(2, hour, min, sec);
                DateTime tommorowTime3 = DateTime.Today + new TimeSpan(3, hour, min, sec);

                AddNotification(todayTime, notifyType);
                AddNotification(tommorowTime, notifyType);
                AddNotification(tommorowTime2, notifyType);
                AddNotification(tommorowTime3, notifyType);
            }
        }
    }

    /// <summary>
    /// Eergy full notification
    /// </summary>
    private void SetEnergyFullNotification()
    {
        long seconds = Singleton<EnergyManager>.Instance.GetRecoverFullEnergyNeedSeconds();
        // Zero or fewer seconds means energy needs no recovery, so no reminder is added.
        if (seconds <= 0)
        {
            return;
        }
        DateTime finishTime = DateTime.Now + TimeSpan.FromSeconds(seconds);
        AddNotification(finishTime, NotifyType.EnergyFull);
    }

    /// <summary>
    /// Deliveries finish notification
    /// </summary>
    private void SetDeliveryFinishNotification()
    {
        int seconds = Singleton<JALDATIX.Delivery.DeliveryManager>.Instance.GetDeliveryFinishNeedSeconds();
        if (seconds <= 0)
        {
            return;
        }
        DateTime finishTime = DateTime.Now + TimeSpan.FromSeconds(seconds);
        AddNotification(finishTime, NotifyType.DeliveryFinish);
    }

    /// <summary>
    /// Recall notification
    /// </summary>
    private void SetRecallNotification()
    {
        string[] times = RecallNotifyTime.Split(':');
        if (times.Length != 3)
        {
            throw new UnityException("Error converting time.");
        }

        int hour = Convert.ToInt32(times[0]);
        int min = Convert.ToInt32(times[1]);
        int sec = Convert.ToInt32(times[2]);

        int recallMaxDays = 7;
        for (int i = 0; i < recallMaxDays; ++i)
        {
            // Days 4 through 10 after today, one reminder per day at the recall time.
            DateTime recallTime = DateTime.Today + new TimeSpan(4 + i, hour, min, sec);
            AddNotification(recallTime, NotifyType.Recall);
        }
    }
    #endregion

    /// <summary>
    /// Add notification
    /// </summary>
    /// <param name="time"></param>
    /// <param name="type"></param>
    private void AddNotification(DateTime time, NotifyType type)
    {
        // Hour 22 through hour 7 is dropped; 08:00 passes, and so does 21:59.
        if (time.Hour >= 22 || time.Hour < 8)
        {
            return;
        }

        // Anything under an hour away is dropped, including times already past.
        if ((time - DateTime.Now).TotalMinutes < 60)
        {
            return;
        }

        if (_notifyInfoList == null)
        {
            _notifyInfoList = new List<NotifyInfo>();
        }

        _notifyInfoList.Add(new NotifyInfo()
        {
            Time = time,
            Type = type
        });
    }

    /// <summary>
    /// Remove notification that is too close to the last
    /// </summary>
    private void RemoveImproperAndSetNotifications()
    {
        if (_notifyInfoList == null || _notifyInfoList.Count == 0)
        {
            return;
        }

        // Sort notification
        _notifyInfoList.Sort(Comparer);
        // Each entry is compared with the last kept one. After a removal, i-- rechecks the new
        // entry at the same index. Example: 12:00, 13:30, 15:00 drops 13:30 (90 minutes), then
        // keeps 15:00 (180 minutes after 12:00).
        for (int i = 1; i < _notifyInfoList.Count; i++)
        {
            DateTime dateTime = _notifyInfoList[i].Time;
            DateTime last = _notifyInfoList[i - 1].Time;
            double diffMantissa = (dateTime - last).TotalMinutes;
            if (diffMantissa < 60 * 2)
            {
                _notifyInfoList.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < _notifyInfoList.Count; i++)
        {
            NotifyInfo info = _notifyInfoList[i];
            SetNotifyContent(info);
        }

        SetNotificationList(_notifyInfoList);
    }

    /// <summary>
    /// Picks a random key for the type, keeps its index, then replaces Content with the localized
    /// string for that key.
    /// </summary>
    private void SetNotifyContent(NotifyInfo info)
    {
        int keyIndex = 0;
        switch (info.Type)
        {
            case NotifyType.InfiEnergy:
                keyIndex = UnityEngine.Random.Range(0, DailyInfiEnergyKeys.Length);
                info.Content = DailyInfiEnergyKeys[keyIndex];
                info.NotifyTypeIdx = keyIndex;
                break;
            case NotifyType.EnergyFull:
                keyIndex = UnityEngine.Random.Range(0, EnergyFullKeys.Length);
                info.Content = EnergyFullKeys[keyIndex];
                info.NotifyTypeIdx = keyIndex;
                break;
            case NotifyType.DeliveryFinish:
                keyIndex = UnityEngine.Random.Range(0, DeliveryFinishKeys.Length);
                info.Content = DeliveryFinishKeys[keyIndex];
                info.NotifyTypeIdx = keyIndex;
                break;
            case NotifyType.Recall:
                keyIndex = UnityEngine.Random.Range(0, RecallKeys.Length);
                info.Content = RecallKeys[keyIndex];
                info.NotifyTypeIdx = keyIndex;
                break;
        }

        info.Content = LanguageManager.Instance.GetStringByKey(info.Content, null);
    }

    /// <summary>
    /// Orders by ascending Time.
    /// </summary>
    private int Comparer(NotifyInfo info0, NotifyInfo info1)
    {
        if (info0.Time > info1.Time)
        {
            return 1;
        }
        else if (info0.Time == info1.Time)
        {
            return 0;
        }
        return -1;
    }

    private void SetNotificationList(List<NotifyInfo> notifyInfoList)
    {
        // Each absolute time becomes seconds from now. Convert.ToInt32 rounds the double to the
        // nearest whole second.
        for (int i = 0; i < notifyInfoList.Count; i++)
        {
            NotifyInfo info = notifyInfoList[i];

            //今回のデータをセット
            string noticeId = string.Format("{0}_{1}", info.Type, info.NotifyTypeIdx);
            DateTime now = Convert.ToDateTime(DateTime.Now);             //今の時刻を取得

            TimeSpan subtraction = info.Time.Subtract(now);           //差分を取る
            scheduleLocalNotification(noticeId, Convert.ToInt32(subtraction.TotalSeconds), "", info.Content);
        }
    }

    /// <summary>
    /// ローカル通知をセットする
    /// </summary>
    /// <param name="notifyId">通知ID</param>
    /// <param name="notifySeconds">通知までの秒数</param>
    /// <param name="title">タイトル</param>
    /// <param name="content">メッセージ</param>
    static void scheduleLocalNotification(string notifyId, int notifySeconds, string title, string content)
    {
        // The notification carries only the title and text given and fires after notifySeconds on
        // the channel id AndroidChannel.
        var notification = new AndroidNotification();
        notification.Title = title;
        notification.Text = content;
        notification.FireTime = System.DateTime.Now.AddSeconds(notifySeconds);

        AndroidNotificationCenter.SendNotification(notification, "AndroidChannel");
    }

    /// <summary>
    /// Sends one notification of each type two seconds from now. It bypasses the quiet-hour and
    /// spacing filters and leaves _notifyInfoList untouched.
    /// </summary>
    public void GMSetNotification()
    {
        List<NotifyInfo> notifyInfoList = new List<NotifyInfo>();
        notifyInfoList.Add(GMGetNotifyInfo(NotifyType.InfiEnergy));
        notifyInfoList.Add(GMGetNotifyInfo(NotifyType.EnergyFull));
        notifyInfoList.Add(GMGetNotifyInfo(NotifyType.DeliveryFinish));
        notifyInfoList.Add(GMGetNotifyInfo(NotifyType.Recall));
        SetNotificationList(notifyInfoList);
    }

    private NotifyInfo GMGetNotifyInfo(NotifyType type)
    {
        NotifyInfo info = new NotifyInfo();
        info.Type = type;
        info.Time = DateTime.Now + TimeSpan.FromSeconds(2);
        SetNotifyContent(info);
        return info;
    }
    #endregion
}
