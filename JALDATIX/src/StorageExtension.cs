/*
 * Extension methods over the save-data records track timed avatar ownership, what the avatar
 * wears, a daily "like" score, bonus-level stars and per-device save versions. Ownership is a map
 * from avatar id string to an expiry time in seconds on the clock from
 * NewTimeUtils.GetLocalStableTime, where -1 means permanent. Validate and ValidateAndNotifyWearing
 * first bring the like score up to date, then take off every worn item whose timed ownership has
 * run out, through SetWearing. GetMergeResult and ResolveConflict compare and combine two version
 * maps keyed by device id to choose between local and server saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public static class StorageExtension
{
    /// <summary>
    /// Grants or extends ownership; a durationDays of -1 grants it permanently, and any other value
    /// is turned into an expiry by adding whole days of seconds.
    /// </summary>
    public static void SetOwned(this StorageAvatar _this, int avatarId, int durationDays = -1)
    {
        string avatarIdStr = avatarId.ToString();
        int serverTime = NewTimeUtils.GetLocalStableTime();
        if (_this.owned.ContainsKey(avatarIdStr))
        {
            // Permanent ownership always wins: once an id holds -1, a later timed grant leaves it
            // permanent.
            if (durationDays == -1 || _this.owned[avatarIdStr] == -1)
            {
                _this.owned[avatarIdStr] = -1;
            }
            else
            {
                // Unexpired time is kept and extended: with the stored expiry at now + 1 day and
                // durationDays 2, the new expiry is now + 3 days; with an expiry already in the
                // past it is now + 2 days.
                int expireTime = Mathf.Max(serverTime, _this.owned[avatarIdStr]) + durationDays * NewTimeUtils.SECOND_PER_DAY;
                _this.owned[avatarIdStr] = expireTime;
            }
        }
        else if (durationDays == -1)
        {
            _this.owned.Add(avatarIdStr, -1);
        }
        else
        {
            int expireTime = serverTime + durationDays * NewTimeUtils.SECOND_PER_DAY;
            _this.owned.Add(avatarIdStr, expireTime);
        }
        // Reassigning the same dictionary runs the property setter, because changing the
        // dictionary's contents in place goes around it; in the storage classes shown here, the
        // setter is what marks a field dirty.
        _this.owned = _this.owned;
    }


    /// <summary>
    /// An avatar counts as owned if it is permanent or its expiry is still strictly after now; ids
    /// that were never granted are not owned.
    /// </summary>
    public static bool IsOwned(this StorageAvatar _this, int avatarId)
    {
        string avatarIdStr = avatarId.ToString();
        if (_this.owned.ContainsKey(avatarIdStr))
        {
            int ExpireTime = _this.owned[avatarIdStr];
            int serverTime = NewTimeUtils.GetLocalStableTime();
            return ExpireTime == -1 || ExpireTime > serverTime;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 for permanent ownership, 0 for an expired or never-owned avatar, and otherwise
    /// the days left rounded up.
    /// </summary>
    public static int GetValidityDays(this StorageAvatar _this, int avatarId)
    {
        string avatarIdStr = avatarId.ToString();
        if (_this.owned.ContainsKey(avatarIdStr))
        {
            int expireTime = _this.owned[avatarIdStr];
            if (expireTime == -1)
            {
                return expireTime;
            }
            int serverTime = NewTimeUtils.GetLocalStableTime();
            if (expireTime <= serverTime)
            {
                return 0;
            }
            // Partial days round up: 36 hours left is 1.5 days, which returns 2.
            return Mathf.CeilToInt((expireTime - serverTime) * 1f / NewTimeUtils.SECOND_PER_DAY);
        }
        return 0;
    }

    /// <summary>
    /// Brings the like score up to date, then takes off every worn item whose timed ownership
    /// expired before now.
    /// </summary>
    public static void Validate(this StorageAvatar _this)
    {
        // The like score is updated before anything is taken off, so the elapsed days are credited
        // with the items that were still worn.
        _this.CalcualteLike();

        int serverTime = NewTimeUtils.GetLocalStableTime();
        foreach (var item in _this.owned)
        {
            if (item.Value == -1)
                continue;
            if (item.Value < serverTime)
            {
                // An id missing from the table gives null, which SetWearing ignores.
                TableAvatar tableAvatar = TableManager.GetAvatarByID(int.Parse(item.Key));
                _this.SetWearing(tableAvatar, false);
            }
        }
    }

    /// <summary>
    /// Works like Validate, but takes off only expired items that are actually worn, and returns
    /// them so the caller can react.
    /// </summary>
    public static List<TableAvatar> ValidateAndNotifyWearing(this StorageAvatar _this)
    {
        _this.CalcualteLike();

        List<TableAvatar> listToTakeOff = new List<TableAvatar>();
        int serverTime = NewTimeUtils.GetLocalStableTime();
        foreach (var item in _this.owned)
        {
            if (item.Value == -1)
                continue;
            if (item.Value < serverTime)
            {
                TableAvatar tableAvatar = TableManager.GetAvatarByID(int.Parse(item.Key));
                // Validity is not checked again here, because the expiry test above has already
                // settled it.
                if (_this.IsWearing(tableAvatar, false))
                {
                    _this.SetWearing(tableAvatar, false);
                    listToTakeOff.Add(tableAvatar);
                }
            }
        }
        return listToTakeOff;
    }


    /// <summary>
    /// Adds to like, for each whole day elapsed since likeTS, the like value of each worn clothes,
    /// hair and adornment item, then caps the total at the global limit.
    /// </summary>
    public static void CalcualteLike(this StorageAvatar _this)
    {
        int serverTime = NewTimeUtils.GetLocalStableTime();
        // A zero stamp means counting has not started: the first call only records now and adds
        // nothing.
        if (_this.likeTS == 0)
        {
            _this.likeTS = serverTime;
            return;
        }
        // Integer division counts only whole days, so anything under a day returns with nothing
        // changed.
        int day = (serverTime - _this.likeTS) / NewTimeUtils.SECOND_PER_DAY;
        if (day <= 0)
        {
            return;
        }
        // The stamp moves forward by exactly the days counted, not to now, so the leftover part of
        // a day carries over: after 2.5 days, 2 are credited and half a day remains.
        _this.likeTS = _this.likeTS + day * NewTimeUtils.SECOND_PER_DAY;

        {
            TableAvatar avatar = null;
            if (_this.clothes > 0)
            {
                avatar = TableManager.GetAvatarByID(_this.clothes);
            }
            // With no clothes chosen (id 0 or below) or an unknown id, the default clothes item is
            // credited instead; hair below works the same way.
            if (avatar == null)
            {
                avatar = GameUtils.GetDefaultAvatar(AvatarType.Clothes);
            }

            if (avatar != null)
            {
                // One value from likeRange is drawn per item and multiplied by the day count, so
                // every elapsed day of a call gets the same amount.
                int like = avatar.likeRange.Value(true);
                _this.like += day * like;
            }
        }

        {
            TableAvatar avatar = null;
            if (_this.hair > 0)
            {
                avatar = TableManager.GetAvatarByID(_this.hair);
            }
            if (avatar == null)
            {
                avatar = GameUtils.GetDefaultAvatar(AvatarType.HairStyle);
            }

            if (avatar != null)
            {
                int like = avatar.likeRange.Value(true);
                _this.like += day * like;
            }
        }

        // Adornments have no default: only listed ids that exist in the table are credited.
        if (_this.adorns != null)
        {
            for (int i = 0; i < _this.adorns.Count; ++i)
            {
                TableAvatar avatar = TableManager.GetAvatarByID(_this.adorns[i]);
                if (avatar != null)
                {
                    int like = avatar.likeRange.Value(true);
                    _this.like += day * like;
                }
            }
        }

        // Only the upper bound is enforced, and only on calls that credited at least one day.
        if (_this.like > Singleton<Globals>.Instance.V.avatarLikeLimit)
        {
            _this.like = Singleton<Globals>.Instance.V.avatarLikeLimit;
        }
    }


    /// <summary>
    /// Answers whether an item is worn; with checkValidity set, an item that is not currently owned
    /// counts as not worn.
    /// </summary>
    public static bool IsWearing(this StorageAvatar _this, TableAvatar table, bool checkValidity = false)
    {
        if (table == null)
            return false;
        if (checkValidity && !_this.IsOwned(table.id))
            return false;
        AvatarType avatarType = (AvatarType)table.avatarType;
        bool isWearing = false;
        switch (avatarType)
        {
            case AvatarType.Clothes:
                // A clothes id of 0 or below means nothing is chosen, so the table's default
                // clothes item counts as worn.
                isWearing = _this.clothes == table.id || (_this.clothes <= 0 && table.isDefault == 1);
                break;
            case AvatarType.HairStyle:
                isWearing = _this.hair == table.id || (_this.hair <= 0 && table.isDefault == 1);
                break;
            case AvatarType.Adornment:
                // Adornments are worn when their id is in the adorns list; types other than the
                // three handled are never worn.
                isWearing = _this.adorns.Contains(table.id);
                break;
            default:
                break;
        }
        return isWearing;
    }

    /// <summary>
    /// Puts on or takes off one item; a null table does nothing.
    /// </summary>
    public static void SetWearing(this StorageAvatar _this, TableAvatar table, bool toWear)
    {
        if (table == null)
            return;
        switch ((AvatarType)table.avatarType)
        {
            case AvatarType.Clothes:
                if (toWear)
                {
                    _this.clothes = table.id;
                }
                else
                {
                    if (_this.clothes == table.id)
                    {
                        // Taking off clears the slot only if this item is the one worn, and -1
                        // then makes IsWearing report the default item as worn.
                        _this.clothes = -1;
                    }
                }
                break;
            case AvatarType.HairStyle:
                if (toWear)
                {
                    _this.hair = table.id;
                }
                else
                {
                    if (_this.hair == table.id)
                    {
                        _this.hair = -1;
                    }
                }
                break;
            case AvatarType.Adornment:
                if (toWear)
                {
                    if (!_this.adorns.Contains(table.id))
                    {
                        if (_this.adorns.Count > 0)
                        {
                            // Putting on an adornment first drops every listed adornment that uses
                            // the same slot, as well as ids with no table entry, so a slot holds
                            // one item.
                            _this.adorns.RemoveAll((int adornId) =>
                            {
                                TableAvatar tableAvatar = TableManager.GetAvatarByID(adornId);
                                return tableAvatar == null || GameUtils.UseSameSlot(tableAvatar, table);
                            }
                            );
                        }
                        _this.adorns.Add(table.id);
                        // Reassigning the list runs the setter, because Add and Remove alone
                        // change it in place.
                        _this.adorns = _this.adorns;
                    }
                }
                else
                {
                    if (_this.adorns.Contains(table.id))
                    {
                        _this.adorns.Remove(table.id);
                        _this.adorns = _this.adorns;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Counts bonus levels whose p equals 1, one star per such level.
    /// </summary>
    public static int GetStars(this StorageBonusLevel _this)
    {
        int starts = 0;
        for (int i = 0; i < _this.lvs.Count; ++i)
        {
            if (_this.lvs[i].p == 1)
            {
                ++starts;
            }
        }
        return starts;
    }

    /// <summary>
    /// Returns the saved entry for levelId, creating the list on first use and appending a new
    /// entry if none matches.
    /// </summary>
    public static StorageBonusLevelData GetOrCreateLevel(this StorageBonusLevel _this, int levelId)
    {
        if (_this.lvs == null)
        {
            _this.lvs = new List<StorageBonusLevelData>();
        }

        StorageBonusLevelData level = _this.lvs.Find((StorageBonusLevelData item) => { return item.id == levelId; });
        if (level != null)
            return level;


        // The new entry is built with true, the same argument the storage classes shown here take
        // as firstCreate.
        level = new StorageBonusLevelData(true) { id = levelId };
        _this.lvs.Add(level);
        return level;
    }

    /// <summary>
    /// A device with no entry in the map is treated as version 0.
    /// </summary>
    static int GetVersion(this StorageVersionMap versionMap, string key)
    {
        Dictionary<string, int> versions = versionMap.versions;
        if (versions.ContainsKey(key))
        {
            return versions[key];
        }
        return 0;
    }

    /// <summary>
    /// Decides which save to keep: local if this device has progress the server lacks, server if
    /// any device has progress the local copy lacks, conflict if both are true.
    /// </summary>
    public static StorageManager.StorageMergeResult GetMergeResult(this StorageVersionMap localVersionMap, StorageVersionMap servVersionMap)
    {
        string openUDID = DeviceHelper.GetOpenUDID();

        // Local progress is judged only by this device's own counter, found under the open UDID.
        bool localAheadServer = GetVersion(localVersionMap, openUDID) > GetVersion(servVersionMap, openUDID);

        bool serverAheadLocal = false;
        // Every device listed on the server is checked, and the first one with a higher server
        // count is enough.
        foreach(var servKeyValue in servVersionMap.versions)
        {
            string key = servKeyValue.Key; 
            if (GetVersion(localVersionMap, key) < GetVersion(servVersionMap, key))
            {
                serverAheadLocal = true;
                break;
            }
        }

        // Example for device A: local {A:3, B:1} against server {A:2, B:2} is ahead on A and
        // behind on B, which is a conflict.
        if (localAheadServer && serverAheadLocal)
        {
            return StorageManager.StorageMergeResult.Conflict;
        }

        if (serverAheadLocal)
        {
            return StorageManager.StorageMergeResult.UseServer;
        }
        
        // Equal maps, or a local copy that is only ahead, keep the local save.
        return StorageManager.StorageMergeResult.UseLocal;
    }

    /// <summary>
    /// Sets every key from both maps, in this map, to one more than the highest version in either
    /// map.
    /// </summary>
    public static void ResolveConflict(this StorageVersionMap _this, StorageVersionMap other)
    {
        int newVersion = 0;
        List<string> keysToBeReduced = new List<string>();

        foreach(var pair in _this.versions)
        {
            newVersion = Mathf.Max(newVersion, _this.versions[pair.Key]);
            keysToBeReduced.Add(pair.Key);
        }

        foreach(var pair in other.versions)
        {
            newVersion = Mathf.Max(newVersion, other.versions[pair.Key]);
            keysToBeReduced.Add(pair.Key);
        }

        // Example: {A:3, B:1} and {A:2, B:2, C:5} give 6, so this map becomes {A:6, B:6, C:6}.
        ++newVersion;

        foreach(var key in keysToBeReduced)
        {
            // Afterwards no key of the other map is ahead of this one, so GetMergeResult against
            // it no longer reports the server as ahead. Keys seen in both maps are just written
            // twice.
            _this.versions[key] = newVersion;
        }
    }
}
