/*
 * Runs the world chef leaderboard popup. OnOpened takes the activity and its up and down indexes
 * and shows the stage icon, and once the popup has finished showing, the board is fetched. On
 * success the rank list fills a loop scroll view that holds one row per entry plus up to two tip
 * rows at the up and down positions. The player's row is then focused, an event may be logged, and
 * the reward box or the stage change is opened. Every frame Update refreshes the countdown, and
 * the popup closes itself when it reaches zero.
 */
using System.Collections.Generic;
using JALDATIX;
using DG.Tweening;
using LoopScrollViewExtern;
using UnityEngine;
using UnityEngine.UI;

public class WorldchefLeaderBoardController : UIPopWindow
{
    public Text            TimeText;
    public LoopScrollView  m_ScrollView;
    public WorldChefItemController ItemController;
    public WorldChefItemTipController ItemTipController;
    public GameObject[]             StageIcons;

    [HideInInspector]
    public Dictionary<string, Sprite> m_IconCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// Rank positions after which a tip row is inserted. The up index counts only when above 0, and
    /// the down index only when above the up index.
    /// </summary>
    private int                     m_UpIndex           = -1;
    private int                     m_DownIndex         = -1;
    private int                     m_FocusIndex        = -1;

    private Transform               m_Transform;
    private ActivityWorldChef       m_Activity;
    
    private List<LeaderBoardItem>   m_RankList;
    private Canvas m_ParentCanvas;

    void Start()
    {
        // The parent canvas's sorting order is later passed to the reward box so that it draws
        // relative to this popup.
        m_ParentCanvas = transform.parent.GetComponentInParent<Canvas>();
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // Expects an ActivityWorldChef as the argument; the other members read m_Activity without
        // null checks.
        m_Activity  = arg as ActivityWorldChef;
        m_UpIndex   = m_Activity.GetUpIndex();
        m_DownIndex = m_Activity.GetDownIndex();
        SetStageIcon(m_Activity.GetStage());
        RefreshTime();
    }

    public override void OnShowOver()
    {
        base.OnShowOver();
        GetLeaderBoard();
    }

    void SetStageIcon(int stage){
        // Stage is 1-based: stage 2 activates only StageIcons[1], and a stage outside the array
        // hides them all.
        for (int i=0; i<StageIcons.Length; i++) {
            StageIcons[i].SetActive((stage-1)==i);
        }
    }


    void Update()
    {
        RefreshTime();
    }

    void RefreshTime()
    {
        int countdown       = m_Activity.ActivityTimeProprty.GetCountDown();
        // The countdown text is blank while IsDisplay is true.
        TimeText.text       = m_Activity.IsDisplay() ? "" : Utils.GetTimeString2(countdown);

        // At zero the popup closes itself. Update calls this every frame, so the popup closes on
        // the first frame the countdown reports zero.
        if (countdown == 0)
        {
            Close();
            return;
        }
    }

    void GetLeaderBoard()
    {
        // A live, displayed activity resets the last fetch time before requesting, so the board is
        // fetched again. Otherwise a pending score is committed with a single try, and the board
        // is fetched whether or not the commit succeeded.
        if (m_Activity.IsOpen() && m_Activity.IsDisplay())
        {
            m_Activity.GetLeaderBoard().ClearLastGetLeaderboardTime();
            m_Activity.GetLeaderBoard().GetLeadboardInfo(GetLeadboardEnd);
        }
        else
        {
            m_Activity.GetLeaderBoard().TryCommitUnCommitScore(m_Activity.GetScore(), delegate(bool commitSuccess) {
                m_Activity.GetLeaderBoard().GetLeadboardInfo(GetLeadboardEnd);
            }, retryCount: 1);
        }
    }

    void GetLeadboardEnd(bool success)
    {
        // On failure a message box is shown and the list stays empty.
        if (!success)
        {
            var msg = Localization.L(EnumTextKey.UI_worldchef_failtips1);
            Singleton<UIManager>.Instance.ShowMsgBox(msg, Localization.L(EnumTextKey.common_ok));
            return;
        }
        
        // SetRankList must come before CheckShowReward, which reads the focus item it sets.
        SetRankList();
        SetEventLog();
        CheckShowReward();
    }

    void SetEventLog(){
        var _activeAct          = SingletonPersistent<StorageManager>.Instance.GetStorage().activity;
        var worldChef           = _activeAct.worldChef;
        int myRank              = m_Activity.GetLeaderBoard().GetRank();
        // Logs when the player is unranked (rank below 0) or the activity is not both open and
        // displayed. The rank is logged plus one, so an unranked player logs 0.
        if (myRank < 0 || (!m_Activity.IsOpen() || !m_Activity.IsDisplay())) {
            Singleton<LogMan>.Instance.EventRecord("rank", "worldchef", "eventPop", m_Activity.UIPopType,
                m_Activity.GetStage().ToString(), (myRank+1).ToString(), worldChef.count.ToString(), "");
        }
    }

