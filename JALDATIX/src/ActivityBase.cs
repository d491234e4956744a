/*
 * Provides the base behaviour that each activity can override: whether it is open, whether it
 * should pop up on its own, and its red point. IsOpen checks the version gate first, then the
 * level gate, then either the time configuration or the table's open flag. CanAutoPop uses the pop
 * type to decide whether a popup is due, and AutoPop records that the popup was shown before
 * handing off to PopByClick. Popup markers are stored in LocalStorage under keys built from the
 * instance id, so InstancId must be set before either method is used.
 */
using System;

public class ActivityBase
{
    public ActivityBase(EnumActivityType type, TableActivity activityData)
    {
        // activityData is read on the next lines without a null check, so the constructor needs a
        // non-null table row.
        m_Type = type;
        m_ActivityData = activityData;
        ActivityType = activityData.activityType;
    }


    public EnumPopType PopType
    {
        get { return m_PopType; }
        set { m_PopType = value; }
    }

    public int Now
    {
        get
        {
            return NewTimeUtils.GetLocalStableTime();
        }
    }

    //加载配置
    public virtual void LoadLocalConfig()
    {
    }

    /// <summary>
    /// The base returns null, meaning no red point data; activities that show a red point override
    /// this.
    /// </summary>
    public virtual RedPointData GetRedPointData()
    {
        return null;
    }



    //可以自动弹出返回TRUE
    public virtual bool CanAutoPop(int showCount)
    {
        // Each pop type reads its own persisted marker. Daily compares the last pop time with now
        // by calendar day. Once checks a flag equal to 1. Login allows only the first show of a
        // session (showCount == 1). Ever allows every time. Each case still requires IsOpen, and
        // any other pop type returns false.
        switch (m_PopType)
        {
            case EnumPopType.Daily:
                if (IsOpen())
                {
                    int now = NewTimeUtils.GetLocalStableTime();
                    int lastTime = LocalStorage.GetGlobalInt("activity_poped_dt_" + m_InstanceId, 0);
                    // Example: last pop yesterday at 23:00 and now 08:00 gives different days, so
                    // true. A missing key reads as 0, which counts as a different day, so the
                    // first check pops.
                    if (!Utils.IsSameDay(now, lastTime))
                    {
                        return true;
                    }
                }
                break;

            case EnumPopType.Ever:
                if (IsOpen())
                {
                    return true;
                }
                break;

            case EnumPopType.Login:
                if (showCount == 1 && IsOpen())
                {
                    return true;
                }
                break;
            case EnumPopType.Once:
                if (IsOpen() && LocalStorage.GetGlobalInt("activity_poped_" + m_InstanceId, 0) != 1)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public virtual void AutoPop(Action callBack)
    {
        // Only Daily and Once store a marker, and that marker is what makes the next CanAutoPop
        // return false. Ever and Login write nothing, so they depend on showCount or on being
        // open.
        switch (m_PopType)
        {
            case EnumPopType.Daily:

                LocalStorage.SetGlobalInt("activity_poped_dt_" + m_InstanceId, NewTimeUtils.GetLocalStableTime());

                break;

            case EnumPopType.Once:
                LocalStorage.SetGlobalInt("activity_poped_" + m_InstanceId, 1);

                break;
        }
        PopByClick(callBack);

    }

    //点击主界面的icon时弹出
    public virtual void PopByClick(Action callback = null)
    {
        // The base does nothing but run the callback, so callers always get control back.
        // Overrides that open a window should still invoke it.
        callback?.Invoke();
    }

    public virtual string GetAutoKey()
    {
        return "activity";
    }

    //所有的活动对象被创建后调用
    public virtual void Init()
    {
    }

    //是否还开着, 检验活动开关、打开等级限制、时间限制
    public virtual bool IsOpen()
    {
        // The gates run cheapest first. Any one that fails closes the activity, whatever the time
        // configuration says.
        if (IsVersionLimit())
        {
            return false;
        }

        // A LimitLevel of 0 or less turns the level gate off.
        if (LimitLevel>0&&!GameUtils.IsPassLevel(LimitLevel, true))
        {
            return false;
        }

        if (ActivityTimeProprty == null)
        {
            // With no time configuration, only the table row's open flag counts, and only the
            // value 1 means open.
            return m_ActivityData != null && m_ActivityData.open == 1;
        }
        {
            return ActivityTimeProprty.IsOpen();
        }
    }

    //是否能参与
    public bool IsDisplay()
    {
        // Unlike IsOpen, this has no fallback to the table flag: an activity without a time
        // configuration is never displayed.
        if (ActivityTimeProprty == null)
        {
            return false;
        }
        else
        {
            return ActivityTimeProprty.IsDisplay();
        }
    }

    //获取弹出窗口持久化的时间
    public int GetAutoPopTime()
    {
        // The key comes from GetAutoKey. In the base it is a fixed "activity", so activities that
        // don't override it share one stored time.
        return LocalStorage.GetGlobalInt(GetAutoKey(), 0);
    }

    //设置弹出窗口持久化的时间
    public void SetAutoPopTime()
    {
        LocalStorage.SetGlobalInt(GetAutoKey(), NewTimeUtils.GetLocalStableTime());
    }

    //重置弹出窗口持久化的时间
    public void ClearAutoPopTime()
    {
        // Writing 0 makes the stored time look as if no popup had ever been shown.
        LocalStorage.SetGlobalInt(GetAutoKey(), 0);
    }

    public EnumActivityType GetActivityType()
    {
        return m_Type;
    }

    public TableActivity GetActivityData()
    {
        return m_ActivityData;
    }

    /// <summary>
    /// 等级限制
    /// </summary>
    public int LimitLevel
    {
        get { return m_LimitLevel; }
        set { m_LimitLevel = value; }
    }

    /// <summary>
    /// 是否受版本限制不能打开
    /// </summary>
    /// <returns></returns>
    public bool IsVersionLimit()
    {
        return false;
    }

    /// <summary>
    /// 每个活动的唯一ID
    /// </summary>
    public string InstancId
    {
        get { return m_InstanceId; }
        set { m_InstanceId = value; }
    }

    /// <summary>
    /// 时间配置
    /// </summary>
    public ActivityTimeProprty ActivityTimeProprty { get => m_ActivityTimeProprty; set => m_ActivityTimeProprty = value; }
    /// <summary>
    /// Set in the constructor from the table row. It is kept apart from m_Type, which comes from
    /// the caller.
    /// </summary>
    public int ActivityType { get => m_ActivityType; set => m_ActivityType = value; }

    protected EnumActivityType m_Type;
    protected TableActivity m_ActivityData;
    private int m_LimitLevel;
    private int m_ActivityType;
    private string m_InstanceId;
    protected EnumPopType m_PopType;
    private ActivityTimeProprty m_ActivityTimeProprty;

    public virtual void Release()
    {

    }

    public virtual ActivityInLevelLoseInfo GetShowLevelLoseInfo(LevelResult result, GameLog.LevelEndInfo endInfo)
    {
        return null;
    }

    public virtual void OnLoginEnd()
    {

    }
}
