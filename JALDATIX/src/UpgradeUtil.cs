/*
 * Answers upgrade questions for a map and keeps a persisted list of upgraded items. _items is
 * loaded lazily as JSON from one global local-storage string and written back by Save, which
 * AddUpgradedItem and ClearUpgradedItems call. The query methods read a map's upgrade table, its
 * newest level, and the coin and medal balances to decide whether upgrade badges, recommendation
 * tips or new-item tips should show. ShowUpgrade makes the map bundle available before loading the
 * atlas and opening the window. CheckTargetsLevel copies each series' level onto its targets.
 */
using System;
using System.Collections.Generic;
using static JALDATIX.Framework.BundleChecker;
using UnityEngine;
using UnityEngine.U2D;

public class UpgradeUtil : Singleton<UpgradeUtil>
{
    /// <summary>
    /// All upgraded-item records share this single key; changing it leaves earlier saved data
    /// unread.
    /// </summary>
    private readonly string StorageKey = "__UpgradedItem__";

    /// <summary>
    /// One saved record. IsCooker is true for ids added as cook targets, and false for the fallback
    /// id of a non-cook upgrade that has no target cooks.
    /// </summary>
    [Serializable]
    public struct UpgradedItem
    {
        public bool IsCooker;
        public int Id;
    }

    /// <summary>
    /// Null until first use; Get and Add load it first, and Save does nothing while it is null.
    /// </summary>
    private List<UpgradedItem> _items;

    public List<UpgradedItem> GetUpgradedItems()
    {
        if (_items == null)
        {
            Load();
        }

        return _items;
    }

    /// <summary>
    /// A cook upgrade adds its own target id as a cooker. Any other type adds each of its target
    /// cooks that is not yet stored; for example, target cooks [3, 5] with 5 already stored adds
    /// only 3.
    /// </summary>
    public void AddUpgradedItem(UpgradeData data)
    {
        if (_items == null)
        {
            Load();
        }

        if (data.m_Type == UpgradeType.Upgrade_cook)
        {
            if (!IsExist(data.m_TargetId))
            {
                UpgradedItem item = new UpgradedItem();
                item.Id = data.m_TargetId;
                item.IsCooker = true;
                _items.Add(item);
            }
        }
        else
        {
            // With no target cooks, the upgrade's own id is stored as a non-cooker without an
            // IsExist check, and the method returns before Save, so this record reaches storage
            // only on a later Save or Add.
            if (data.m_TargetCooks == null || data.m_TargetCooks.Count == 0)
            {
                UpgradedItem item = new UpgradedItem();
                item.Id = data.m_TargetId;
                item.IsCooker = false;
                _items.Add(item);
                return;
            }

            for (int i = 0; i < data.m_TargetCooks.Count; i++)
            {
                int id = data.m_TargetCooks[i];
                if (!IsExist(id))
                {
                    UpgradedItem item = new UpgradedItem();
                    item.Id = id;
                    item.IsCooker = true;
                    _items.Add(item);
                }
            }
        }

        Save();
    }

