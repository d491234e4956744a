/*
 * Runs a ranked event in which each successful level adds points of one configured task type to a
 * stored score. Init loads the shared storage and the event's JSON settings, resets storage when a
 * new issue id arrives, and then builds the leaderboard and reward table for the stored stage.
 * OnNotify grows the score and keeps the last gain in m_ChangeCount. CanAutoPop and PopByClick
 * later use that gain and the prepared state to fly the gain to the icon and to open either the
 * preparation window or the leaderboard. ShowStageChange settles the result: it moves the stage
 * and marks the reward as taken, which closes the event.
 */
using System;
using UnityEngine;
using static JALDATIX.Localization;

public class ActivityWorldChef : IconActivity, IEventHandler<LevelSuccessEvent>, IActivityTaskTypeInterface
{
    /// <summary>
    /// Persistent state that the help popup also reads; every score, rank and stage change here is
    /// written straight into it.
    /// </summary>
    private StorageWorldChef m_Storage;
    private WorldChefInfo m_WorldChefInfo;

    /// <summary>
    /// True once the stored score reaches the configured count; only CheckPrepare refreshes it.
    /// </summary>
    private bool m_IsPrepared;

    /// <summary>
    /// Score gained by the last successful level, waiting to be flown to the icon; FlyProgress sets
    /// it back to zero.
    /// </summary>
    private int m_ChangeCount;
    /// <summary>
    /// One-shot flag set when a level first crosses the preparation count; _CanAutoPop consumes it.
    /// </summary>
    private bool m_CompletePrepared;
    private LeaderBoard m_LeaderBoard;
    private WorldChefRewardCfg m_RewardCfg;
    /// <summary>
    /// Set by CanAutoPop to tell PopByClick whether to open a window after the flight or only run
    /// the callback.
    /// </summary>
    private bool m_AutoOpenUI;


    /// <summary>
    /// Rank boundaries for the up and down tips, filled by SetUpDownIndex; they stay -1 until then.
    /// </summary>
    private int m_UpTipIndex = -1;
    private int m_DownTipIndex = -1;
    private string m_UIPopType = "";
    //构建
    public ActivityWorldChef(EnumActivityType type, TableActivity activityData) : base(type, activityData)
    {
    }

    //初始化
    public override void Init()
    {
        base.Init();
        m_Storage = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.worldChef;
        // args is JSON whose id, type and count drive the issue reset, the task type and the
        // preparation threshold.
        m_WorldChefInfo = JsonUtility.FromJson<WorldChefInfo>(m_ActivityData.args);

        // Order matters. CheckIssueId may reset the count and lower the stage, so CheckPrepare,
        // the tip indexes, the leaderboard and the reward table must all read the values after
        // that reset.
        CheckIssueId();
        CheckPrepare();
        SetUpDownIndex();

        m_LeaderBoard = new LeaderBoard(5, m_Storage.stage);
        m_RewardCfg = new WorldChefRewardCfg(m_Storage.stage);
        //关注某些事件
        EventManager.Instance.Subscribe((IEventHandler<LevelSuccessEvent>)this);

    }

    //释放
    public override void Release()
    {
        // Undoes the subscription made in Init, so a released activity stops receiving level
        // results.
        EventManager.Instance.Unsubscribe<LevelSuccessEvent>(this);
    }

    public string UIPopType => m_UIPopType;


