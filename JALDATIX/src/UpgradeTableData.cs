/*
 * Builds and queries the upgrade data for one map. ParseUpgradeTable must run first: it groups the
 * map's upgrade rows by itemId into UpgradeData entries, and the lookup methods read that
 * dictionary. Current levels are not kept here. They are read from and written to the map's
 * storage entry, with content levels and food levels in separate stores chosen by upgrade type.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UpgradeTableData
{
    public int MapId
    {
        get;
        set;
    }

    public UpgradeTableData(int mapId)
    {
        MapId = mapId;
    }

    private Dictionary<int, UpgradeData> m_UpgradeDic;

    public Dictionary<int, UpgradeData> GetUpgradeDic()
    {
        return m_UpgradeDic;
    }


    public void ParseUpgradeTable(MapTableManager mapTableMan)
    {
        List<TableUpgrade> spcTables = mapTableMan.GetUpgradeList();
        m_UpgradeDic = new Dictionary<int, UpgradeData>();
        for (int i = 0; i < spcTables.Count; i++)
        {
            TableUpgrade tableUpgrade = spcTables[i];
            int itemId = tableUpgrade.itemId;
            // The first row seen for an item sets the fields shared by the whole item and computes
            // its unlock level once. Later rows for that item only add levels.
            if (!m_UpgradeDic.ContainsKey(itemId))
            {
                UpgradeData newData = new UpgradeData()
                {
                    m_ItemId = itemId,
                    m_TableDatas = new Dictionary<int, TableUpgrade>(),
                    m_Type = (UpgradeType)tableUpgrade.type,
                    m_TargetId = tableUpgrade.target,
                    m_Name = tableUpgrade.Name,
                    m_CanShow = tableUpgrade.show,
                };

                if (tableUpgrade.targetCooks != null && tableUpgrade.targetCooks.Length > 0)
                {
                    newData.m_TargetCooks = new List<int>();
                    newData.m_TargetCooks.AddRange(tableUpgrade.targetCooks);
                }

                if (tableUpgrade.targetFoods != null && tableUpgrade.targetFoods.Length > 0)
                {
                    newData.m_TargetFoods = new List<int>();
                    newData.m_TargetFoods.AddRange(tableUpgrade.targetFoods);
                }

                newData.SetUnlockLevel(mapTableMan);

                m_UpgradeDic.Add(itemId, newData);
            }

            UpgradeData data = m_UpgradeDic[itemId];
            // A second row with the same itemId and Level makes Dictionary.Add throw.
            data.m_TableDatas.Add(tableUpgrade.Level, tableUpgrade);
            // The highest level seen becomes the max level, so rows for levels 1, 2 and 3 give
            // m_MaxLevel 3.
            data.m_MaxLevel = Mathf.Max(data.m_MaxLevel, tableUpgrade.Level);
            // Each row overwrites the rank order, so the last row for the item wins, and negative
            // values are clamped to 0.
            data.m_RankOrder = Mathf.Max((tableUpgrade.rankOrder), 0);
        }
    }

    public int GetCurrentLevel(UpgradeType upgradeType, int id)
    {
        StorageMap map = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(MapId, true);
        int level = 0;
        // Only the content type reads content levels; every other type reads food levels.
        if (upgradeType == UpgradeType.content)
        {
            level = map.GetContentLevel(id);
        }
        else
        {
            level = map.GetFoodLevel(id);
        }
        return level;
    }

    public void SetLevel(UpgradeType upgradeType, int targetId,List<int> targetCooks,List<int> targetsFoods, int level)
    {
        StorageMap map  = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(MapId, true);
        if (upgradeType == UpgradeType.content)
        {
            map.SetContentLevel(targetId,level);
        }
        else
        {
            map.SetFoodLevel(targetId,level);
        }

        // The same level is also written to every extra cooker and food listed for the item,
        // keeping them in step with the main target.
        if (targetCooks != null && targetCooks.Count > 0)
        {
            for (int i = 0; i < targetCooks.Count; i++)
            {
                map.SetContentLevel(targetCooks[i],level);
            }
        }

        if (targetsFoods != null && targetsFoods.Count>0)
        {
            for (int i = 0; i < targetsFoods.Count; i++) {
                map.SetFoodLevel(targetsFoods[i], level);
            }
        }

    }

    public TableUpgrade GetLevelDataByItemId(int itemId, int level)
    {
        TableUpgrade tableUpgrade = null;
        if (m_UpgradeDic.ContainsKey(itemId))
        {
            UpgradeData itemData = m_UpgradeDic[itemId];
            // The bound uses the row count, so levels must run 1..n with no gaps; a level with no
            // row gives null.
            if (itemData != null && level <= itemData.m_TableDatas.Count)
            {
                itemData.m_TableDatas.TryGetValue(level, out tableUpgrade);
            }
        }
        return tableUpgrade;
    }

    public TableUpgrade GetLevelDataByTargetId(int targetId, int level, UpgradeType type)
    {
        TableUpgrade tableUpgrade = null;
        // Returns the row from the first item in dictionary order that matches the type and target
        // and has enough rows for the level. A match that fails the bound does not stop the scan.
        foreach (var item in m_UpgradeDic)
        {
            if (item.Value.m_Type == type && item.Value.m_TargetId == targetId)
            {
                if(level <= item.Value.m_TableDatas.Count)
                {
                    item.Value.m_TableDatas.TryGetValue(level, out tableUpgrade);
                    break;
                }
            }
        }

        return tableUpgrade;
    }

}
