/*
 * Plays a highlight effect over each cooker that is newly unlocked or was upgraded, then moves to
 * LevelPropsEffectState. OnEnter builds both lists from the map's areas and merges them without
 * duplicates. It spawns one effect per cooker from a prefab loaded once, and each effect's end
 * callback counts up. The last one triggers ShowEffectOver, which saves upgrade data, drops the
 * prefab and changes state. With nothing to show, the state changes at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelShowUpgradedCookerEffectState : LevelState
{
    private GameObject _effPrefab;
    /// <summary>
    /// Effects finished so far, compared against the total to detect the last one.
    /// </summary>
    private int _destroyedEffObjCnt;
    /// <summary>
    /// Global local-storage key holding a JSON list of cooker ids that have already had their
    /// unlock effect, so each cooker gets it once across levels.
    /// </summary>
    private readonly string StorageKey = "__UnlockedItem__";
    private List<Content> _unlockEffectList = new List<Content>();
    private List<Content> _upgradedEffectList = new List<Content>();

    public LevelShowUpgradedCookerEffectState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        InitUnlockEffectList();
        InitUpgradedEffectList();
        ShowEffect();
    }

    private List<int> LoadUnlockEffShownCookers()
    {
        List<int> list;
        var str = LocalStorage.GetGlobalString(StorageKey);
        // Missing or empty storage means no cooker has been shown yet.
        if (string.IsNullOrEmpty(str))
        {
            list = new List<int>();
        }
        else
        {
            list = JsonHelper.FromListJson<int>(str);
        }
        return list;
    }
    
    private void SaveUnlockEffShownCookers(List<int> cookers)
    {
        // Null is stored as an empty list, which is how ClearUnlockEffShownCookers resets the
        // record.
        if (cookers == null) cookers = new List<int>();
        var str = JsonHelper.ToListJson(cookers);
        LocalStorage.SetGlobalString(StorageKey, str);
    }
    
    private void ClearUnlockEffShownCookers()
    {
        SaveUnlockEffShownCookers(null);
    }

    private void InitUnlockEffectList()
    {
        List<AreaBase> areaList = levelMan.GetMap().GetMapAreas();
        var unlockEffShownCookers = LoadUnlockEffShownCookers();
        for (int i = 0; i < areaList.Count; i++)
        {
            Content content = areaList[i].CookContent;
            if (!content.IsLocked && content.HaveMethods() && !unlockEffShownCookers.Contains(content.id))
            {
                _unlockEffectList.Add(content);
            }
        }
        // Ids are recorded and saved before any effect plays, so these cookers are skipped on the
        // next entry even if their effect never finishes.
        for (var i = 0; i < _unlockEffectList.Count; i++)
        {
            unlockEffShownCookers.Add(_unlockEffectList[i].id);
        }
        SaveUnlockEffShownCookers(unlockEffShownCookers);
    }

    private void InitUpgradedEffectList()
    {
        // levelMap 中包含的厨具
        List<AreaBase> areaList = levelMan.GetMap().GetMapAreas();
        // 上次用户使用的升级后的厨具
        var upgradedItems = Singleton<UpgradeUtil>.Instance.GetUpgradedItems();
        // Walks backwards so that RemoveAt does not skip entries; items that are not cookers are
        // left in place.
        for (int u = upgradedItems.Count - 1; u >= 0; u--)
        {
            var upgradedItem = upgradedItems[u];
            if(!upgradedItem.IsCooker)
                continue;
            bool matched = false;
            for (int i = 0; i < areaList.Count; i++)
            {
                Content content = areaList[i].CookContent;
                // 当前关卡使用的厨具也是升级后的，在这一关显示特效
                if (content.id == upgradedItem.Id && !content.IsLocked)
                {
                    _upgradedEffectList.Add(content);
                    matched = true;
                }
            }
            // 把已经显示了特效的厨具从列表剔除
            if (matched)
                upgradedItems.RemoveAt(u);
        }
    }

    private void ShowEffect()
    {
        _destroyedEffObjCnt = 0;
        var needShowEffectContents = new List<Content>();
        // Upgraded cookers come first, and an unlocked cooker already in that list is not added
        // twice.
        needShowEffectContents.AddRange(_upgradedEffectList);

        for (int i = 0; i < _unlockEffectList.Count; i++)
        {
            var item = _unlockEffectList[i];
            if (!_upgradedEffectList.Contains(item))
            {
                needShowEffectContents.Add(item);
            }
        }

        if (needShowEffectContents.Count == 0)
        {
            ShowEffectOver();
            return;
        }

        // Effects are spawned in the load callback, which throws if the prefab could not be
        // loaded.
        if (_effPrefab == null)
        {
            ResourceManager.LoadPrefab("Map/Common/Effect/Prefabs/upgraded_effect.prefab", o =>
            {
                _effPrefab = o;
                if (!_effPrefab)
                {
                    throw new UnityException("upgraded_effect.prefab not found.");
                }
                for (int i = 0; i < needShowEffectContents.Count; i++)
                {
                    Content content = needShowEffectContents[i];
                    var effObj = Object.Instantiate(_effPrefab);
                    effObj.transform.position = content.transform.position;
                    // Each effect draws one sorting order above its cooker. When an effect ends it
                    // destroys its object, and the last to finish, such as the third of three,
                    // calls ShowEffectOver.
                    effObj.GetComponent<LevelPropsEffect>().Play(content.transform.position, content.SortedOrder + 1, () =>
                    {
                        Object.Destroy(effObj);
                        _destroyedEffObjCnt++;
                        if (_destroyedEffObjCnt == needShowEffectContents.Count)
                        {
                            ShowEffectOver();
                        }
                    });
                }
            });
        }
    }
    
    private void ShowEffectOver()
    {
        Singleton<UpgradeUtil>.Instance.Save();
        Object.Destroy(_effPrefab);
        _effPrefab = null;
        levelMan.ChangeState(new LevelPropsEffectState(levelMan));
    }
}
