/*
 * Builds every activity listed in the activity table and overrides timing, limits and args with
 * the matching server config from the login reply. Each activity goes into either the main-table
 * list or the icon list, and Init can be run again because it releases and clears the earlier
 * instances first. Other systems query the lists: GetActivity finds an activity by type,
 * GetRedPointData merges main-table badges and CanAutoPopActivityWindow chains icon pop-ups.
 * GetShowLevelLoseInfo and OnLoginEnd pass their calls on to the activities.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityManager : Singleton<ActivityManager>
{
    public enum ActivityType
    {
        MainTable = 1,      //主活动入口
        Icon = 2,           //icon 入口
    }
    //最低开启等级
    private int m_LimitLevel = 9999;
    //主入口的活动
    private List<MainTableActivity> m_MainTableActivitys = new List<MainTableActivity>();
    //右侧icon 活动
    private List<IconActivity> m_IconActivitys = new List<IconActivity>();

    public void Init()
    {
        foreach (var item in m_MainTableActivitys)
        {
            // Old instances are released before the lists are cleared, so rerunning Init does not
            // leave them holding on to anything.
            item.Release();
        }
        foreach (var item in m_IconActivitys)
        {
            item.Release();
        }

        m_MainTableActivitys.Clear();
        m_IconActivitys.Clear();
        var list = TableManager.GetActivityList();

        var configList = new List<ActivityRemoteCfg>();
        var login = Singleton<LoginManager>.Instance.LoginProtocol;
        // Server config is used only when the login reply carries at least one activity; otherwise
        // the list stays empty and the table values stand.
        if (login != null && login.data.config != null && login.data.config.activities.Count > 0)
        {
            configList = login.data.config.activities;
        }

        for (int i = 0; i < list.Count; i++)
        {
            var table = list[i];

            // Types that CreateActivity does not handle come back null and are skipped.
            var instance = CreateActivity((EnumActivityType)table.activityType, table);
            if (instance != null)
            {
                instance.PopType = (EnumPopType)table.popType;
                // Entries with open 2 are timed events with a begin/end window; all others get no
                // time property and a fixed id built from their type.
                if (table.open == 2)  //活动
                {
                    instance.LoadLocalConfig(); //优先LoadLocalConfig,然后更新成后台配置
                    //选择后台配置
                    var cfg = configList.Find(obj => { return (obj.activityType == table.activityType); });
                    if (cfg != null)
                    {
                        // Empty server strings leave the table's begin, end, displayEnd and args
                        // as they are, while openLimit, popType, minVer and redPointPhase are
                        // always overwritten.
                        if (!string.IsNullOrEmpty(cfg.begin))
                        {
                            table.begin = cfg.begin;
                        }
                        if (!string.IsNullOrEmpty(cfg.end))
                        {
                            table.end = cfg.end;
                        }
                        if (!string.IsNullOrEmpty(cfg.displayEnd))
                        {
                            table.displayEnd = cfg.displayEnd;
                        }
                        table.openLimit = cfg.openLimit;
                        if (!string.IsNullOrEmpty(cfg.args))
                        {
                            table.args = cfg.args;
                        }
                        table.popType = cfg.popType;
                        table.minVer = cfg.minVer;
                        table.redPointPhase = cfg.redPointPhase;
                    }
                    instance.LimitLevel = table.openLimit;
                    instance.ActivityTimeProprty = new ActivityTimeProprty(table.begin, table.end, table.displayEnd);
                    // The id joins the type with the begin and end stamps. For example, type 3
                    // with stamps 1000 and 2000 gives "3_1000_2000", so a new time window gives a
                    // new id.
                    instance.InstancId = string.Format("{0}_{1}", table.activityType, instance.ActivityTimeProprty.GetInstanceId());
                }
                else  //行动
                {
                    instance.LoadLocalConfig(); //优先LoadLocalConfig,
                    instance.LimitLevel = table.openLimit;
                    instance.InstancId = string.Format("action_{0}", table.activityType.ToString());
                }

                if (table.type == 1)
                {
                    // m_LimitLevel starts at 9999 and keeps the lowest openLimit among main-table
                    // entries, which gates the event center.
                    m_LimitLevel = Mathf.Min(m_LimitLevel, table.openLimit);
                    MainTableActivity tmp = instance as MainTableActivity;
                    m_MainTableActivitys.Add(tmp);
                }
                else
                {
                    // Any entry not of type 1 has to be an IconActivity for the cast to work.
                    IconActivity tmp = instance as IconActivity;
                    tmp.EntranceId = table.entranceId;
                    m_IconActivitys.Add(tmp);
                }

                // Init runs after the limit, id and list placement are set, so the activity sees
                // its final settings.
                instance.Init();
            }
        }

    }

    private ActivityBase CreateActivity(EnumActivityType type, TableActivity activityData)
    {
        // Types not listed here return null, and the caller skips them.
        ActivityBase activity = null;
        switch (type)
        {
            case EnumActivityType.Energy:
                activity = new ActivityDailyEnergy(type, activityData);
                break;
            case EnumActivityType.Survey:
                activity = new ActivitySurvey(type, activityData);
                break;
            case EnumActivityType.Challenge:
                activity = new JALDATIX.Challenge.ActivityChallenge(type, activityData);
                break;
            case EnumActivityType.EnergyBuff:
                activity = new ActivityEnergyBuff(activityData);
                break;
            case EnumActivityType.WorldChef:
                activity = new ActivityWorldChef(type, activityData);
                break;
            case EnumActivityType.BonusLevel:
                activity = new ActivityBonusLevel(activityData);
                break;
            case EnumActivityType.Referral:
                activity = new ActivityReferral(type, activityData);
                break;
        }
        return activity;
    }

    //打开入口界面
    public void OpenMainTableActivity(Vector3 pos, System.Action callBack)
    {
        // The event center opens once the lowest main-table limit is passed; otherwise a hint
        // names the first stage of the level that unlocks it.
        if (GameUtils.IsPassLevel(m_LimitLevel, true))
        {
            Singleton<UIManager>.Instance.OpenPopWindow("event_center/Prefabs/event_center", null, null, callBack, false);
        }
        else
        {
            WorldLevelData data = Singleton<MainDataManager>.Instance.GetLevelDataById(m_LimitLevel);
            if (data != null && data.stages != null && data.stages.Count > 0)
            {
                HintText.Create(string.Format(JALDATIX.Localization.L(EnumTextKey.ui_upgrade_unlock), data.stages[0].display), pos);
            }
        }
    }

    //是否显示主入口的按钮
    public bool CanShowMainTableIcon()
    {
        return false;
    }

    //获取Type类型的活动
    public ActivityBase GetActivity(EnumActivityType type)
    {
        // The main-table list is searched before the icon list, and the first activity of the type
        // is returned.
        if (m_MainTableActivitys != null)
        {
            for (int i = 0; i < m_MainTableActivitys.Count; i++)
            {
                if (m_MainTableActivitys[i].GetActivityType() == type)
                {
                    return m_MainTableActivitys[i];
                }
            }
        }

        if (m_IconActivitys != null)
        {
            for (int i = 0; i < m_IconActivitys.Count; i++)
            {
                if (m_IconActivitys[i].GetActivityType() == type)
                {
                    return m_IconActivitys[i];
                }
            }
        }
        return null;
    }

    public List<MainTableActivity> GetMainTableActivities()
    {
        // Returns the manager's own list, so a caller that changes it changes the manager's state.
        return m_MainTableActivitys;
    }

    public List<IconActivity> GetIconActivities()
    {
        return m_IconActivitys;
    }

    //获取主入口的小红点
    public RedPointData GetRedPointData()
    {
        if (m_MainTableActivitys != null)
        {
            bool hasPoint = false;
            int num = 0;
            for (int i = 0; i < m_MainTableActivitys.Count; i++)
            {
                MainTableActivity activity = m_MainTableActivitys[i];
                //活动是否等级限制了
                if (GameUtils.IsPassLevel(activity.LimitLevel, true))
                {
                    //活动是否开启
                    if (activity.CanShow())
                    {
                        var data = activity.GetRedPointData();
                        if (data != null)
                        {
                            switch (data.Type)
                            {
                                case RedPointType.New:
                                    // A New badge wins at once; Number badges are summed, and
                                    // Point is used only when no numbers were found. For example,
                                    // badges of Number 2, Number 3 and Point give Number 5.
                                    return data;
                                case RedPointType.Number:
                                    num += data.Num;
                                    break;
                                case RedPointType.Point:
                                    hasPoint = true;
                                    break;
                            }
                        }
                    }
                }
            }
            if (num > 0)
            {
                return new RedPointData
                {
                    Type = RedPointType.Number,
                    Num = num
                };
            }

            if (hasPoint)
            {
                return new RedPointData
                {
                    Type = RedPointType.Point,
                    Num = num
                };
            }
        }
        return null;
    }

    public void CanAutoPopActivityWindow(ActivityType activityType, int showCount, System.Action action)
    {
        if (activityType == ActivityType.MainTable)
        {
            // Main-table pops are not chained here; the action just runs.
            action.Invoke();
        }
        else
        {
            List<IconActivity> autoList = new List<IconActivity>();
            for (int i = 0; i < m_IconActivitys.Count; i++)
            {
                IconActivity activity = m_IconActivitys[i];
                // Only open icon activities that agree to auto-pop join the chain.
                if (activity.IsOpen() && activity.CanAutoPop(showCount))
                {
                    autoList.Add(activity);
                }
            }
            for (int i = 0; i < autoList.Count; i++)
            {
                // Each wrap keeps its own earlier step, because action is reassigned on every
                // pass.
                var oldStep = action;
                var activity = autoList[i];
                // Each new wrap becomes the outer one. With autoList [A, B] and a final action F,
                // B pops first, then A, then F, and each step goes on only when the previous one
                // calls back.
                action = () => { activity.AutoPop(oldStep); };
            }
            action();
        }
    }

    public void ClearAutoPopTime()
    {
        // Only main-table activities have their auto-pop time cleared.
        for (int j = 0; j < m_MainTableActivitys.Count; j++)
        {
            var activity = m_MainTableActivitys[j];
            activity.ClearAutoPopTime();
        }
    }

    //关卡结束条判断显示的弹框
    public List<ActivityInLevelLoseInfo> GetShowLevelLoseInfo(LevelResult result, GameLog.LevelEndInfo endInfo)
    {
        // Collects lose info only from open activities, main-table ones first and then icon ones,
        // skipping null results.
        List<ActivityInLevelLoseInfo> list_info = new List<ActivityInLevelLoseInfo>();
        if (m_MainTableActivitys != null)
        {
            for (int i = 0; i < m_MainTableActivitys.Count; i++)
            {
                if (m_MainTableActivitys[i].IsOpen())
                {
                    var obj = m_MainTableActivitys[i].GetShowLevelLoseInfo(result, endInfo);
                    if (obj != null)
                    {
                        list_info.Add(obj);
                    }
                }
            }
        }

        if (m_IconActivitys != null)
        {
            for (int i = 0; i < m_IconActivitys.Count; i++)
            {
                if (m_IconActivitys[i].IsOpen())
                {
                    var obj = m_IconActivitys[i].GetShowLevelLoseInfo(result, endInfo);
                    if (obj != null)
                    {
                        list_info.Add(obj);
                    }
                }
            }
        }
        return list_info;
    }

    public void OnLoginEnd()
    {
        if (m_MainTableActivitys != null)
        {
            // Main-table activities are told first, then icon activities.
            for (int i = 0; i < m_MainTableActivitys.Count; i++)
            {
                m_MainTableActivitys[i].OnLoginEnd();
            }
        }

        if (m_IconActivitys != null)
        {
            for (int i = 0; i < m_IconActivitys.Count; i++)
            {
                m_IconActivitys[i].OnLoginEnd();
            }
        }
    }
}
