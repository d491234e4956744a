/*
 * Debug panel that lets a tester pick a map, then one of its upgrades, and force stored upgrade
 * levels. Init fills the map dropdown and wires listeners on all four dropdowns. Choosing a map
 * rebuilds the upgrade list, choosing an upgrade reads its saved level into the stage dropdown,
 * and stage choices write levels into the map's storage. The upgrades list mirrors the upgrade
 * dropdown's options by index, and upgradeMap holds the chosen map id used by the storage calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using JALDATIX;


namespace DebuggerEvents{
    public class MiscDebuggerController : MonoBehaviour{
        public Dropdown m_MapDropdown;
        public Dropdown m_UpgradeDropdown;
        public Dropdown m_UpgradeStageDropdown;
        public Dropdown m_UpgradeAllStageDropdown;
        int upgradeMap;
        /// <summary>
        /// Level-1 shown upgrades of the selected map, in the same order as the m_UpgradeDropdown
        /// options.
        /// </summary>
        List<TableUpgrade> upgrades = new List<TableUpgrade>();
        /// <summary>
        /// Highest Level found per itemId in the upgrade tables; OnUpgradeAllStage caps levels with
        /// it.
        /// </summary>
        Dictionary<int, int> upgradesMaxLevel = new Dictionary<int, int>();
        public void Init(){
            InitMap();
        }

        void InitMap(){
            var curMap = TableManager.GetMapList();

            if (m_MapDropdown != null){
                m_MapDropdown.ClearOptions();
                // Always 0, so the first map is preselected.
                var idx = 0;
                for(var i = 0; i < curMap.Count; ++i){
                    m_MapDropdown.options.Add(new Dropdown.OptionData(string.Format("{0}:{1}", curMap[i].id, curMap[i].notes)));
                }

                m_MapDropdown.RefreshShownValue();
                m_MapDropdown.onValueChanged.AddListener(OnMapSelected);
                m_UpgradeDropdown.onValueChanged.AddListener(OnUpgradeSelected);
                m_UpgradeStageDropdown.onValueChanged.AddListener(OnUpgradeStageSelected);
                m_UpgradeAllStageDropdown.onValueChanged.AddListener(OnUpgradeAllStage);
                // Setting value only raises onValueChanged when it differs, so the direct call
                // below makes sure the first map's upgrades load.
                m_MapDropdown.value = idx;
                if (curMap.Count > 0) OnMapSelected(idx);
            }
        }

        void OnMapSelected(int idx){
            var curMap = TableManager.GetMapList();
            if (idx < 0 || idx >= curMap.Count) return;
            upgradeMap = curMap[idx].id;
            var ups = Singleton<MainDataManager>.Instance.GetMapDataById(upgradeMap).tableManager.GetUpgradeList();
            
            upgrades.Clear();
            m_UpgradeDropdown.ClearOptions();
            var upidx = 0;
            for (var i = 0; i < ups.Count; ++i){
                int itemId = ups[i].itemId;
                // Only the level-1 row of each shown upgrade becomes a dropdown entry, but every
                // row still feeds the max-level table.
                if (ups[i].show && ups[i].Level == 1){
                    upgrades.Add(ups[i]);
                    m_UpgradeDropdown.options.Add(new Dropdown.OptionData(string.Format("{1}:{0}", ups[i].Notes, ups[i].Name.L())));
                }

                int max;
                if (upgradesMaxLevel.TryGetValue(itemId, out max)){
                    if (max < ups[i].Level){
                        upgradesMaxLevel[itemId] = ups[i].Level;
                    }
                }else{
                    upgradesMaxLevel.Add(itemId, ups[i].Level);
                }
                
            }

            m_UpgradeDropdown.RefreshShownValue();
            m_UpgradeDropdown.value = upidx;
            // ups may be non-empty while upgrades is empty; the range check in OnUpgradeSelected
            // then returns early.
            if (ups.Count > 0) OnUpgradeSelected(upidx);
        }

        void OnUpgradeSelected(int idx){
            if(idx < 0 || idx >= upgrades.Count || upgradeMap <= 0) return;
            var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(upgradeMap, true);
            if (storageMap == null) return;
            var up = upgrades[idx];
            var target = up.target;
            int curLevel = 1;
            // Type 0 reads the level as a content level and any other type as a food level; the
            // same split is used when writing.
            if (up.type == 0){
                curLevel = storageMap.GetContentLevel(target);
            } else{
                curLevel = storageMap.GetFoodLevel(target);
            }

            // The dropdown index is level minus one, so level 3 shows index 2. A changed value
            // fires onValueChanged, which runs OnUpgradeStageSelected and writes that same level
            // back.
            m_UpgradeStageDropdown.value = Mathf.Max(0, curLevel - 1);
        }

        void OnUpgradeStageSelected(int idx){
            var currIdx = m_UpgradeDropdown.value;
            if(currIdx < 0 || currIdx >= upgrades.Count || upgradeMap <= 0) return;
            var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(upgradeMap, true);
            if (storageMap == null) return;
            var up = upgrades[currIdx];
            // Index idx maps to level idx+1; for example, index 2 stores level 3 for the target
            // and for every id in targetCooks and targetFoods.
            if (up.type == 0){
                storageMap.SetContentLevel(up.target, idx+1);
                
            } else{
                storageMap.SetFoodLevel(up.target, idx + 1);
            }

            if (up.targetCooks != null){
                for (int i = 0; i < up.targetCooks.Length; ++i){
                    storageMap.SetContentLevel(up.targetCooks[i], idx + 1);
                }
            }

            if (up.targetFoods != null){
                for (int i = 0; i < up.targetFoods.Length; ++i){
                    storageMap.SetFoodLevel(up.targetFoods[i], idx + 1);
                }
            }
        }

        void OnUpgradeAllStage(int idx){
            // Applies one stage to every listed upgrade, clamped to each item's max; for example,
            // idx 4 gives stage 5, and an item whose highest level is 3 gets 3.
            var stage = idx+1;
            var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(upgradeMap, true);
            if(storageMap == null) return;

            for (var i = 0; i < upgrades.Count; ++i){
                var up = upgrades[i];
                var level = stage;
                int max;
                // Items with no recorded max keep the unclamped stage.
                if (upgradesMaxLevel.TryGetValue(up.itemId, out max)){
                    if (level > max) level = max;
                }

                if (up.type == 0){
                    storageMap.SetContentLevel(up.target, level);
                
                } else{
                    storageMap.SetFoodLevel(up.target, level);
                }

                if (up.targetCooks != null){
                    for (int j = 0; j < up.targetCooks.Length; ++j){
                        storageMap.SetContentLevel(up.targetCooks[j], level);
                    }
                }

                if (up.targetFoods != null){
                    for (int j = 0; j < up.targetFoods.Length; ++j){
                        storageMap.SetFoodLevel(up.targetFoods[j], level);
                    }
                }
            }
        }
    }
}
