/*
 * Extension methods that find, create and update records inside the storage proxy: maps by mapId,
 * levels by their id as a string, and content, food and task entries by linear search. Methods
 * that change a list in place assign it back to itself so the change is recorded. The clear
 * methods replace a list and call HttpManager.UploadStorage(null, true) straight away. Content and
 * food getters report level 1 for ids with no entry.
 */
using UnityEngine;
using System.Collections.Generic;
public static class StorageMapExtension
{
    /// <summary>
    /// Returns the first map whose mapId matches; with autoCreate false, a missing map gives null.
    /// A new map is added to maps and followed by SetUploadImmediately only when mapId &gt; 0. For
    /// 0 or a negative id the caller gets a fresh map that is not stored, so each later call
    /// returns another new one.
    /// </summary>
    public static StorageMap GetStorageMap(this StorageMapProxy _this, int mapId, bool autoCreate = true)
    {
        StorageMap ret = null;
        for (int i = 0; i < _this.maps.Count; i++)
        {
            if (_this.maps[i].mapId == mapId)
            {
                ret = _this.maps[i];
                break;
            }
        }

        if (ret == null && autoCreate)
        {
            ret = new StorageMap(true);
            ret.mapId = mapId;
            if (mapId > 0)
            {
                _this.maps.Add(ret);
                _this.maps = _this.maps; //mark dirty
                SingletonPersistent<StorageManager>.Instance.SetUploadImmediately();
            }
        }
        return ret;
    }

    /// <summary>
    /// levs is keyed by the decimal string of levelId, so 7 looks up "7". Returns null when levs is
    /// null or the key is absent.
    /// </summary>
    public static StorageLevel GetLevel(this StorageMap _this, int levelId)
    {
        StorageLevel ret = null;
        var strId = levelId.ToString();
        if (_this.levs != null && _this.levs.ContainsKey(strId))
        {
            ret = _this.levs[strId];
        }
        return ret;
    }

    /// <summary>
    /// Creates levs and the level on demand, so the result is never null. A new StorageLevel is
    /// stored before it is returned, so later calls get the same object.
    /// </summary>
    public static StorageLevel GetOrCreateLevel(this StorageMap _this, int levelId)
    {
        if (_this.levs == null)
        {
            _this.levs = new Dictionary<string, StorageLevel>();
        }

        StorageLevel ret = null;

        var strId = levelId.ToString();
        if (_this.levs.ContainsKey(strId))
        {
            ret = _this.levs[strId];
        }
        else
        {
            ret = new StorageLevel();
            _this.levs.Add(strId, ret);
        }
        return ret;
    }

    /// <summary>
    /// Overwrites any level already stored under the same id.
    /// </summary>
    public static void AddLevel(this StorageMap _this, int levelId, StorageLevel level)
    {
        if (_this.levs == null)
        {
            _this.levs = new Dictionary<string, StorageLevel>();
        }
        _this.levs[levelId.ToString()] = level;
    }

    /// <summary>
    /// Drops every map and uploads at once through HttpManager.
    /// </summary>
    public static void ClearAllMaps(this StorageMapProxy _this)
    {
        _this.maps = new List<StorageMap>();
        Singleton<HttpManager>.Instance.UploadStorage(null, true);
    }

    #region Content

    /// <summary>
    /// Linear search over contents; an id with no entry reports level 1.
    /// </summary>
    public static int GetContentLevel(this StorageMap _this, int contentId)
    {
        StorageContent ret = null;
        for (int i = 0; i < _this.contents.Count; i++)
        {
            if (_this.contents[i].id == contentId)
            {
                ret = _this.contents[i];
                break;
            }
        }

        if (ret != null)
        {
            return ret.lv;
        }
        return 1;
    }

    /// <summary>
    /// Creates a StorageContent(true) entry when the id is new, then stores the level and assigns
    /// contents back to itself so the change is recorded.
    /// </summary>
    public static void SetContentLevel(this StorageMap _this, int contentId, int level)
    {
        StorageContent ret = null;
        for (int i = 0; i < _this.contents.Count; i++)
        {
            if (_this.contents[i].id == contentId)
            {
                ret = _this.contents[i];
                break;
            }
        }

        if (ret == null)
        {
            ret = new StorageContent(true);
            ret.id = contentId;
            _this.contents.Add(ret);
        }

        ret.lv = level;
        _this.contents = _this.contents;
    }

    public static int GetFoodLevel(this StorageMap _this, int foodId)
    {
        StorageFood ret = null;
        for (int i = 0; i < _this.foods.Count; i++)
        {
            if (_this.foods[i].id == foodId)
            {
                ret = _this.foods[i];
                break;
            }
        }

        if (ret != null)
        {
            return ret.lv;
        }
        return 1;
    }

    /// <summary>
    /// Same steps as SetContentLevel but on foods; the parameter named contentId is compared with
    /// the food id.
    /// </summary>
    public static void SetFoodLevel(this StorageMap _this, int contentId, int level)
    {
        StorageFood ret = null;
        for (int i = 0; i < _this.foods.Count; i++)
        {
            if (_this.foods[i].id == contentId)
            {
                ret = _this.foods[i];
                break;
            }
        }

        if (ret == null)
        {
            ret = new StorageFood(true);
            ret.id = contentId;
            _this.foods.Add(ret);
        }

        ret.lv = level;
        _this.foods = _this.foods;
    }

    /// <summary>
    /// Replaces contents with an empty list, clears BackgroundDataManager's new-upgrade data, and
    /// uploads at once.
    /// </summary>
    public static void ClearContentLevel(this StorageMap _this)
    {
        _this.contents = new List<StorageContent>();
        Singleton<BackgroundDataManager>.Instance.ClearNewUpgradeData();
        Singleton<HttpManager>.Instance.UploadStorage(null, true);
    }
    
    public static void ClearFoodLevel(this StorageMap _this)
    {
        _this.foods = new List<StorageFood>();
        Singleton<BackgroundDataManager>.Instance.ClearNewUpgradeData();
        Singleton<HttpManager>.Instance.UploadStorage(null, true);
    }
    
    /// <summary>
    /// Sums lv over stored foods only, so an id that was never set adds 0 here even though
    /// GetFoodLevel reports 1 for it. Foods at levels 2 and 3 give 5.
    /// </summary>
    public static int GetCurrentTotalFoodUpgradeLevel(this StorageMap _this)
    {
        var totalLevel = 0;
        for (int i = 0; i < _this.foods.Count; i++)
        {
            totalLevel += _this.foods[i].lv;
        }
        return totalLevel;
    }

    public static int GetCurrentTotalCookUpgradeLevel(this StorageMap _this)
    {
        var totalLevel = 0;
        for (int i = 0; i < _this.contents.Count; i++)
        {
            totalLevel += _this.contents[i].lv;
        }
        return totalLevel;
    }

    public static bool IsTaskDone(this StorageMap _this, int taskId)
    {
        if (_this.tasks == null)
        {
            return false;
        }
        return _this.tasks.Contains(taskId);
    }

    /// <summary>
    /// Adds taskId only once: a null list is created first, a duplicate returns early, and an
    /// existing list is assigned back to itself before Add.
    /// </summary>
    public static void MarkTaskDone(this StorageMap _this, int taskId)
    {
        if (_this.tasks == null)
        {
            _this.tasks = new List<int>();
        }
        else
        {
            if (_this.tasks.Contains(taskId))
            {
                return;
            }
            _this.tasks = _this.tasks; //mark dirty
        }
        _this.tasks.Add(taskId);
    }
    #endregion
}
