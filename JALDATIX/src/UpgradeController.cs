/*
 * Runs the upgrade list screen for one map. Init keeps the map's upgrade entries of a single type,
 * builds a queue of recommendations, picks a starting row and lays the items out in pooled lines
 * inside a scroll view. Clicking an item selects it and refreshes the detail panel, whose buy
 * button calls OnUpgrade. OnUpgrade checks coin and medal balances, then either opens a
 * buy-currency popup or upgrades at once and plays the effect. While the effect runs, clicks and
 * further upgrades are blocked until ShowUpgradeEffectEnd refreshes the detail panel and every
 * item. A first-time guide can drive one upgrade on the buy button that charges no currency.
 */
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeController : MonoBehaviour, IEventHandler<GuideSkipEvent>
{
    public enum OpenType
    {
        Normal,
        LevelSuccess,
        LevelFail,
        Debug
    }

    /// <summary>
    /// Parameters for Init; rootController's userClickUpgrade decides whether the hand guide is
    /// shown.
    /// </summary>
    public class UpgradeArg
    {
        public int mapId;
        public OpenType type;
        public UpgradeType upgradeType;
        public UnityEngine.U2D.SpriteAtlas m_MapAtlas;
        public LevelBeginAndUpgradeController rootController;
    }

    public ScrollRect m_ScrollView;
    public UpgradeItemController m_UpgradeItemPrefab;

    #region variables

    private UpgradeSubItemController m_SelectedUpgradeItem;

    private UpgradeData _selectedUpgradeData;
    private TableUpgrade _selectedUpgradeTableData;

    /// <summary>
    /// Visible upgrade entries of the chosen type, sorted by rank order; an item's index here is
    /// the index RefreshItem uses to look up its data.
    /// </summary>
    private List<UpgradeItemData> m_CanUpgrade = new List<UpgradeItemData>();
    private UpgradeTableData m_UpgradeTableData;

    public UpgradeDetailController m_DetailController;

    public UpgradeEffect m_EffectNode;

    public GameObject handGuide;
    public Sprite LockSprite;

    private List<UpgradeItemController> m_UpgradeItemLines = new List<UpgradeItemController>();
    /// <summary>
    /// Lines released by Init are kept here hidden, and InitScrollView reuses them before it
    /// instantiates the prefab again.
    /// </summary>
    private Stack<UpgradeItemController> m_UpgradeItemLinePool = new Stack<UpgradeItemController>();
    /// <summary>
    /// Filled in the same order as m_CanUpgrade; RefreshAllItems pairs slot i with entry i.
    /// </summary>
    private List<UpgradeSubItemController> m_UpgradeSubItems = new List<UpgradeSubItemController>();
    private LevelCurrencyController _currencyCtr;

    [HideInInspector]
    public StorageMap m_StorageMap;
    /// <summary>
    /// Id of the first recommended upgrade not yet reached, or 0 when none remains; see
    /// UpdateCurrRecommend.
    /// </summary>
    public int m_CurrentRecommend;
    public UnityEngine.U2D.SpriteAtlas m_MapAtlas;

    /// <summary>
    /// A negative value means the height is not measured yet; OnScroll caches both heights on its
    /// first call after the scroll view is built.
    /// </summary>
    private float _scrollHeight = -1f;
    private float _contentHeight = -1f;

    /// <summary>
    /// Recommended upgrade ids in order; UpdateCurrRecommend drops finished ones from the front.
    /// </summary>
    private Queue<int> _recommendList = new Queue<int>();
    private List<ReadNewUpgradeData> _readNewUpgradeDatas;
    private int _currUnlockLevel;
    private int _currPassedLevel;
    private int m_SelectRow;
    public float m_NewDuration = 1f;

    private bool m_ScrollInited = false;

    public int MapId = 1;

    private OpenType m_OpenType;
    private UpgradeType m_UpgradeType;
    #endregion

    /// <summary>
    /// Set while the upgrade effect plays; OnClickItem and OnUpgrade return early until
    /// ShowUpgradeEffectEnd clears it.
    /// </summary>
    private bool m_IsPlayUpgradEffectIng = false;
    /// <summary>
    /// True while the upgrade guide is active; upgrades done in that state skip the affordability
    /// popup and charge nothing.
    /// </summary>
    private bool m_HasGuide = false;
    private bool m_AfterGuide = false;
    /// <summary>
    /// Puts the effect node on the sorting order of the canvas on the parent object; this needs the
    /// object to have a parent transform.
    /// </summary>
    private void Start()
    {
        Canvas canvas = gameObject.transform.parent.GetComponent<Canvas>();
        if (canvas != null && m_EffectNode != null)
        {
            m_EffectNode.SetOrder(canvas.sortingOrder);
        }
    }

    /// <summary>
    /// Destroys the currency controller object together with this one and stops listening for guide
    /// skips, even when Init never subscribed.
    /// </summary>
    private void OnDestroy()
    {
        m_MapAtlas = null;
        if (_currencyCtr)
        {
            Destroy(_currencyCtr.gameObject);
        }

        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
    }

    /// <summary>
    /// The Init* calls must stay in this order. InitScrollData sets _currUnlockLevel for
    /// InitRecommendList, which sets m_CurrentRecommend for InitSelectRow, which sets m_SelectRow
    /// and m_HasGuide. InitScrollView must build the lines before StartGuide or DelayJumpToIndex
    /// index into m_UpgradeItemLines.
    /// </summary>
    public void Init(UpgradeArg arg)
    {
        m_OpenType = arg.type;
        m_UpgradeType = arg.upgradeType;
        MapId = arg.mapId;
        m_MapAtlas = arg.m_MapAtlas;
        rootController = arg.rootController;

        m_ScrollInited = false;

        // Returns every line from an earlier Init to the pool, hidden, so a second Init reuses
        // them instead of instantiating more.
        foreach (UpgradeItemController item in m_UpgradeItemLines)
        {
            item.gameObject.SetActive(false);
            m_UpgradeItemLinePool.Push(item);
        }
        m_UpgradeItemLines.Clear();
        m_UpgradeSubItems.Clear();
        m_CanUpgrade.Clear();
        // Copies made from the prefab therefore start inactive; InitScrollView activates each line
        // it uses.
        m_UpgradeItemPrefab.gameObject.SetActive(false);

        if (m_ScrollInited)
        {
            for (int i = 0; i < m_CanUpgrade.Count; i++)
            {
                if (m_CanUpgrade[i].Data == _selectedUpgradeData)
                {
                    break;
                }
            }
            return;
        }


        m_DetailController.SetParent(this);
        handGuide.SetActive(rootController.userClickUpgrade);
        m_UpgradeTableData = MainDataManager.Instance.GetUpgradeTableData(MapId);
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        m_StorageMap = storage.mapProxy.GetStorageMap(MapId, true);

        InitScrollData();
        InitRecommendList();
        InitReadNewUpgradeDatas();
        InitSelectRow();
        InitScrollView();
        // The guide path subscribes to GuideSkipEvent so OnNotify can cancel it; without a guide
        // the view only scrolls to the selected row's line.
        if (m_HasGuide)
        {
            StartCoroutine(StartGuide());
            EventManager.Instance.Subscribe<GuideSkipEvent>(this);
        }
        else
        {
            if (GetFocusLine(m_SelectRow) >= 0)
                StartCoroutine(DelayJumpToIndex(m_SelectRow));
        }
    }

    public void OnShowOver()
    {
        m_ScrollView.enabled = true;
    }

    public void OnHideBack()
    {
        m_ScrollView.enabled = false;
    }

    /// <summary>
    /// The focus runs only after three end-of-frame waits, not in the frame in which InitScrollView
    /// activated the lines.
    /// </summary>
    private IEnumerator DelayJumpToIndex(int jumpIndex)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        UIUtils.ScrollRectFocusTo(m_ScrollView, m_UpgradeItemLines[GetFocusLine(jumpIndex)].transform as RectTransform);
    }

    /// <summary>
    /// Calling GetNewestLevel with true gives _currPassedLevel (0 when there is none), and with
    /// false gives _currUnlockLevel (-1 when there is none); both take the id of that level's first
    /// stage. RefreshItem locks an item when _currPassedLevel is below its unlock level.
    /// </summary>
    private void InitScrollData()
    {
        WorldLevelData currLevel = MainDataManager.Instance.GetNewestLevel(MapId, true);
        if (currLevel != null)
        {
            _currPassedLevel = currLevel.stages[0].id;
        }
        else
        {
            _currPassedLevel = 0;
        }
        
        currLevel = MainDataManager.Instance.GetNewestLevel(MapId, false);
        if (currLevel != null)
        {
            _currUnlockLevel = currLevel.stages[0].id;
        }
        else
        {
            _currUnlockLevel = -1;
        }

        m_CanUpgrade.Clear();
        // Keeps entries marked m_CanShow whose type matches the requested type, and flags those at
        // or above their max level.
        foreach (var data in m_UpgradeTableData.GetUpgradeDic())
        {
            if (data.Value.m_CanShow)
            {
                bool isMaxLevel = GetCurrentLevel(data.Value.m_Type, data.Value.m_TargetId, data.Value.m_MaxLevel) >= data.Value.m_MaxLevel;
                if (data.Value.m_Type == m_UpgradeType)
                {
                    m_CanUpgrade.Add(new UpgradeItemData(data.Value, isMaxLevel));
                }
            }
        }

        // Sorts ascending by m_RankOrder; for example, ranks 3, 1, 2 display in the order 1, 2, 3.
        m_CanUpgrade.Sort((UpgradeItemData ud1, UpgradeItemData ud2) => ud1.Data.m_RankOrder.CompareTo(ud2.Data.m_RankOrder));
    }

    /// <summary>
    /// The default row is the first entry that contains the current recommendation id, otherwise
    /// row 0; for example, a match in the third entry gives row 2. A triggered guide stays on only
    /// when the UIGuider singleton exists and is running, and the row then moves to the entry
    /// targeted by guide 50005.
    /// </summary>
    private void InitSelectRow()
    {
        int currRow = 0;
        for (int i = 0; i < m_CanUpgrade.Count; i++)
        {
            UpgradeItemData item = m_CanUpgrade[i];
            if (item.Data.ContainsId(m_CurrentRecommend))
            {
                break;
            }
            currRow++;
        }
        
        if (currRow >= m_CanUpgrade.Count)
        {
            currRow = 0;
        }
        m_SelectRow = currRow;
        m_HasGuide = GuideUtils.IsGuideTrigged(UIGuideStep.Upgrade);
        if (m_HasGuide && SingletonOnce<UIGuider>.Instance != null && SingletonOnce<UIGuider>.Instance.IsRunning)
        {
            int guideUpgradeId = TableManager.GetGuideByID(50005).extraId;
            // With no item matching the guide's target id, currRow ends equal to the list count,
            // and the row selected above is kept.
            currRow = 0;
            foreach (var item in m_CanUpgrade)
            {
                if (item.Data.m_TargetId == guideUpgradeId)
                {
                    break;
                }
                ++currRow;
            }

            if (currRow < m_CanUpgrade.Count)
                m_SelectRow = currRow;
        }
        else
        {
            m_HasGuide = false;
        }
    }

    private void InitRecommendList()
    {
        _recommendList.Clear();
        // Replaces the queue with the one for the current unlock level, then drops entries that
        // are already done.
        _recommendList = UpgradeUtil.Instance.GetRecommendList(MapId, _currUnlockLevel);
        UpdateCurrRecommend();
    }

    /// <summary>
    /// Loads the list once per component; later Init calls keep the in-memory list that
    /// AddReadNewUpgrade has been appending to.
    /// </summary>
    private void InitReadNewUpgradeDatas()
    {
        if (_readNewUpgradeDataInited)
        {
            return;
        }
        _readNewUpgradeDataInited = true;
        _readNewUpgradeDatas = UpgradeUtil.Instance.GetReadNewUpgradeDatas();
    }

    private bool _readNewUpgradeDataInited;
    public bool IsNewUpgrade(int mapId, int upgradeItemId)
    {
        return UpgradeUtil.Instance.IsNewUpgrade(_readNewUpgradeDatas, mapId, upgradeItemId);
    }

    /// <summary>
    /// Records an item as seen only while IsNewUpgrade still reports it as new, so repeated calls
    /// add no duplicates; each addition rewrites the whole stored string.
    /// </summary>
    public void AddReadNewUpgrade(int mapId, int upgradeItemId)
    {
        if (IsNewUpgrade(mapId, upgradeItemId))
        {
            _readNewUpgradeDatas.Add(new ReadNewUpgradeData
            {
                MapId = mapId,
                UpgradeItemId = upgradeItemId
            });
            SaveReadNewUpgradeDatas();
        }
    }

    /// <summary>
    /// Stores each pair as "mapId,itemId" and joins the pairs with "|", with no trailing separator.
    /// For example, (1,5) and (2,7) give "1,5|2,7", and an empty list gives an empty string.
    /// </summary>
    private void SaveReadNewUpgradeDatas()
    {
        StringBuilder content = new StringBuilder();
        for (int i = 0; i < _readNewUpgradeDatas.Count; i++)
        {
            ReadNewUpgradeData data = _readNewUpgradeDatas[i];
            if (i != _readNewUpgradeDatas.Count - 1)
            {
                content.AppendFormat("{0},{1}|", data.MapId, data.UpgradeItemId);
            }
            else
            {
                content.AppendFormat("{0},{1}", data.MapId, data.UpgradeItemId);
            }
        }
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        storage.newUpgrade.readNewUpgrades = content.ToString();
    }

    #region Upgrade functions

    /// <summary>
    /// Gets the select row.
    /// </summary>
    /// <returns>The select row.</returns>
    public int GetSelectRow()
    {
        return m_SelectRow;
    }

    /// <summary>
    /// Raises the click item event.
    /// </summary>
    /// <param name="item">Item.</param>
    public void OnClickItem(UpgradeSubItemController item, bool isLock)
    {
        // Clicks are ignored while the upgrade effect plays.
        if (m_IsPlayUpgradEffectIng)
        {
            return;
        }
        SelectItem(item, isLock);
    }

    /// <summary>
    /// Unselects the previous item, then caches the new item's upgrade data and its table row at
    /// the current level. That row's costCoin and costMedal are what IsCoinEnough, IsMedalEnough
    /// and OnUpgrade check, so an item must be selected before those run. A null item changes
    /// nothing.
    /// </summary>
    public void SelectItem(UpgradeSubItemController item, bool isLock)
    {
        if (item != null)
        {
            // clear previous selected item
            if (m_SelectedUpgradeItem != null)
            {
                m_SelectedUpgradeItem.UnSelected();
            }

            m_SelectedUpgradeItem = item;
            m_SelectedUpgradeItem.Selected();

            _selectedUpgradeData = m_SelectedUpgradeItem.GetUpgradeData();
            _selectedUpgradeTableData = GetUpgradeData(_selectedUpgradeData.m_ItemId, m_SelectedUpgradeItem.GetCurrentLevel());

            m_SelectRow = item.GetRow();
            m_DetailController.Refresh(m_SelectedUpgradeItem.GetUpgradeData(), isLock);
        }
    }
    #endregion

    #region Buy functions

    /// <summary>
    /// A balance equal to the cost counts as enough; for example, a cost of 200 with 200 coins
    /// returns true.
    /// </summary>
    public bool IsCoinEnough()
    {
        if (_selectedUpgradeTableData.costCoin > CoinManager.Instance.GetCoin(false))
        {
            return false;
        }
        return true;
    }

    public bool IsMedalEnough()
    {
        if (_selectedUpgradeTableData.costMedal > MedalManager.Instance.GetMedal())
        {
            return false;
        }
        return true;
    }

    public void OnUpgrade()
    {
        if (m_IsPlayUpgradEffectIng)
        {
            return;
        }

        if (_selectedUpgradeTableData.costCoin < 0)
            throw new UnityException("Cost coin cannot be less than 0 !");

        // The shortfall is clamped at zero; for example, a cost of 500 with 320 coins needs 180,
        // and with 600 coins needs 0. The popup opens only outside the guide and when either
        // currency falls short, and it is given the upgrade and the effect as two callbacks.
        int needCoin = _selectedUpgradeTableData.costCoin  - CoinManager.Instance.GetCoin(false);
        needCoin = needCoin < 0 ? 0 : needCoin;

        int needMedal = _selectedUpgradeTableData.costMedal - MedalManager.Instance.GetMedal();
        needMedal = needMedal < 0 ? 0 : needMedal;

        if (!m_HasGuide && (needCoin > 0 || needMedal > 0))
        {
            Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/coin_not_enough_and_buy", (window)=>
            {
                UpgradeBuyCurrencyDlgCtr dlg = window as UpgradeBuyCurrencyDlgCtr;
                if (dlg)
                {
                    dlg.Init(needCoin, needMedal, () => { DoUpgrade(_selectedUpgradeTableData, _selectedUpgradeData); }, () => { ShowUpgradeEffect(); });
                }
            });
        }
        else
        {
            DoUpgrade(_selectedUpgradeTableData, _selectedUpgradeData);
            ShowUpgradeEffect();
            // 若是升级机器，升级完成后关闭新手指引
            if (_selectedUpgradeTableData.itemId == 1 && !GuideUtils.IsGuideFinished(UIGuideStep.Upgrade))
            {
                GuideUtils.FinishGuide(UIGuideStep.Upgrade);
            }
        }
    }
    #endregion

    /// <summary>
    /// Outside the guide, both currencies are charged at the cost of the selected level's row.
    /// </summary>
    private void DoUpgrade(TableUpgrade upgradeData, UpgradeData currentUpgradeData)
    {
        UpgradeUtil.Instance.AddUpgradedItem(currentUpgradeData);
        if (!m_HasGuide)
        {
            CoinManager.Instance.CostCoin(upgradeData.costCoin, "upgrade", "-1");
            MedalManager.Instance.CostMedal(upgradeData.costMedal, "upgrade", "-1");
        }

        // Upgrade
        int currentLv = m_SelectedUpgradeItem.GetCurrentLevel() + 1;
        // The new level is one above the item's current level, capped at the maximum; for example,
        // level 4 of max 5 becomes 5, and level 5 stays 5. CurrencyChangedEvent then tells
        // listeners to refresh every currency.
        currentLv = Mathf.Min(currentLv, currentUpgradeData.m_MaxLevel);
        m_UpgradeTableData.SetLevel(currentUpgradeData.m_Type, currentUpgradeData.m_TargetId, currentUpgradeData.m_TargetCooks, currentUpgradeData.m_TargetFoods, currentLv);

        EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.All).Trigger();
    }

    /// <summary>
    /// Drops recommendations from the front of the queue while CheckRecommendUpgraded reports them
    /// done. This leaves the first unfinished id in m_CurrentRecommend, or 0 once the queue is
    /// empty; for example, queue [11,12,13] with 11 reached leaves 12.
    /// </summary>
    private void UpdateCurrRecommend()
    {
        if (_recommendList.Count == 0)
        {
            m_CurrentRecommend = 0;
            return;
        }

        m_CurrentRecommend = _recommendList.Peek();
        while (CheckRecommendUpgraded(m_CurrentRecommend))
        {
            _recommendList.Dequeue();
            if (_recommendList.Count == 0)
            {
                m_CurrentRecommend = 0;
                return;
            }
            else
            {
                m_CurrentRecommend = _recommendList.Peek();
            }
        }
    }

    /// <summary>
    /// Uses the first upgrade entry that holds a table row with this id. A row of another upgrade
    /// type counts as done, so it gets skipped; otherwise the id is done when the entry's current
    /// level has reached the row's level. An id found in no entry counts as not done and stays
    /// recommended.
    /// </summary>
    private bool CheckRecommendUpgraded(int recommend)
    {
        foreach (var data in m_UpgradeTableData.GetUpgradeDic())
        {
            UpgradeData upgradeItem = data.Value;
            TableUpgrade ud;
            upgradeItem.TryGetTableUpgradeById(recommend, out ud);
            if (ud != null)
            {
                if (ud.type != (int)m_UpgradeType)
                {
                    return true;
                }
                if (GetCurrentLevel(upgradeItem.m_Type, upgradeItem.m_TargetId, upgradeItem.m_MaxLevel) >= ud.Level)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the current level.
    /// </summary>
    /// <returns>The current level.</returns>
    /// <param name="upgradeType">Upgrade type.</param>
    /// <param name="id">Identifier.</param>
    public int GetCurrentLevel(UpgradeType upgradeType, int id, int maxLevel)
    {
        // Returns the stored level capped at maxLevel, so callers never see a level above the
        // table's last row.
        return Mathf.Min(m_UpgradeTableData.GetCurrentLevel(upgradeType, id), maxLevel);
    }

    /// <summary>
    /// Gets the upgrade data.
    /// </summary>
    /// <returns>The upgrade data.</returns>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="level">Level.</param>
    public TableUpgrade GetUpgradeData(int itemId, int level)
    {
        return m_UpgradeTableData.GetLevelDataByItemId(itemId, level);
    }

    public TableUpgrade GetLevelDataByTargetId(int targetId, int level, UpgradeType type)
    {
        return m_UpgradeTableData.GetLevelDataByTargetId(targetId, level, type);
    }

    #region Upgrade effect
    /// <summary>
    /// The blocking flag, disabled scroll view, disabled buy button and non-interactable items are
    /// set only when an effect node exists; the sound always plays. The effect node receives this
    /// controller as m_Parent.
    /// </summary>
    public void ShowUpgradeEffect()
    {
        if (m_EffectNode != null)
        {
            m_IsPlayUpgradEffectIng = true;
            m_ScrollView.enabled = false;
            m_EffectNode.m_Parent = this;
            m_EffectNode.ShowEffect();
            m_DetailController.ShowUpgradeEff(m_SelectedUpgradeItem.GetUpgradeData());

            m_DetailController.m_BuyButton.enabled = false;

            for (int i = 0; i < m_UpgradeSubItems.Count; i++)
            {
                m_UpgradeSubItems[i].selectButton.interactable = false;
            }
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_UpgradeEffect, false, false, null, 0, true);
    }

    /// <summary>
    /// UpdateCurrRecommend runs before RefreshAllItems so the new-item marks reflect any
    /// recommendation this upgrade completed; the method then re-enables the scroll view and buy
    /// button and raises UpgradeEvent.
    /// </summary>
    public void RefreshDetail()
    {
        m_DetailController.Refresh(m_SelectedUpgradeItem.GetUpgradeData(), false);
        UpdateCurrRecommend();
        m_DetailController.Refresh(m_SelectedUpgradeItem.GetUpgradeData(), false);

        m_ScrollView.enabled = true;
        m_DetailController.m_BuyButton.enabled = true;
        RefreshAllItems();

        EventManager.Instance.Trigger<UpgradeEvent>().Data().Trigger();
    }

    /// <summary>
    /// Undoes the blocking state that ShowUpgradeEffect set, then refreshes through RefreshDetail.
    /// </summary>
    public void ShowUpgradeEffectEnd()
    {
        m_IsPlayUpgradEffectIng = false;

        for (int i = 0; i < m_UpgradeSubItems.Count; i++)
        {
            m_UpgradeSubItems[i].selectButton.interactable = true;
        }

        RefreshDetail();
    }
    #endregion

    #region Scrollview

    /// <summary>
    /// Walks m_CanUpgrade and starts a new line whenever the current one holds ItemMaxCount items,
    /// taking lines from the pool before instantiating the prefab under the scroll content. For
    /// example, seven entries with ItemMaxCount 3 make three lines holding 3, 3 and 1.
    /// </summary>
    private void InitScrollView()
    {
        int index = 0;
        UpgradeItemController item = null;
        int lineCount = 0;
        for (int i = 0; i < m_CanUpgrade.Count; i++)
        {
            if (item == null || index >= item.ItemMaxCount)
            {
                // Create item
                if (m_UpgradeItemLinePool.Count > 0)
                {
                    item = m_UpgradeItemLinePool.Pop();
                    // SetAsLastSibling puts reused lines in the order they are taken.
                    item.transform.SetAsLastSibling();
                }
                else
                {
                    var go = Instantiate(m_UpgradeItemPrefab);
                    go.transform.SetParent(m_ScrollView.content.transform);
                    go.transform.Reset();
                    item = go.GetComponent<UpgradeItemController>();
                }
                item.gameObject.SetActive(true);
                item.Init();
                index = 0;
                lineCount++;
                m_UpgradeItemLines.Add(item);
            }
            UpgradeSubItemController selectedItem = item.GetItem(index);
            if (selectedItem != null)
            {
                RefreshItem(selectedItem, i, true);
                m_UpgradeSubItems.Add(selectedItem);
            }

            index++;
        }

        // fill up to at least three lines
        if (lineCount < 3)
        {
            // Padding lines are activated and initialised but receive no items; for example, two
            // entries fill one line and two empty lines are added.
            for (int j = lineCount; j < 3; j++)
            {
                if (m_UpgradeItemLinePool.Count > 0)
                {
                    item = m_UpgradeItemLinePool.Pop();
                    item.transform.SetAsLastSibling();
                }
                else
                {
                    var go = Instantiate(m_UpgradeItemPrefab);
                    go.transform.SetParent(m_ScrollView.content.transform);
                    go.transform.Reset(); 
                    item = go.GetComponent<UpgradeItemController>();
                }
                item.gameObject.SetActive(true);
                item.Init();
                m_UpgradeItemLines.Add(item);
            }
        }

        m_ScrollInited = true;
    }

    public void OnScroll()
    {
        if (!m_ScrollInited)
            return;
        if (_scrollHeight < 0)
        {
            _scrollHeight = m_ScrollView.GetComponent<RectTransform>().rect.height;
        }
        if (_contentHeight < 0)
        {
            _contentHeight = m_ScrollView.content.GetComponent<RectTransform>().rect.height;
        }
    }

    private int GetFocusLine(int index)
    {
        return Mathf.RoundToInt((index) / 3);
    }

    private void RefreshAllItems()
    {
        for (int i = 0; i < m_UpgradeSubItems.Count; i++)
        {
            RefreshItem(m_UpgradeSubItems[i], i, false);
        }
    }

    /// <summary>
    /// isSelected holds only for the selected item at index i whose max level is exactly one above
    /// its current level. isNew marks entries that contain the current recommendation, and an entry
    /// is locked when the passed level is below its unlock level. Activation and SetParent run only
    /// during init.
    /// </summary>
    private void RefreshItem(UpgradeSubItemController item, int i, bool isInit)
    {
        bool isSelected = (m_SelectedUpgradeItem != null && m_SelectedUpgradeItem.GetRow() == i && m_SelectedUpgradeItem.GetUpgradeData().m_MaxLevel == m_SelectedUpgradeItem.GetCurrentLevel() + 1);
        UpgradeItemData data = m_CanUpgrade[i];
        bool isNew = m_CurrentRecommend > 0 && data.Data.ContainsId(m_CurrentRecommend);
        if (isInit)
        {
            item.gameObject.SetActive(true);
            item.SetParent(this);
        }
        item.Show(data.Data, _currPassedLevel < data.Data.m_UnlockLevel, i, isSelected, isNew);
    }

    #endregion

    #region Guide
    /// <summary>
    /// Focuses the selected line, waits 0.4 s, then points guide 50005 at the buy button. The
    /// guide's callback upgrades through the detail panel while m_HasGuide is still true, so no
    /// cost is charged and no popup opens, and only afterwards clears the guide.
    /// </summary>
    private IEnumerator StartGuide()
    {
        UIUtils.ScrollRectFocusTo(m_ScrollView, m_UpgradeItemLines[GetFocusLine(m_SelectRow)].transform as RectTransform);
        yield return new WaitForSeconds(0.4f);

        RectTransform rt = m_DetailController.m_BuyButton.GetComponentInChildren<Button>().GetComponent<RectTransform>();
        SingletonOnce<UIGuider>.Instance.GuideWithDialog(50005, 0, rt, true, () => {
            // 相当于模拟用户点击了升级
            m_DetailController.OnUpgrade();
            SingletonOnce<UIGuider>.Instance.StopGuide();
            GuideUtils.FinishGuide(UIGuideStep.Upgrade);
            m_HasGuide = false;
            m_AfterGuide = true;
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FifthUpgradeClick);
        });
    }
    #endregion
    private LevelBeginAndUpgradeController rootController;

    /// <summary>
    /// A skip during the guide ends it, so later upgrades are charged normally; the subscription is
    /// dropped on any skip.
    /// </summary>
    public void OnNotify(GuideSkipEvent message)
    {
        if (m_HasGuide)
        {
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FifthUpgradeSkip);
            m_AfterGuide = true;
            m_HasGuide = false;
        }
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
    }
}