    /// <summary>
    /// Matches on Id alone, so a cooker and a non-cooker with the same id count as one entry.
    /// </summary>
    private bool IsExist(int id)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].Id == id)
                return true;
        }

        return false;
    }

    private void Load()
    {
        string v = LocalStorage.GetGlobalString(StorageKey);

        // A missing or empty stored string starts an empty list instead of being parsed.
        if (String.IsNullOrEmpty(v))
        {
            _items = new List<UpgradedItem>();
            return;
        }

        _items = JsonHelper.FromListJson<UpgradedItem>(v);
    }

    public void Save()
    {
        if (_items == null)
            return;

        string v = JsonHelper.ToListJson(_items);
        LocalStorage.SetGlobalString(StorageKey, v);
    }

    /// <summary>
    /// Does not load first, so Save replaces any stored records with the empty list.
    /// </summary>
    public void ClearUpgradedItems()
    {
        if (_items == null)
        {
            _items = new List<UpgradedItem>();
        }

        _items.Clear();
        Save();
    }

    /// <summary>
    /// 是否有金币足够的可升级项
    /// </summary>
    public bool CanUpgrade(int mapId)
    {
        // An entry qualifies when CompareLevel against its unlock level is not 1, m_CanShow is
        // set, and its current level is below m_MaxLevel. The next step's cost is the m_TableDatas
        // row keyed by the current level; at level 2, for example, row 2's costCoin is compared
        // with the coins. Returns true at the first affordable entry.
        WorldMapData worldMapData = MainDataManager.Instance.GetMapDataById(mapId);
        WorldLevelData worldLevelData = MainDataManager.Instance.GetNewestLevel(mapId);
        bool hasMoney = false;
        bool showCount = false;
        UpgradeTableData upgradeTableData = worldMapData.upgradeTable;
        foreach (var kv in upgradeTableData.GetUpgradeDic())
        {
            UpgradeData data = kv.Value;
            // A null newest level excludes every entry, so the method then returns false.
            if (worldLevelData != null && worldLevelData.CompareLevel(data.m_UnlockLevel) != 1 && data.m_CanShow)
            {
                int currentLevel = upgradeTableData.GetCurrentLevel(data.m_Type, data.m_TargetId);
                if (currentLevel < data.m_MaxLevel)
                {
                    showCount = true;
                    TableUpgrade next;
                    // An entry with no row for its current level is skipped.
                    if (!data.m_TableDatas.TryGetValue(currentLevel, out next))
                        continue;
                    int needCoin = next.costCoin;
                    if (CoinManager.Instance.GetCoin() >= needCoin)
                    {
                        hasMoney = true;
                        break;
                    }
                }
            }
        }

        // The result equals hasMoney, because hasMoney is set only after showCount; a false
        // showCount already means no entry was affordable.
        if (showCount == false)
            return false;

        if (hasMoney)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Uses the same filter and cost lookup as CanUpgrade but counts every affordable entry; only
    /// coins are compared, not medals.
    /// </summary>
    public int GetCanUpgradeNum(int mapId)
    {
        WorldMapData worldMapData = MainDataManager.Instance.GetMapDataById(mapId);
        WorldLevelData worldLevelData = MainDataManager.Instance.GetNewestLevel(mapId);
        int UpgradeNum = 0;
        UpgradeTableData upgradeTableData = worldMapData.upgradeTable;
        foreach (var kv in upgradeTableData.GetUpgradeDic())
        {
            UpgradeData data = kv.Value;
            if (worldLevelData != null && worldLevelData.CompareLevel(data.m_UnlockLevel) != 1 && data.m_CanShow)
            {
                int currentLevel = upgradeTableData.GetCurrentLevel(data.m_Type, data.m_TargetId);
                if (currentLevel < data.m_MaxLevel)
                {
                    TableUpgrade next;
                    if (!data.m_TableDatas.TryGetValue(currentLevel, out next))
                        continue;
                    int needCoin = next.costCoin;
                    if (CoinManager.Instance.GetCoin() >= needCoin)
                    {
                        UpgradeNum++;
                    }
                }
            }
        }

        return UpgradeNum;
    }

    public void ShowUpgrade(int mapId, UpgradeController.OpenType type)
    {
        // Loads the map's upgrade atlas and opens the upgrade popup with it; a null atlas opens no
        // window.
        Action showUpgradeAction = () =>
        {
            WorldMapData worldMapData = MainDataManager.Instance.GetMapDataById(mapId);
            ResourceManager.LoadAtlas(worldMapData.Table.upgradeAtlas, worldMapData.Table.upgradeGroup,
                worldMapData.Table.upgradeBundle, (atlas) =>
                {
                    if (atlas != null)
                    {
                        UpgradeController.UpgradeArg arg = new UpgradeController.UpgradeArg()
                        {
                            mapId = mapId,
                            type = type,
                            m_MapAtlas = atlas,
                        };
                        UIManager.Instance.OpenPopWindow("cook_upgrade/Prefabs/upgrade", args: arg);
                    }
                });
        };

        var mapBundleState = GameBundleUtils.Instance.GetMapBundleState(mapId);
        // When the map bundle is neither local nor cached, the action goes to a new loading scene
        // instead of running now.
        if (mapBundleState != BundleState.InLocal && mapBundleState != BundleState.InCache)
        {
            var loading = GameLoadingScene.Create();
            loading.InitForUpgrade(mapId, showUpgradeAction);
        }
        else
        {
            showUpgradeAction();
        }
    }

    /// <summary>
    /// Concatenates the recommendUpgrades of each table level whose id is at most
    /// currentUnlockLevel, in table order and with duplicates kept; for example, levels 1, 2, 3
    /// with currentUnlockLevel 2 give level 1's ids, then level 2's.
    /// </summary>
    public Queue<int> GetRecommendList(int mapId, int currentUnlockLevel)
    {
        Queue<int> recommendList = new Queue<int>();

        List<TableLevel> allTableLevel = MainDataManager.Instance.GetMapDataById(mapId).tableManager.GetLevelList();
        for (int i = 0; i < allTableLevel.Count; i++)
        {
            TableLevel level = allTableLevel[i];
            if (currentUnlockLevel >= level.id)
            {
                int[] list = allTableLevel[i].recommendUpgrades;
                if (list != null)
                {
                    for (int j = 0; j < list.Length; j++)
                    {
                        recommendList.Enqueue(list[j]);
                    }
                }
            }
        }

        return recommendList;
    }

    /// <summary>
    /// 推荐升级的显示
    /// </summary>
    public bool CanRecommendForBtnTip(int mapId)
    {
        // The first recommendation not yet reached decides the result. For each id in order, the
        // first entry owning that row is found; if min(current level, max level) is at least the
        // row's Level, the id is skipped. Otherwise the result is CheckRecommendCanUpgraded
        // without money. For example, with ids [10, 11], row 10 at Level 3 with current level 3 is
        // skipped, and row 11 at Level 4 with current level 2 gives true.
        UpgradeTableData upgradeTableData = MainDataManager.Instance.GetMapDataById(mapId).upgradeTable;


        // Without a newest level this stays -1, so only table levels with ids of -1 or lower
        // count; otherwise the first stage's id is used, and stages must not be empty.
        int currentUnlockLevel = -1;
        WorldLevelData currentWorldLevelData = MainDataManager.Instance.GetNewestLevel(mapId, false);
        if (currentWorldLevelData != null)
            currentUnlockLevel = currentWorldLevelData.stages[0].id;

        Queue<int> recommendList = GetRecommendList(mapId, currentUnlockLevel);
        if (recommendList.Count == 0)
            return false;

        foreach (var recommend in recommendList)
        {
            bool isTargetLevelMax = false;
            foreach (var kv in upgradeTableData.GetUpgradeDic())
            {
                UpgradeData data = kv.Value;
                TableUpgrade tableUpgrade;
                data.TryGetTableUpgradeById(recommend, out tableUpgrade);
                if (tableUpgrade != null)
                {
                    int level = upgradeTableData.GetCurrentLevel(data.m_Type, data.m_TargetId);
                    if (Mathf.Min(level, data.m_MaxLevel) < tableUpgrade.Level)
                    {
                        break;
                    }

                    isTargetLevelMax = true;
                    break;
                }
            }

            // An id that no entry owns also lands here, and CheckRecommendCanUpgraded returns
            // false for it.
            if (isTargetLevelMax == false)
            {
                return CheckRecommendCanUpgraded(recommend, upgradeTableData, false);
            }
        }

        return false;
    }

    /// <summary>
    /// Works like the one-argument overload, except that only an unreached recommendation whose row
    /// type equals upgradeType decides the result; unreached rows of other types are passed over,
    /// and considerMoney is forwarded.
    /// </summary>
    public bool CanRecommendForBtnTip(int mapId, UpgradeType upgradeType, bool considerMoney)
    {
        UpgradeTableData upgradeTableData = MainDataManager.Instance.GetMapDataById(mapId).upgradeTable;


        int currentUnlockLevel = -1;
        WorldLevelData currentWorldLevelData = MainDataManager.Instance.GetNewestLevel(mapId, false);
        if (currentWorldLevelData != null)
            currentUnlockLevel = currentWorldLevelData.stages[0].id;

        Queue<int> recommendList = GetRecommendList(mapId, currentUnlockLevel);
        if (recommendList.Count == 0)
            return false;

        foreach (var recommend in recommendList)
        {
            bool isTargetLevelMax = false;
            // Declared outside the inner loop, so afterwards it holds the last lookup, which is
            // the owning row when one was found.
            TableUpgrade tableUpgrade = null;
            foreach (var kv in upgradeTableData.GetUpgradeDic())
            {
                UpgradeData data = kv.Value;
                data.TryGetTableUpgradeById(recommend, out tableUpgrade);

                if (tableUpgrade != null)
                {
                    int level = upgradeTableData.GetCurrentLevel(data.m_Type, data.m_TargetId);
                    if (Mathf.Min(level, data.m_MaxLevel) < tableUpgrade.Level)
                    {
                        break;
                    }

                    isTargetLevelMax = true;
                    break;
                }
            }

            if (isTargetLevelMax == false && tableUpgrade != null && tableUpgrade.type == (int)upgradeType)
            {
                return CheckRecommendCanUpgraded(recommend, upgradeTableData, considerMoney) &&
                       tableUpgrade != null && tableUpgrade.type == (int)upgradeType;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the first entry owning the recommended row; the row counts as upgradable when the
    /// current level is below its Level. With considerMoney, coins and medals must also cover the
    /// single next step, the row keyed by the current level, not the whole path to the target. For
    /// example, level 1 toward Level 3 with a next step of 100 coins and 0 medals gives true at 120
    /// coins. No owner, an already reached row, a missing row or too little money gives false.
    /// </summary>
    private bool CheckRecommendCanUpgraded(int recommend, UpgradeTableData upgradeTableData, bool considerMoney)
    {
        foreach (var kv in upgradeTableData.GetUpgradeDic())
        {
            UpgradeData data = kv.Value;
            TableUpgrade tableUpgrade;
            data.TryGetTableUpgradeById(recommend, out tableUpgrade);

            if (tableUpgrade != null)
            {
                int level = upgradeTableData.GetCurrentLevel(data.m_Type, data.m_TargetId);
                if (level < tableUpgrade.Level) //将要升到该等级
                {
                    if (considerMoney)
                    {
                        TableUpgrade tableUpgrade1;
                        if (!data.m_TableDatas.TryGetValue(level, out tableUpgrade1))
                            return false;
                        int costCoin = tableUpgrade1.costCoin;
                        int costMedal = tableUpgrade1.costMedal;
                        if (CoinManager.Instance.GetCoin() >= costCoin && MedalManager.Instance.GetMedal() >= costMedal)
                            return true;
                    }
                    else
                        return true;
                }

                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// 已读过的新升级项
    /// </summary>
    public List<ReadNewUpgradeData> GetReadNewUpgradeDatas()
    {
        // Parses mapId,itemId pairs joined by '|'; for example, "3,12|3,15" gives (3,12) and
        // (3,15), and an empty string gives an empty list. Each segment must hold two integers, or
        // Convert.ToInt32 or the index access throws.
        List<ReadNewUpgradeData> readNewUpgradeDatas = new List<ReadNewUpgradeData>();
        string readNewUpgradeStr =
            SingletonPersistent<StorageManager>.Instance.GetStorage().newUpgrade.readNewUpgrades;
        if (string.IsNullOrEmpty(readNewUpgradeStr))
            return readNewUpgradeDatas;
        string[] readNewUpgradeStrList = readNewUpgradeStr.Split('|');
        foreach (string s in readNewUpgradeStrList)
        {
            string[] mapIdAndupgradeItemId = s.Split(',');
            ReadNewUpgradeData readNewUpgradeData = new ReadNewUpgradeData()
            {
                MapId = Convert.ToInt32(mapIdAndupgradeItemId[0]),
                UpgradeItemId = Convert.ToInt32(mapIdAndupgradeItemId[1]),
            };
            readNewUpgradeDatas.Add(readNewUpgradeData);
        }

        return readNewUpgradeDatas;
    }

    /// <summary>
    /// A pair counts as new when it is absent from the read list.
    /// </summary>
    public bool IsNewUpgrade(List<ReadNewUpgradeData> readNewUpgradeDatas, int mapId, int upgradeItemId)
    {
        for (int i = 0; i < readNewUpgradeDatas.Count; i++)
        {
            ReadNewUpgradeData data = readNewUpgradeDatas[i];
            if (data.MapId == mapId && data.UpgradeItemId == upgradeItemId)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when any entry passes CanUpgrade's filter, is below its max level, and has an m_ItemId
    /// that is unread for this map; money is not checked. The read list is parsed once, before the
    /// loop.
    /// </summary>
    public bool CanNewForBtnTip(int mapId)
    {
        List<ReadNewUpgradeData> readNewUpgradeDatas = GetReadNewUpgradeDatas();
        WorldMapData worldMapData = MainDataManager.Instance.GetMapDataById(mapId);
        WorldLevelData worldLevelData = MainDataManager.Instance.GetNewestLevel(mapId);
        UpgradeTableData upgradeTableData = worldMapData.upgradeTable;
        foreach (var kv in upgradeTableData.GetUpgradeDic())
        {
            UpgradeData data = kv.Value;
            if (worldLevelData != null && worldLevelData.CompareLevel(data.m_UnlockLevel) != 1 && data.m_CanShow
                                       && upgradeTableData.GetCurrentLevel(data.m_Type, data.m_TargetId) <
                                       data.m_MaxLevel && IsNewUpgrade(readNewUpgradeDatas, mapId, data.m_ItemId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 检查系列中的目标当前等级。 系列中的目标应该有相同的level
    /// </summary>
    public void CheckTargetsLevel(int mapId)
    {
        // Reads the series level of m_TargetId, from content levels for cook upgrades and from
        // food levels otherwise, and writes it to each id in m_TargetCooks and m_TargetFoods. For
        // example, food target 7 at level 3 with target foods [7, 8] sets food 8 from 1 to 3.
        UpgradeTableData upgradeTableData = MainDataManager.Instance.GetMapDataById(mapId).upgradeTable;

        StorageMap storageMap =
            SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true);

        foreach (var kv in upgradeTableData.GetUpgradeDic())
        {
            UpgradeData upgradeData = kv.Value;

            int targetId = upgradeData.m_TargetId;

            int curLevel = 0;
            if (upgradeData.m_Type == UpgradeType.Upgrade_cook)
            {
                curLevel = storageMap.GetContentLevel(targetId);
            }
            else
            {
                curLevel = storageMap.GetFoodLevel(targetId);
            }

            // At level 0 or 1 the targets are left as they are.
            if (curLevel > 1) //level = 1时不需要检查
            {
                if (upgradeData.m_TargetCooks != null)
                {
                    for (int i = 0; i < upgradeData.m_TargetCooks.Count; i++)
                    {
                        int targetCookId = upgradeData.m_TargetCooks[i];
                        if (storageMap.GetContentLevel(targetCookId) != curLevel)
                        {
                            storageMap.SetContentLevel(targetCookId, curLevel);
                        }
                    }
                }

                if (upgradeData.m_TargetFoods != null)
                {
                    for (int i = 0; i < upgradeData.m_TargetFoods.Count; i++)
                    {
                        int targetFoodId = upgradeData.m_TargetFoods[i];
                        if (storageMap.GetFoodLevel(targetFoodId) != curLevel)
                        {
                            storageMap.SetFoodLevel(targetFoodId, curLevel);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The given upgradeType is used for every entry instead of each entry's own m_Type; returns
    /// true only when every target is at its max, and true for an empty table.
    /// </summary>
    public static bool IsUpgradeMax(int mapId, UpgradeType upgradeType)
    {
        UpgradeTableData upgradeTableData = MainDataManager.Instance.GetMapDataById(mapId).upgradeTable;
        foreach (var i in upgradeTableData.GetUpgradeDic())
        {
            int targetLevel = upgradeTableData.GetCurrentLevel(upgradeType, i.Value.m_TargetId);
            if (targetLevel < i.Value.m_MaxLevel)
                return false;
        }

        return true;
    }
}