    //点击弹出
    public override void PopByClick(Action callback = null)
    {
        // Refreshes the prepared state first, since the score may have changed since the last
        // check.
        CheckPrepare();
        if (IsGetReward())
        {
            callback?.Invoke();
            return;
        }
        
        // A pending gain is shown first. A window opens only from the flight's completion, and
        // only when CanAutoPop set m_AutoOpenUI.
        if (m_ChangeCount > 0)
        {
            FlyProgress(
            () =>
            {
                if (m_AutoOpenUI)
                {
                    if (m_IsPrepared)
                    {
                        m_UIPopType = "auto";
                        Singleton<UIManager>.Instance.OpenPopWindow("WorldChef/Prefabs/ck7_leaderboard", null, this, callback);
                    }
                    else
                    {
                        // Marks the preparation window as already shown for this activity
                        // instance, so _CanAutoPop stops returning true for that reason.
                        LocalStorage.SetGlobalInt("activity_poped_dt_" + InstancId, 1);
                        Singleton<UIManager>.Instance.OpenPopWindow("WorldChef/Prefabs/ck7_tournament", null, this, callback);
                        LogMan.Instance.EventRecord("rank", "worldchef", "eventPop", "auto", m_Storage.stage.ToString(), (m_Storage.rank+1).ToString(), m_Storage.count.ToString(), "");
                    }
                }
                else
                {
                    callback?.Invoke();
                }
            });
            return;
        }
        
        // Manual open. The pop type is click, unless the preparation window has never been shown
        // for this instance; then it is logged as auto.
        m_UIPopType = "click";
        if (m_IsPrepared)
        {
            Singleton<UIManager>.Instance.OpenPopWindow("WorldChef/Prefabs/ck7_leaderboard", null, this, callback);
        }
        else
        {
            if (LocalStorage.GetGlobalInt("activity_poped_dt_" + InstancId, 0) == 0)
            {
                m_UIPopType = "auto";
            }
            
            LocalStorage.SetGlobalInt("activity_poped_dt_" + InstancId, 1);
            Singleton<UIManager>.Instance.OpenPopWindow("WorldChef/Prefabs/ck7_tournament", null, this, callback);
            LogMan.Instance.EventRecord("rank", "worldchef", "eventPop", m_UIPopType, m_Storage.stage.ToString(), (m_Storage.rank+1).ToString(), m_Storage.count.ToString(), "");
        }
    }
    
