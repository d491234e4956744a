/*
 * Friend popup with three tabs (send gift, invite, ask gift) that loads a friend list from the
 * social service and shows it three per row in a recycling scroll view. It sends gifts, gift
 * requests or invites to the checked friends. Choosing a tab goes through SelectedTableMark, which
 * resets the view and checks the friends permission before loading; loaded friends fill
 * m_TotalFriendsList, and m_FriendsToShowList is the filtered part that OnGetItemByIndex draws.
 * Row items report checks back through SelectOne into m_SelectDic, which OnSend reads. Invite
 * times are kept on the device as JSON under m_Invide, keyed by hashed user name, so that recently
 * invited friends can be hidden.
 */
using System;
using System.Collections.Generic;
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Record of when each hashed friend name was last invited, saved as JSON through JsonUtility,
/// which needs the Serializable attribute and public fields.
/// </summary>
[Serializable]
public class FriendInviteData
{
    [Serializable]
    public class Data
    {
        public string id;
        public long time;
    }

    public List<Data> list = new List<Data>();

    /// <summary>
    /// Upsert: overwrites the time of an existing id, otherwise appends a new entry, so an id added
    /// only through here appears once.
    /// </summary>
    public void SetData(string id, long time)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == id)
            { 
                list[i].time = time;
                return;
            }
        }
        Data newData = new Data();
        newData.id = id;
        newData.time = time;
        list.Add(newData);
    }

    /// <summary>
    /// Linear search that returns 0 for an unknown id, which callers treat as never invited.
    /// </summary>
    public long GetTime(string id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == id)
            {
                return list[i].time;
            }
        }
        return 0;
    }
}

public class FriendController : UIPopWindow
{
    public FriendTableMark m_SendGiftTab;
    public FriendTableMark m_InviteTab;
    public FriendTableMark m_AskGiftTab;

    public SuperScrollView.LoopListView2 m_ScrollView;
    public InputField m_NameInput;
    public GameObject m_SelectAll;
    public GameObject m_SelectNode;
    public GameObject m_Permission;
    public Text m_FriendTip;
    public Button m_SendButton;

    /// <summary>
    /// Count of m_FriendsToShowList as last pushed to the scroll view; GetLineCount derives the row
    /// count from it.
    /// </summary>
    [HideInInspector]
    public int m_Size = 0;

    /// <summary>
    /// Friend slots per scroll row; OnGetItemByIndex indexes FriendLine.m_Items up to this count,
    /// so each row prefab needs at least this many items.
    /// </summary>
    const int m_ItemCountPerRow = 3;

    /// <summary>
    /// Key of the invite-time JSON in LocalStorage global strings.
    /// </summary>
    const string m_Invide = "invide_Data";

    /// <summary>
    /// Friends currently drawn, a subset of m_TotalFriendsList after search, invite filtering or
    /// removal.
    /// </summary>
    public List<FriendInfo> m_FriendsToShowList = new List<FriendInfo>();
    List<FriendInfo> m_TotalFriendsList = new List<FriendInfo>();
    /// <summary>
    /// Checked state per userId; cleared on every list refresh, so checks do not survive a reload
    /// or a search.
    /// </summary>
    Dictionary<string, bool> m_SelectDic = new Dictionary<string, bool>();

    private FriendTableMark selectedTableMark = null;
    /// <summary>
    /// Setting a tab unselects the previous one, highlights the new one and reloads the list; the
    /// tab handlers skip setting the tab that is already selected.
    /// </summary>
    private FriendTableMark SelectedTableMark
    {
        get { return selectedTableMark; }
        set
        {
            if (selectedTableMark != null)
                selectedTableMark.Selected = false;
            selectedTableMark = value;
            if (selectedTableMark != null)
            {
                selectedTableMark.Selected = true;
                ShowShopDisplay(selectedTableMark.Type);
            }
        }
    }

    /// <summary>
    /// Avatar sprites loaded by FriendItem, keyed by userId and shared by all rows so recycled
    /// cells need not reload them; emptied in OnDestroy.
    /// </summary>
    public Dictionary<string, UnityEngine.Sprite> m_IconCache = new Dictionary<string, UnityEngine.Sprite>();

