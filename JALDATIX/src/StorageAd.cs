/*
 * Tracks two lists of StorageAdItem entries and two scalar values, each with a field flag that is
 * raised only when the property is assigned. IsDirty and IsAutoDirty also look inside every list
 * entry, so an entry changed in place marks the whole object dirty. ToJsonLite writes a reassigned
 * list as a full array; otherwise each entry writes its own changes under an indexed key.
 * MergeDirty and CacheAndResetDirty walk both lists and then step the field flags. Parse rebuilds
 * the lists from JSON arrays without raising any flag.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ad-view counters: two lists of per-id entries plus a reset time and the rm value, each with
/// a field flag.
/// </summary>
public class StorageAd : StorageItem
{
    /// <summary>
    /// Cleared by the first ToJsonLite call. Parse uses the parameterless constructor, so a loaded
    /// object never takes the whole-object path.
    /// </summary>
    protected bool isFirstCreated;

    private List<StorageAdItem> _adCount = new List<StorageAdItem>();
    private List<StorageAdItem> _rewardCount = new List<StorageAdItem>();
    /// <summary>
    /// Starts at -1, and ToJson always writes it, so an object never given a reset time serialises
    /// -1 rather than omitting the key.
    /// </summary>
    private long _adResetTime = -1;
    private int _rm;

    protected StorageDirtyFlag adCountFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag rewardCountFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag adResetTimeFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag rmFlag = new StorageDirtyFlag();

    /// <summary>
    /// Replacing a list raises its own flag, so ToJsonLite writes that list whole; other changes
    /// are written through each entry's own changes.
    /// </summary>
    public List<StorageAdItem> adCount
    {
        get { return _adCount; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                adCountFlag.isDirty = true;
                IsDirty = true;
            }
            _adCount = value;
        }
    }
    public List<StorageAdItem> rewardCount
    {
        get { return _rewardCount; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                rewardCountFlag.isDirty = true;
                IsDirty = true;
            }
            _rewardCount = value;
        }
    }
    public long adResetTime
    {
        get { return _adResetTime; }
        set
        {
            // The flag is raised even when the same value is assigned, so the value is resent on
            // the next ToJsonLite.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                adResetTimeFlag.isDirty = true;
                IsDirty = true;
            }
            _adResetTime = value;
        }
    }

    public int rm
    {
        get { return _rm; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                rmFlag.isDirty = true;
                IsDirty = true;
            }
            _rm = value;
        }
    }


    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;
            // Entries must be non-null, since each one is dereferenced here and in every other
            // loop over the lists.
            if (adCount != null)
            {
                for (int i = 0; i < adCount.Count; i++)
                {
                    if (this.adCount[i].IsDirty)
                        return true;
                }
            }
            if (rewardCount != null)
            {
                for (int i = 0; i < rewardCount.Count; i++)
                {
                    if (this.rewardCount[i].IsDirty)
                        return true;
                }
            }
            // The list flags count too, so a reassigned empty list still reports dirty.
            if (adCountFlag.isDirty || rewardCountFlag.isDirty) return true;
            if (adResetTimeFlag.isDirty) return true;
            if (rmFlag.isDirty) return true;

            return false;
        }
        set
        {
            flag.isDirty = value;
        }
    }

    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty) return true;
            if (adCount != null)
            {
                for (int i = 0; i < adCount.Count; i++)
                {
                    if (this.adCount[i].IsAutoDirty)
                        return true;
                }
            }
            if (rewardCount != null)
            {
                for (int i = 0; i < rewardCount.Count; i++)
                {
                    if (this.rewardCount[i].IsAutoDirty)
                        return true;
                }
            }
            if (adCountFlag.isAutoDirty || rewardCountFlag.isAutoDirty) return true;
            if (adResetTimeFlag.isAutoDirty) return true;
            if (rmFlag.isAutoDirty) return true;
            return false;
        }
        set
        {
            // Propagates to every current entry; entries added to a list later keep whatever
            // auto-dirty state they had.
            flag.isAutoDirty = value;
            if (adCount != null)
            {
                for (int i = 0; i < adCount.Count; i++)
                {
                    this.adCount[i].IsAutoDirty = value;
                }
            }
            if (rewardCount != null)
            {
                for (int i = 0; i < rewardCount.Count; i++)
                {
                    this.rewardCount[i].IsAutoDirty = value;
                }
            }
            adCountFlag.isAutoDirty = value;
            rewardCountFlag.isAutoDirty = value;
            adResetTimeFlag.isAutoDirty = value;
            rmFlag.isAutoDirty = value;
        }
    }

    public StorageAd()
    {
    }

    public StorageAd(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    /// <summary>
    /// Each entry's MergeDirty runs before the field flags' Merge. A new field must join this
    /// method, CacheAndResetDirty and both dirty getters.
    /// </summary>
    public override void MergeDirty()
    {
        base.MergeDirty();
        if (adCount != null)
        {
            for (int i = 0; i < adCount.Count; i++)
            {
                this.adCount[i].MergeDirty();
            }
        }
        if (rewardCount != null)
        {
            for (int i = 0; i < rewardCount.Count; i++)
            {
                this.rewardCount[i].MergeDirty();
            }
        }
        adCountFlag.Merge();
        rewardCountFlag.Merge();
        adResetTimeFlag.Merge();
        rmFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        if (adCount != null)
        {
            for (int i = 0; i < adCount.Count; i++)
            {
                this.adCount[i].CacheAndResetDirty();
            }
        }
        if (rewardCount != null)
        {
            for (int i = 0; i < rewardCount.Count; i++)
            {
                this.rewardCount[i].CacheAndResetDirty();
            }
        }
        adCountFlag.CacheAndReset();
        rewardCountFlag.CacheAndReset();
        adResetTimeFlag.CacheAndReset();
        rmFlag.CacheAndReset();
    }

    /// <summary>
    /// List entries are addressed by index, such as "ad.adCount.2" for the third entry; a replaced
    /// list is written whole, as "ad.adCount".
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
        }
        else
        {
            // The whole array stands in for per-entry output, so the else branch avoids writing
            // indexed keys that the full array already covers. If the list is null, the loop guard
            // yields an empty array.
            if (adCountFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "adCount");
                N[k] = new JSONArray();
                for (int i = 0; adCount != null && i < adCount.Count; i++)
                {
                    N[k][-1] = adCount[i].ToJson();
                }
            }
            else if (adCount != null)
            {
                // An entry added in place reaches the output only through its own ToJsonLite, for
                // example written whole at "ad.adCount.3" when it was built with firstCreate true.
                for (int i = 0; i < adCount.Count; i++)
                {
                    var k = string.Format("{0}.{1}.{2}", key, "adCount", i);
                    adCount[i].ToJsonLite(k, N);
                }
            }
            if (rewardCountFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "rewardCount");
                N[k] = new JSONArray();
                for (int i = 0; rewardCount != null && i < rewardCount.Count; i++)
                {
                    N[k][-1] = rewardCount[i].ToJson();
                }
            }
            else if (rewardCount != null)
            {
                for (int i = 0; i < rewardCount.Count; i++)
                {
                    var k = string.Format("{0}.{1}.{2}", key, "rewardCount", i);
                    rewardCount[i].ToJsonLite(k, N);
                }
            }
            // Scalars are written as flat dotted keys, for example "ad.adResetTime", and only when
            // their flag is set.
            if (adResetTimeFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "adResetTime");
                N[k] = this.adResetTime;
            }
            if (rmFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "rm");
                N[k] = this.rm;
            }

        }

    }

    /// <summary>
    /// Null lists are left out, while the scalars are always written; Parse then keeps a left-out
    /// list as the default empty list.
    /// </summary>
    public JSONNode ToJson()
    {
        var jN = new JSONObject();


        if (adCount != null)
        {
            jN["adCount"] = new JSONArray();
            for (int i = 0; i < adCount.Count; i++)
            {
                // Index -1 on a SimpleJSON array appends, so the entries keep list order.
                jN["adCount"][-1] = this.adCount[i].ToJson();
            }
        }
        if (rewardCount != null)
        {
            jN["rewardCount"] = new JSONArray();
            for (int i = 0; i < rewardCount.Count; i++)
            {
                jN["rewardCount"][-1] = this.rewardCount[i].ToJson();
            }
        }
        jN["adResetTime"] = this.adResetTime;
        jN["rm"] = this.rm;

        return jN;
    }


    public static StorageAd Parse(JSONNode N)
    {
        var temp = new StorageAd();

        {
            if (N["adCount"] != null)
            {
                // A present key always yields a fresh list, even when the value is not an array;
                // AsArray is then null and the list stays empty.
                temp._adCount = new List<StorageAdItem>();
                var array = N["adCount"].AsArray;
                if (array != null)
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        // Null elements are skipped, so the parsed list can be shorter than the
                        // array and indexes shift: [a, null, b] gives two entries, at 0 and 1.
                        if (array[i] != null)
                            temp.adCount.Add(StorageAdItem.Parse(array[i]));
                    }
                }
            }
        }
        {
            if (N["rewardCount"] != null)
            {
                temp._rewardCount = new List<StorageAdItem>();
                var array = N["rewardCount"].AsArray;
                if (array != null)
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        if (array[i] != null)
                            temp.rewardCount.Add(StorageAdItem.Parse(array[i]));
                    }
                }
            }

        }
        {
            // AsLong keeps values beyond the int range; a missing key leaves -1.
            if (N["adResetTime"] != null)
                temp._adResetTime = N["adResetTime"].AsLong;
        }
        {
            if (N["rm"] != null)
                temp._rm = N["rm"].AsInt;
        }

        return temp;
    }
}