    void CheckShowReward()
    {
        // Only a ranked player in an open, displayed activity gets the box. Without a visible
        // focus row, the code goes straight to the stage change.
        if (m_Activity.GetLeaderBoard().GetRank() >= 0 && (m_Activity.IsOpen() && m_Activity.IsDisplay()))
        {
            var item = m_ScrollView.GetFocusItem();
            if (item != null) {
                var ctrl = item.gameObject.GetComponent<WorldChefItemController>();
                // 2100 is used when no parent canvas was found.
                ctrl.OpenBox(m_ParentCanvas?m_ParentCanvas.sortingOrder:2100);
            }
            else {
                OpenBoxEnd();
            }
        }
    }

    public void OpenBoxEnd() {
        m_Activity.ShowStageChange();
    }

    void SetRankList()
    {
        m_RankList = m_Activity.GetLeaderBoard().GetRankList();

        // Row count is entries plus valid tip rows: 10 entries with up=3 and down=7 gives 12 rows.
        int countItem = m_RankList.Count;
        if (m_UpIndex > 0 && m_UpIndex < m_RankList.Count)
        {
            countItem++;
        }
        if (m_DownIndex > m_UpIndex && m_DownIndex < m_RankList.Count)
        {
            countItem++;
        }

        m_ScrollView.Init(countItem, OnGetItemByIndex, OnGetItemSize);

        foreach (var item in m_RankList)
        {
            // The local player's entry sets the activity's rank and is focused and scrolled to the
            // middle. If the player is absent, the previous focus index stays.
            if (item.playerId == Singleton<NetworkManager>.Instance.playerId)
            {
                m_FocusIndex = item.rank;

                m_FocusIndex = GetShowIndex(m_FocusIndex);

                m_Activity.SetRank(item.rank);
                
                m_ScrollView.SetFocusIndex(m_FocusIndex);
                m_ScrollView.ScrollToItem(m_FocusIndex, ScrollToEnum.Middle);

                break;
            }
        }
    }

    int GetShowIndex(int rank)
    {
        // Converts a list position to a row by skipping the tip rows before it. With up=3 and
        // down=7, rank 2 stays row 2, rank 3 becomes row 4 and rank 7 becomes row 9.
        int showIndex = rank;

        if (m_UpIndex > 0 && rank >= m_UpIndex)
        {
            showIndex += 1;
        }

        if (m_DownIndex > 0 && rank >= m_DownIndex)
        {
            showIndex += 1;
        }

        return showIndex;
    }

    LoopScrollItem OnGetItemByIndex(LoopScrollView listView, int index)
    {
        if (index < 0)
        {
            return null;
        }

        LoopScrollItem item = null;

        // Tip rows with up=3 and down=7 are row 3 (up) and row 8 (down shifted past the up tip).
        // With up=-1 and down=5, the down tip sits at row 5.
        if (m_UpIndex > 0 && m_UpIndex == index ||
            m_UpIndex > 0 && m_DownIndex > m_UpIndex && m_DownIndex == (index-1) ||
            m_UpIndex <= 0 && m_DownIndex > m_UpIndex && m_DownIndex == index)
        {
            item            = listView.GetItem("scrollTip");
            var itemCtrl    = item.GetComponent<WorldChefItemTipController>();
            itemCtrl.Refresh(m_UpIndex == index ? WorldChefItemTipController.DownUp.Up : WorldChefItemTipController.DownUp.Down);
        }
        else
        {
            item                = listView.GetItem("scrollItem");
            var itemCtrl        = item.GetComponent<WorldChefItemController>();
            var showIndex       = index;

            // With up=3 and down=7, rows 0-2 show entries 0-2, rows 4-7 show entries 3-6, and rows
            // 9-11 show entries 7-9.
            if (m_UpIndex > 0)
            {
                if (index < m_UpIndex)
                {
                    showIndex   = index;
                }
                else if (index > m_UpIndex)
                {
                    if (m_DownIndex > 0)
                    {
                        if (index < m_DownIndex + 1)
                        {
                            showIndex = index - 1;
                        }
                        else
                        {
                            showIndex = index - 2;
                        }
                    }
                    else
                    {
                        showIndex = index - 1;
                    }
                }
            }
            else if (m_DownIndex > m_UpIndex)
            {
                if (index < m_DownIndex)
                {
                    showIndex = index;
                }
                if (index > m_DownIndex)
                {
                    showIndex = index - 1;
                }
            }

            itemCtrl.Refresh(m_Activity, m_RankList[showIndex], this);
        }

        return item;
    }

    Vector2 OnGetItemSize(int index)
    {
        // Every row, tip rows included, uses this one fixed size.
        return new Vector2(592, 76);
    }

    public void OnHelp()
    {
        // Picks the help page by the current task type; any other type opens nothing.
        switch (m_Activity.CurrTaskType)
        {
            case ActivityTaskType.ServeCustomer:
                Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/common_help", null, "help_worldchefCustomer");
                break;
            case ActivityTaskType.GetCoin:
                Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/common_help", null, "help_worldchefCoin");
                break;
            case ActivityTaskType.ServeFood:
                Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/common_help", null, "help_worldchefFood");
                break;
            case ActivityTaskType.PassLevel:
                Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/common_help", null, "help_worldchefLevel");
                break;
            default: break;
        }
    }

    public void OnHelpStage()
    {
        Singleton<UIManager>.Instance.ShowSubPopWindow("WorldChef/Prefabs/ck7_league_help");
    }

    void OnDestroy(){
        // Drops the cached icon sprites when the popup is destroyed.
        m_IconCache.Clear();
    }
}