    /// <summary>
    /// Clears every tab highlight and hides select-all, the permission prompt and the tip, starts
    /// the scroll view with rows for the current m_Size, then selects the tab given in arg.
    /// </summary>
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        this.m_SendGiftTab.Selected = false;
        this.m_InviteTab.Selected = false;
        this.m_AskGiftTab.Selected = false;
        this.m_SelectAll.SetActive(false);
        this.m_Permission.SetActive(false);
        this.m_FriendTip.gameObject.SetActive(false);
        this.m_ScrollView.InitListView(GetLineCount(), OnGetItemByIndex);

        FriendTableType friendType = FriendTableType.SendGift;
        // arg, when not null, must be a boxed FriendTableType or the cast throws; null falls back
        // to the send gift tab.
        if (arg != null)
            friendType = (FriendTableType)arg;
        switch (friendType)
        {
            case FriendTableType.SendGift:
                {
                    OnSendGift();
                }
                break;
            case FriendTableType.Invite:
                {
                    OnInvite();
                }
                break;
            case FriendTableType.AskGift:
                {
                    OnAskGift();
                }
                break;
            default:
                break;
        }
    }

    private void OnDestroy()
    {
        m_IconCache.Clear();
    }

    /// <summary>
    /// type is not read; every tab reloads through RefreshFriends, which decides what to load from
    /// SelectedTableMark.
    /// </summary>
    void ShowShopDisplay(FriendTableType type)
    {
        this.m_SelectAll.SetActive(false);
        m_Size = 0;
        RefreshFriends();
    }

    /// <summary>
    /// Rounds up: m_Size 7 gives 7 / 3 = 2 with remainder 1, so 3 rows.
    /// </summary>
    int GetLineCount()
    {
        int count = m_Size / m_ItemCountPerRow;
        if (m_Size % m_ItemCountPerRow > 0)
        {
            count++;
        }
        return count;
    }

    void RefreshFriends()
    {
        // Without the user_friends permission the list is not loaded and the permission prompt is
        // shown instead.
        Singleton<OldSocialManager>.Instance.HasPermission("user_friends", (ret, status) =>
        {
            if (ret)
            {
                RefreshFriendsList();
            }
            else
            {
                RefreshPermission(false);
            }
        });
    }
    /// <summary>
    /// The prompt shows only when permission is missing; the send button and selection controls
    /// show only when it is present.
    /// </summary>
    void RefreshPermission(bool havePermission)
    {
        m_Permission.SetActive(!havePermission);
        m_SendButton.gameObject.SetActive(havePermission);
        m_SelectNode.SetActive(havePermission);
    }

    /// <summary>
    /// Both branches start by clearing the lists and the selection and showing the loading
    /// indicator, which each callback hides.
    /// </summary>
    void RefreshFriendsList()
    {
        Singleton<UIManager>.Instance.ShowIndicator();

        m_SelectDic.Clear();
        m_FriendsToShowList.Clear();
        m_TotalFriendsList.Clear();
        // Send and ask tabs list game friends; the invite tab lists invitable friends.
        if (SelectedTableMark == m_SendGiftTab || SelectedTableMark == m_AskGiftTab)
        {
            Singleton<OldSocialManager>.Instance.GetGameFriends((int ret, List<FriendInfo> list) =>
            {
                if (ret == 0)
                {
                    m_FriendsToShowList = new List<FriendInfo>(list);
                    m_TotalFriendsList = new List<FriendInfo>(list);
                    m_Size = m_FriendsToShowList.Count;
                    // Stores the game friend count in basic storage when it changed.
                    var extraMsg = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
                    if (extraMsg.inFriends != m_FriendsToShowList.Count)
                        extraMsg.inFriends = m_FriendsToShowList.Count;
                    // GetGiftsFrom drops friends already handled today and refreshes the view, so
                    // this branch does not refresh it directly on success.
                    GetGiftsFrom();
                }
                else
                {
                    m_FriendsToShowList.Clear();
                    m_TotalFriendsList.Clear();
                }
                Singleton<UIManager>.Instance.HideIndicator();
            });
        }
        else
        {
            Singleton<OldSocialManager>.Instance.GetInvitableFriends((int ret, List<FriendInfo> list) =>
            {
                if (ret == 0)
                {
                    // Previously saved invite times, or an empty record when none are stored.
                    string inviteStr = LocalStorage.GetGlobalString(m_Invide);
                    FriendInviteData inviteData = null;
                    if (!string.IsNullOrEmpty(inviteStr))
                    {
                        inviteData = JsonUtility.FromJson<FriendInviteData>(inviteStr);
                    }
                    else
                    {
                        inviteData = new FriendInviteData();
                    }
                    // Milliseconds in one day, added to the stored invite time below.
                    int oneDayTime = 24 * 3600 * 1000;
                    for (int i = 0; i < list.Count; i++)
                    {
                        string nameHash = Sha1.HashEx(list[i].userName);
                        // A friend is listed if never invited, or if the day of the last invite
                        // time plus 24 hours is before the current server day, so a friend invited
                        // on one day stays hidden that day and the next.
                        if (inviteData.GetTime(nameHash) == 0 || Utils.GetDayByMillSeconds(inviteData.GetTime(nameHash) + oneDayTime) < Utils.GetDayByMillSeconds(Singleton<NetworkManager>.Instance.serverTime))
                        {
                            m_FriendsToShowList.Add(list[i]);
                            m_TotalFriendsList.Add(list[i]);
                        }
                    }
                    // outFriends gets the full invitable count, taken before the invite filter.
                    var extraMsg = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
                    if (extraMsg.outFriends != list.Count)
                        extraMsg.outFriends = list.Count;
                }
                else
                {
                    m_FriendsToShowList.Clear();
                    m_TotalFriendsList.Clear();
                }
                RefreshScrollview();

                Singleton<UIManager>.Instance.HideIndicator();
            });
        }
    }

    /// <summary>
    /// Fetches gift records and removes from both lists each friend who is the target of a matching
    /// record created on the current server day, unless IsTestSocial is set.
    /// </summary>
    void GetGiftsFrom()
    {
        C2SGetGiftFrom msg = new C2SGetGiftFrom();
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(msg, (obj, response) =>
        {
            Singleton<UIManager>.Instance.HideIndicator();
            var rsp = obj as S2CGetGiftFrom;
            if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                var list = rsp.data;
                for (int i = 0; i < list.Count; i++)
                {
                    var gift = list[i];
                    // Only type 0 records count; on the ask tab records with status 0 or 1 are
                    // skipped, on the send tab ask records and status 2 or 3 are skipped.
                    if (gift.type == 0)
                    {
                        if (SelectedTableMark == m_AskGiftTab)
                        {
                            if (gift.status == 0 || gift.status == 1)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (gift.ask || gift.status == 2 || gift.status == 3)
                            {
                                continue;
                            }
                        }
                        // createdAt becomes a timestamp in seconds and is compared by day with
                        // serverTime, which is in milliseconds.
                        int day = Utils.GetDayBySeconds(Utils.GetTimestampFromJSISOTime(gift.createdAt));
                        if (Utils.GetDayByMillSeconds(Singleton<NetworkManager>.Instance.serverTime) == day && !Singleton<BackgroundDataManager>.Instance.IsTestSocial)
                        {
                            RemoveSendableFriend(gift.to);
                        }
                    }
                }
                RefreshScrollview();
            }

        }, ((long arg1, string arg2) =>
        {
            RefreshScrollview();
            Singleton<UIManager>.Instance.HideIndicator();
        }));
    }

    /// <summary>
    /// Removes the first entry with this userId from both lists and ignores a missing id; callers
    /// refresh the view afterwards.
    /// </summary>
    void RemoveSendableFriend(string fbId)
    {
        int idx = m_FriendsToShowList.FindIndex(item => item.userId == fbId);
        if (idx >= 0) m_FriendsToShowList.RemoveAt(idx);
        idx = m_TotalFriendsList.FindIndex(item => item.userId == fbId);
        if (idx >= 0) m_TotalFriendsList.RemoveAt(idx);
    }

    /// <summary>
    /// Searches m_TotalFriendsList only, so a friend already removed from it yields null.
    /// </summary>
    FriendInfo GerFriendInfo(string id)
    {
        for (int i = 0; i < m_TotalFriendsList.Count; i++)
        {
            if (id == m_TotalFriendsList[i].userId)
            {
                return m_TotalFriendsList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Row builder for the scroll view: row index covers friends index*3 to index*3+2. With 7
    /// friends, row 2 shows friend 6 in slot 0 and hides slots 1 and 2.
    /// </summary>
    SuperScrollView.LoopListViewItem2 OnGetItemByIndex(SuperScrollView.LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        SuperScrollView.LoopListViewItem2 item = listView.NewListViewItem("Line");
        FriendLine itemScript = item.GetComponent<FriendLine>();
        // Init runs once per pooled row object, not on each reuse.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }
        int firstItemData = index * m_ItemCountPerRow;
        for (int j = 0; j < m_ItemCountPerRow; j++)
        {
            int count = firstItemData + j;
            if (count >= m_FriendsToShowList.Count)
            {
                itemScript.m_Items[j].gameObject.SetActive(false);
            }
            else if (count < m_FriendsToShowList.Count)
            {
                itemScript.m_Items[j].gameObject.SetActive(true);
                itemScript.m_Items[j].Show(m_FriendsToShowList[count], count, this, IsSelect(m_FriendsToShowList[count].userId));
            }
            else
            {
                itemScript.m_Items[j].gameObject.SetActive(false);
            }
        }
        return item;
    }

    /// <summary>
    /// Pushes m_FriendsToShowList to the view: resets select-all and all checks, recomputes m_Size
    /// and the row count, and redraws visible rows. When nothing is listed it shows a tip text key
    /// for the current tab.
    /// </summary>
    void RefreshScrollview()
    {
        m_SelectAll.SetActive(false);
        m_Size = m_FriendsToShowList.Count;
        m_SelectDic.Clear();
        m_ScrollView.SetListItemCount(GetLineCount(), true);
        m_ScrollView.RefreshAllShownItem();

        if (m_Size == 0)
        {
            m_FriendTip.gameObject.SetActive(true);
            if (SelectedTableMark == m_SendGiftTab)
            {
                m_FriendTip.text = "ui_friend_sendall";
            }
            else if (SelectedTableMark == m_AskGiftTab)
            {
                m_FriendTip.text = "ui_friend_askall";
            }
            else if (SelectedTableMark == m_InviteTab)
            {
                m_FriendTip.text = "ui_friend_inviteall";
            }
        }
        else
        {
            m_FriendTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Records one friend's check state; called by FriendItem clicks and by OnSelectAll.
    /// </summary>
    public void SelectOne(string fbId, bool isSelect)
    {
        if (!m_SelectDic.ContainsKey(fbId))
        {
            m_SelectDic.Add(fbId, isSelect);
        }
        else
        {
            m_SelectDic[fbId] = isSelect;
        }
    }

    bool IsSelect(string fbId)
    {
        if (!m_SelectDic.ContainsKey(fbId))
        {
            return false;
        }
        return m_SelectDic[fbId];
    }

    /// <summary>
    /// Sends energy when isAsk is false and asks for energy when it is true, to the checked
    /// friends. The daily send counter sdC restarts when its date sdDt is not the current server
    /// day, and sending stops once friendSendEnergyLimit is reached.
    /// </summary>
    void OnEnergyAction(bool isAsk)
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageGift extraMsg = storage.gift;
        if (!Utils.IsSameDayByMillSeconds(extraMsg.sdDt, Singleton<NetworkManager>.Instance.serverTime))
        {
            extraMsg.sdC = 0;
        }
        if (!isAsk && extraMsg.sdC >= Singleton<Globals>.Instance.V.friendSendEnergyLimit)
        {
            return;
        }
        List<string> targets = new List<string>();
        // Collects checked ids, capped at the limit for each action and, when sending, at what is
        // left for the day: limit 10 and sdC 7 stop after 3 targets.
        foreach (KeyValuePair<string, bool> kPair in m_SelectDic)
        {
            if (kPair.Value)
            {
                targets.Push(kPair.Key);
            }
            if (targets.Count >= Singleton<Globals>.Instance.V.friendSendEnergyLimit)
            {
                break;
            }
            if (!isAsk && extraMsg.sdC + targets.Count >= Singleton<Globals>.Instance.V.friendSendEnergyLimit)
            {
                break;
            }
        }
        if (targets.Count == 0)
        {
            return;
        }

        string content = "ui_energy_ask";
        Singleton<UIManager>.Instance.ShowIndicator();
        // The social message goes out first; only the ids it reports as successful are sent on to
        // the game server.
        Singleton<OldSocialManager>.Instance.SendMessageToFriends(targets, content, (errno, successFriendIds) =>
        {
            if (errno == 0 && successFriendIds.Length > 0)
            {
                C2SSendGifts msg = new C2SSendGifts();
                msg.targets = new List<string>(successFriendIds);
                msg.ask = isAsk;
                msg.content = new SendGiftData();
                Singleton<LogMan>.Instance.EnergyExchangeRecord(isAsk ? "ask" : "send", successFriendIds.Length);
                Singleton<NetworkManager>.Instance.Send(msg, (obj, response) =>
                {
                    Singleton<UIManager>.Instance.HideIndicator();
                    S2CSendGifts rsp = obj as S2CSendGifts;
                    if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        if (rsp.data != null && rsp.data.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> kPair in rsp.data)
                            {
                                string key = kPair.Key;
                                string value = kPair.Value;
                                // Friends whose result is "ok" are removed from the lists.
                                if (value == "ok")
                                {
                                    RemoveSendableFriend(key);
                                }
                            }
                            // The daily send count grows by the number of returned entries, and
                            // its date is set to the server time.
                            if (!isAsk)
                            {
                                extraMsg.sdDt = Singleton<NetworkManager>.Instance.serverTime;
                                extraMsg.sdC += rsp.data.Count;
                            }
                        }

                        RefreshScrollview();
                    }

                }, (arg1, arg2) =>
                {
                    Singleton<UIManager>.Instance.HideIndicator();
                });
            }
            else
            {
                Singleton<UIManager>.Instance.HideIndicator();
            }
        });
    }

    /// <summary>
    /// Invites the checked friends up to the daily friendInviteLimit, counted in iC, which restarts
    /// when iDt is not the current server day. Limit 20 with iC 18 takes at most 2 targets.
    /// </summary>
    void OnInviteFriend()
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageGift extraMsg = storage.gift;
        if (!Utils.IsSameDayByMillSeconds(extraMsg.iDt, Singleton<NetworkManager>.Instance.serverTime))
        {
            extraMsg.iC = 0;
        }
        if (extraMsg.iC >= Singleton<Globals>.Instance.V.friendInviteLimit)
        {
            return;
        }

        bool needContinue = false;

        List<string> targets = new List<string>();
        foreach (KeyValuePair<string, bool> kPair in m_SelectDic)
        {
            if (kPair.Value)
            {
                targets.Push(kPair.Key);
            }
            if (extraMsg.iC + targets.Count >= Singleton<Globals>.Instance.V.friendInviteLimit)
            {
                break;
            }
        }
        if (targets.Count == 0)
        {
            return;
        }
        string content = "ui_energy_invite";
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<OldSocialManager>.Instance.InviteFriends(targets, content, (errno, successFriendIds) =>
        {
            Singleton<UIManager>.Instance.HideIndicator();
            if (errno == 0)
            {
                Singleton<LogMan>.Instance.EnergyExchangeRecord("invite", successFriendIds.Length);
                // Stamps each target found in m_TotalFriendsList with the current server time
                // under its hashed name, then saves the record back.
                string inviteStr = LocalStorage.GetGlobalString(m_Invide);
                FriendInviteData inviteData = null;
                if (!string.IsNullOrEmpty(inviteStr))
                {
                    inviteData = JsonUtility.FromJson<FriendInviteData>(inviteStr);
                }
                else
                {
                    inviteData = new FriendInviteData();
                }

                int outFriends = inviteData != null ? inviteData.list.Count : 0;
                long curServerTime = Singleton<NetworkManager>.Instance.serverTime;
                for (int i = 0; i < targets.Count; i++)
                {
                    FriendInfo info = GerFriendInfo(targets[i]);
                    if (info != null)
                    {
                        inviteData.SetData(Sha1.HashEx(info.userName), curServerTime);
                    }
                    outFriends++;
                }

                LocalStorage.SetGlobalString(m_Invide, JsonUtility.ToJson(inviteData));

                // Rebuilds the shown list with the same filter used when loading, makes it the new
                // total list, then removes the targets by id.
                m_FriendsToShowList.Clear();
                int oneDayTime = 24 * 3600 * 1000;
                for (int i = 0; i < m_TotalFriendsList.Count; i++)
                {
                    string nameHash = Sha1.HashEx(m_TotalFriendsList[i].userName);
                    if (inviteData.GetTime(nameHash) == 0 || Utils.GetDayByMillSeconds(inviteData.GetTime(nameHash) + oneDayTime) < Utils.GetDayByMillSeconds(curServerTime))
                    {
                        m_FriendsToShowList.Add(m_TotalFriendsList[i]);
                    }
                }
                m_TotalFriendsList = new List<FriendInfo>(m_FriendsToShowList);
                for (int i = 0; i < targets.Count; i++)
                {
                    RemoveSendableFriend(targets[i]);
                }
                RefreshScrollview();
                // One friendInviteReward is granted for each multiple of friendInviteMinCount
                // crossed. With minCount 5, iC 3 and 4 successes: lastR 0, newCount 7, newR 1, so
                // one reward.
                extraMsg.iDt = Singleton<NetworkManager>.Instance.serverTime;
                int lastR = extraMsg.iC / Singleton<Globals>.Instance.V.friendInviteMinCount;
                int newCount = extraMsg.iC + successFriendIds.Length;
                int newR = newCount / Singleton<Globals>.Instance.V.friendInviteMinCount;
                extraMsg.iC = newCount;
                DebugUtil.Log("invite friend total = {0},lastR = {1}, newR = {2}, minCount = {3}", successFriendIds.Length, lastR, newR, Singleton<Globals>.Instance.V.friendInviteMinCount);
                int rewardEnergy = 0;
                if (newR > lastR)
                {
                    rewardEnergy = (newR - lastR) * Singleton<Globals>.Instance.V.friendInviteReward;
                }
                if (rewardEnergy > 0)
                {
                    TableProps prop = TableManager.GetPropsByID(3);
                    string desc = "";
                    if (prop != null && !string.IsNullOrEmpty(prop.title))
                    {
                        desc = string.Format(JALDATIX.Localization.L(EnumTextKey.key_props_get), rewardEnergy, prop.title.L());
                    }
                    // The energy is added inside the message box callback, not when the box is
                    // shown.
                    GameUtils.ShowTextureMsgBox(3, rewardEnergy, desc, () =>
                    {
                        if (needContinue)
                        {
                            OnInvite();
                        }
                        Singleton<EnergyManager>.Instance.AddEnergy(rewardEnergy, "social");
                    });
                }
                else
                {
                    if (needContinue)
                    {
                        OnInvite();
                    }
                }
            }
        });
    }

    #region button callbacks

    /// <summary>
    /// Tab handlers ignore a click on the tab already selected, so the list is not reloaded.
    /// </summary>
    public void OnSendGift()
    {
        if (SelectedTableMark == m_SendGiftTab)
        {
            return;
        }
        SelectedTableMark = m_SendGiftTab;
    }

    public void OnInvite()
    {
        if (SelectedTableMark == m_InviteTab)
        {
            return;
        }
        SelectedTableMark = m_InviteTab;
    }

    public void OnAskGift()
    {
        if (SelectedTableMark == m_AskGiftTab)
        {
            return;
        }
        SelectedTableMark = m_AskGiftTab;
    }

    /// <summary>
    /// The select-all marker's active state serves as the toggle; it checks or unchecks only the
    /// friends now shown and redraws the visible rows.
    /// </summary>
    public void OnSelectAll()
    {
        m_SelectAll.SetActive(!m_SelectAll.activeSelf);
        for (int i = 0; i < m_FriendsToShowList.Count; i++)
        {
            SelectOne(m_FriendsToShowList[i].userId, m_SelectAll.activeSelf);
        }
        m_ScrollView.RefreshAllShownItem();
    }

    /// <summary>
    /// Runs the current tab's action; nothing happens while no tab is selected.
    /// </summary>
    public void OnSend()
    {
        if (SelectedTableMark == m_SendGiftTab || SelectedTableMark == m_AskGiftTab)
        {
            OnEnergyAction(SelectedTableMark == m_AskGiftTab);
        }
        else if (SelectedTableMark == m_InviteTab)
        {
            OnInviteFriend();
        }
    }

    /// <summary>
    /// Case-insensitive substring match on userName over the total list; an empty query matches
    /// everyone. The refresh clears existing checks.
    /// </summary>
    public void OnSearch()
    {
        string userName = m_NameInput.text;
        m_FriendsToShowList.Clear();
        for (int i = 0; i < m_TotalFriendsList.Count; i++)
        {
            if (m_TotalFriendsList[i].userName.IndexOf(userName, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                m_FriendsToShowList.Add(m_TotalFriendsList[i]);
            }
        }
        RefreshScrollview();
    }

    /// <summary>
    /// Asks for the user_friends permission; when granted, the prompt is hidden and the list is
    /// loaded.
    /// </summary>
    public void OnPermission()
    {
        Singleton<OldSocialManager>.Instance.RequestPermission("user_friends", (ret, errmsg) =>
        {
            if (ret)
            {
                RefreshPermission(true);
                RefreshFriends();
            }
            else
            {
                RefreshPermission(false);
            }
        });
    }

    #endregion
}
