/*
 * Decides which map and level offer the VIP customer feature and whether it can still be used
 * today. RandomMapLevel picks one eligible map and a recent stage on it. IsActive checks a map and
 * level against that pick, the unlock requirement and a daily use count in storage. MarkUsed
 * counts a use and picks again. The pick lives only in memory and is -1 when the feature is
 * closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALDATIX;

/// <summary>
/// VIP顾客功能管理
/// </summary>
public class VipCustomerManager : Singleton<VipCustomerManager>
{
    protected bool m_IsOpen = false;   //表明当前功能是否开启

    protected int m_MapId = -1;
    protected int m_LevelId = -1;

    public bool IsOpen {
        set {
            m_IsOpen = value;
        }
        get {
            return m_IsOpen;
        }
    }

    public int MapId { get { return m_MapId; } }
    public int LevelId { get { return m_LevelId; } }

    public bool IsActive(int mapId,int levelId)
    {
        // The feature stays off until the unlock map's newest level passes the check against the
        // unlock level: with no newest level, or when CompareLevel returns 1, this returns false.
        var unlock = Singleton<Globals>.Instance.V.vipcUnlock;
        StorageMapExtension.GetStorageMap(SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy, unlock.mapId, false);
        var newstLevel = Singleton<MainDataManager>.Instance.GetNewestLevel(unlock.mapId, true);
        if (newstLevel == null || newstLevel.CompareLevel(unlock.levelId) == 1) {
            return false;
        }
        
        
        // A levelId of -1 matches any level, so callers can check the map alone.
        var levelMatch = m_LevelId == levelId;
        if (levelId == -1)
            levelMatch = true;
        if (m_IsOpen && m_MapId == mapId && levelMatch)
        {
            StorageVipCustomer vipStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().vipc;
            if (vipStorage == null)
            {
                vipStorage = new StorageVipCustomer();

            }
            var now = Utils.TotalSeconds();
            // The count resets once at least one day has passed since the stored time. Uses remain
            // while the count is below vipcAmount; with an amount of 3, counts 0 to 2 allow a
            // visit.
            var dayElapsed = Utils.GetDayInterval(now, vipStorage.dt);

            // 重新开启
            if (dayElapsed > 0)
            {
                vipStorage.dt = now;
                vipStorage.num = 0;

                UnityEngine.Debug.LogFormat("QA-DEBUG: VIP time used = {0}", vipStorage.num);

            }

            return  vipStorage.num < Singleton<Globals>.Instance.V.vipcAmount ;
        }

        return false;
    }

    /// <summary>
    /// 随机vipc开启机会
    /// </summary>
    public void RandomMapLevel()
    {

        m_MapId = -1;
        m_LevelId = -1;
        
        // When the feature is closed, the pick stays at -1, so IsActive returns false.
        if (m_IsOpen)
        {
            var allMapList = TableManager.GetMapList();
            Dictionary<int, int> vipcConfigures = new Dictionary<int, int>();
            List<int> activeVipcMaps = new List<int>();

            for (int i = 0; i < allMapList.Count; i++)
            {
                var map = allMapList[i];
                var levelData = Singleton<MainDataManager>.Instance.GetNewestLevel(map.id, true);
                int currentLevelId = -1;
                if (levelData != null) 
                    currentLevelId = levelData.stages[0].id;

                // Only maps whose current stage id exceeds vipMinLevel qualify. Random.Range
                // excludes its upper bound: with current 20, minimum 5 and range 8, Range(12, 20)
                // yields a stage from 12 to 19.
                if (currentLevelId > Globals.Instance.V.vipMinLevel)
                {
                    int levelId = UnityEngine.Random.Range(Mathf.Max(Globals.Instance.V.vipMinLevel,currentLevelId -Globals.Instance.V.vipcLevelRange), currentLevelId);
                    // The stored level is the picked stage id itself, which IsActive compares
                    // with the stage the level runs.
                    int configure = levelId;
                    vipcConfigures.Add(map.id, configure);
                    activeVipcMaps.Add(map.id);
                }


            }
            if (activeVipcMaps.Count > 0)
            {
                // Each eligible map has the same chance of being picked; with none, both ids stay
                // -1.
                int randomMap = UnityEngine.Random.Range(0, activeVipcMaps.Count);
                m_MapId = activeVipcMaps[randomMap];
                m_LevelId = vipcConfigures[m_MapId];
					
            }
            Debug.LogFormat("QA-DEBUG: VIP mapId = {0}, levelId = {1}", m_MapId, m_LevelId);
        }
    }

	
    /// <summary>
    /// 进入关卡后进行标记
    /// </summary>
    public void MarkUsed()
    {
        StorageVipCustomer vipStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().vipc;
        if (vipStorage == null)
        {
            vipStorage = new StorageVipCustomer();

        }

        // Each use adds one to the daily count, and a fresh map and level pick then replaces the
        // current one.
        vipStorage.num += 1;

        Debug.LogFormat("QA-DEBUG: VIP time used = {0}", vipStorage.num);

        RandomMapLevel();
    }
}