    //自动弹出
    public override bool CanAutoPop(int showCount)
    {
        // Cleared on each call so a stale flag never opens a window. Returns true either to open a
        // window or, with m_AutoOpenUI false, only to play a pending gain.
        m_AutoOpenUI = false;
        if(!Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.OfflineNoNet))
        {
            if (IsOpen())
            {
                if (_CanAutoPop())
                {
                    m_AutoOpenUI = true;
                    return true;
                }
                else if (m_ChangeCount > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Pops on its own for three reasons: the preparation window was never shown, the preparation
    /// count was just reached, or the display phase has begun for a prepared player. The check has
    /// a side effect: it clears m_CompletePrepared.
    /// </summary>
    bool _CanAutoPop()
    {
        //预备轮开启弹过一次了
        if (!m_IsPrepared && LocalStorage.GetGlobalInt("activity_poped_dt_" + InstancId, 0) == 0)
        {
            return true;
        }

        if (m_CompletePrepared)
        {
            m_CompletePrepared = false;
            return true;
        }
        
        if (IsDisplay() && m_IsPrepared)
        {
            return true;
        }
        return false;
    }
    
    
    
    public override void OnLoginEnd()
    {
        // After login, while the event runs and the player qualifies, hands the stored score to
        // TryCommitUnCommitScore.
        if(IsOpen() && IsDisplay() == false && m_IsPrepared)
        {
            m_LeaderBoard.TryCommitUnCommitScore(m_Storage.count);
        }
    }


    public LeaderBoard GetLeaderBoard()
    {
        return m_LeaderBoard;
    }
    

    public WorldChefRewardCfg GetChefRewardCfg()
    {
        return m_RewardCfg;
    }
    
    /// <summary>
    /// Zeroes m_ChangeCount right after starting the animation, so a repeated call does not replay
    /// it. Without an icon, flyOver runs at once.
    /// </summary>
    private void FlyProgress(System.Action flyOver)
    {
        if (m_ChangeCount > 0)
        {
            if (Icon)
            {
                Icon.FlyReward(m_ChangeCount, flyOver);
            }
            else
            {
                flyOver?.Invoke();
            }

            m_ChangeCount = 0;
        }
        else
        {
            flyOver?.Invoke();
        }
    }

    /// <summary>
    /// Closed once the reward is taken, and closed in the display phase for a player who never
    /// reached the preparation count; otherwise the base schedule decides.
    /// </summary>
    public override bool IsOpen()
    {
        if (IsGetReward())
        {
            return false;
        }
        
        if (IsDisplay() && !m_IsPrepared)
        {
            return false;
        }
        return base.IsOpen();
    }
    
    /////////////////////Activity in level lose////////
    public override ActivityInLevelLoseInfo GetShowLevelLoseInfo(LevelResult result, GameLog.LevelEndInfo endInfo)
    {
        // Only during the running phase, reports the progress the lost level would have added.
        // Returns null when it would add nothing.
        if (IsOpen() && !IsDisplay())
        {
            int progressAdded = ActivityUtil.CalcProgressAdded(CurrTaskType, result, endInfo);
            if(progressAdded > 0)
            {
                return new ActivityInLevelLoseInfo()
                {
                    Type = CurrTaskType,
                    ProgressNum = progressAdded,
                    ActivityType = EnumActivityType.WorldChef,
                };
            }
        }
        return null;
    }
    /////////////////////Activity in level lose////////
    
    
    
    
    public void ShowStageChange()
    {
        // Ranks are 0-based and the table gives band sizes. Example with up 10, middle 20 and down
        // 30: rank 4 promotes, rank 15 stays and rank 40 demotes. Rank 70 keeps the stage, because
        // finalStage starts at the current stage. Promotion is capped at stage 4 and demotion
        // floored at stage 1.
        TableWorldChef cfg = TableManager.GetWorldChefByID(m_Storage.stage);
        int finalStage = m_Storage.stage;
        int rank = m_LeaderBoard.GetRank();
        if (rank < cfg.up)
        {
            finalStage = Mathf.Min(4,  finalStage + 1);
        }else if (rank >= cfg.up && rank < cfg.middle + cfg.up)
        {
            finalStage = m_Storage.stage;
        }else if (rank >= cfg.middle + cfg.up && rank < cfg.down + cfg.middle + cfg.up)
        {
            finalStage = Mathf.Max(1, finalStage - 1);
        }

        WorldChefStageChangeController.StageChangeInfo info = new WorldChefStageChangeController.StageChangeInfo();
        info.currentStage = m_Storage.stage;
        info.nextStage = finalStage;
        
        int rewardId = m_RewardCfg.GetReward(rank);
        string rewardDesc = L("ui_common_reward_desc");
        GameUtils.ShowReward(rewardId, "worldchef_rank_reward", rewardDesc,
            () =>
            {
                Singleton<UIManager>.Instance.ShowSubPopWindow("WorldChef/Prefabs/ck7_league_upgrade", null, info);    
            });
        
        // Logged before the storage write, so it reports the stage in which the reward was earned.
        LogMan.Instance.EventRecord("rank", "worldchef", "eventReward", "auto", m_Storage.stage.ToString(), (m_Storage.rank+1).ToString(), m_Storage.count.ToString(), "");

        // Setting reward to 1 makes IsGetReward true, which closes IsOpen and short-circuits
        // PopByClick.
        m_Storage.stage = finalStage;
        m_Storage.reward = 1;
    }

    public int LastShowRank
    {
        get => m_Storage.lastShowRank;
        set => m_Storage.lastShowRank = value;
    }
    
    public int GetScore()
    {
        return m_Storage.count;
    }
    
    public int GetStage()
    {
        return m_Storage.stage;
    }
    
    public ActivityTaskType CurrTaskType => (ActivityTaskType)m_WorldChefInfo.type;

    public int GetPrepareCount()
    {
        return m_WorldChefInfo.count;
    }

    public bool IsGetReward()
    {
        return m_Storage.reward == 1;
    }

    void CheckIssueId()
    {
        // A newer issue resets progress. The stage drops by one, floored at 1, when at least one
        // issue was skipped or the previous reward was never taken. Example: stored id 6 and new
        // id 8 drop the stage, while stored id 7 with reward 1 keeps it.
        if (m_Storage.id < m_WorldChefInfo.id)
        {
            if (m_Storage.id < m_WorldChefInfo.id - 1 || m_Storage.reward == 0)
            {
                m_Storage.stage = Mathf.Max(1, m_Storage.stage - 1);
            }
            m_Storage.rank = -1;
            m_Storage.count = 0;
            m_Storage.reward = 0;
            m_Storage.lastShowRank = -1;
            m_Storage.id = m_WorldChefInfo.id;
        }
    }

    void CheckPrepare()
    {
        // Example: with count 100 in the settings, a stored score of 99 is not prepared and a
        // score of 100 is.
        m_IsPrepared = m_Storage.count >= m_WorldChefInfo.count;
    }

    void SetUpDownIndex()
    {
        // up is the promotion boundary and up plus middle is the demotion boundary; for example,
        // 10 and 20 give 10 and 30.
        TableWorldChef cfg = TableManager.GetWorldChefByID(m_Storage.stage);
        m_UpTipIndex = cfg.up;
        m_DownTipIndex = cfg.up + cfg.middle;
        // A sum of 100 puts the down index back to -1, its initial value.
        if (m_DownTipIndex == 100)
        {
            m_DownTipIndex = -1;
        }
    }

    public int GetUpIndex()
    {
        return m_UpTipIndex;
    }

    public int GetDownIndex()
    {
        return m_DownTipIndex;
    }

    public void SetRank(int rank)
    {
        m_Storage.rank = rank;
    }
    
    #region DataCollect 
    
    /// <summary>
    /// Parsed from the activity args JSON. type picks the task (1 to 4 in OnNotify) and count is
    /// the preparation threshold. customer, coin and food cap a single level's gain for their task
    /// types.
    /// </summary>
    [System.Serializable]
    class WorldChefInfo
    {
        public int id;
        public int type;
        public int count;
        
        public int customer = 50;
        public int coin = 6000;
        public int food = 150;
    }
    
    #endregion
    
    public void OnNotify(LevelSuccessEvent message)
    {
        // Cleared first so that a level outside the running phase leaves no gain to fly.
        m_ChangeCount = 0;
        if (IsOpen() && !IsDisplay())
        {
            // A gain above the task's cap returns before the stored score changes. An unknown type
            // adds 0 but still logs.
            switch (m_WorldChefInfo.type)
            {
                case 1://客户
                    if (message.LevelEndInfo != null)
                    {
                        m_ChangeCount = message.LevelEndInfo.customer_complete_count;
                        if (m_ChangeCount > m_WorldChefInfo.customer)
                        {
                            return;
                        }
                    }
                    break;
                case 2:// 金币
                    if (message.Result != null)
                    {
                        // Coin tasks count base coins plus combo coins.
                        m_ChangeCount = message.Result.Coin + message.Result.ComboCoin;
                        if (m_ChangeCount > m_WorldChefInfo.coin)
                        {
                            return;
                        }
                    }
                    break;
                case 3://食物
                    if (message.LevelEndInfo != null)
                    {
                        m_ChangeCount = message.LevelEndInfo.complete_food_count;
                        if (m_ChangeCount > m_WorldChefInfo.food)
                        {
                            return;
                        }
                    }
                    break;
                case 4://过关
                    m_ChangeCount = 1;
                    break;
            }

            // Compared with the new state to detect the level that first crosses the threshold.
            bool originPrepared = m_IsPrepared;
            
            m_Storage.count += m_ChangeCount;
            CheckPrepare();

            if (m_IsPrepared)
            {
                if (originPrepared == false)
                {
                    m_CompletePrepared = true;
                }
                // Only prepared players push their score to the leaderboard.
                m_LeaderBoard.UpdateScore(m_Storage.count);
                // Stays on the prepare label until _CanAutoPop consumes m_CompletePrepared.
                string type = m_CompletePrepared == true ? "eventGrowPrepare" : "eventGrow";

                LogMan.Instance.EventRecord("rank", "worldchef", type, "", m_Storage.stage.ToString(), (m_Storage.rank+1).ToString(), m_Storage.count.ToString(), m_ChangeCount.ToString());
            }
            else
            {
                LogMan.Instance.EventRecord("rank", "worldchef", "eventGrowPrepare", "", m_Storage.stage.ToString(), m_Storage.count.ToString(), (m_ChangeCount).ToString(), "");
            }
        }
    }

    #region （测试代码）用于替换
    public void Clear()
    {
    }
    public void SetScore(int score)
    {
    }
    #endregion

}
