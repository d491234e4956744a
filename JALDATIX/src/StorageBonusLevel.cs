/*
 * Holds a bonus-level record made of three int fields, a list of StorageBonusLevelData children
 * and a list of ints, with per-field change tracking like the other storage items. IsDirty,
 * IsAutoDirty, MergeDirty and CacheAndResetDirty all reach into every element of lvs. A change
 * inside one child therefore makes the parent read as dirty. ToJsonLite sends a replaced lvs
 * whole; otherwise it lets each child write its own changed fields under an indexed path. bs is
 * only ever sent whole. ToJson and Parse convert the full nested structure, and Parse hands each
 * array entry to StorageBonusLevelData.Parse.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;


public class StorageBonusLevel : StorageItem
{
    protected bool isFirstCreated = false;

    private int _s;
    private int _r;
    /// <summary>
    /// Replacing this list raises lvsFlag. Other changes are seen through each element's IsDirty.
    /// </summary>
    private List<StorageBonusLevelData> _lvs = new List<StorageBonusLevelData>();
    /// <summary>
    /// In-place edits such as Add or an index assignment go through the getter and raise no flag.
    /// Only assigning a new list through bs marks it, and then ToJsonLite resends every element.
    /// </summary>
    private List<int> _bs = new List<int>();
    private int _rc;

    protected StorageDirtyFlag sFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag rFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag lvsFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag bsFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag rcFlag = new StorageDirtyFlag();

    public StorageBonusLevel()
        : base()
    {
    }

    public StorageBonusLevel(bool firstCreate)
        : base()
    {
        isFirstCreated = firstCreate;
    }

    public int s
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                sFlag.isDirty = true;
                IsDirty = true;
            }

            _s = value;
        }

        get
        {
            return _s;
        }
    }

    public int r
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                rFlag.isDirty = true;
                IsDirty = true;
            }

            _r = value;
        }

        get
        {
            return _r;
        }
    }

    public List<StorageBonusLevelData> lvs
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                // Replacing the list raises its own flag, so the whole list is sent. Other partial
                // updates for lvs come from the elements themselves.
                lvsFlag.isDirty = true;
                IsDirty = true;
            }

            _lvs = value;
        }

        get
        {
            return _lvs;
        }
    }

    public List<int> bs
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                bsFlag.isDirty = true;
                IsDirty = true;
            }

            _bs = value;
        }

        get
        {
            return _bs;
        }
    }

    public int rc
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                rcFlag.isDirty = true;
                IsDirty = true;
            }

            _rc = value;
        }

        get
        {
            return _rc;
        }
    }

    override public bool IsDirty
    {
        set
        {
            flag.isDirty = value;
        }

        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (sFlag.isDirty)
            {
                return true;
            }

            if (rFlag.isDirty)
            {
                return true;
            }

            if (lvsFlag.isDirty)
            {
                return true;
            }

            // A child's own IsDirty counts here. A change to one element's p makes this whole item
            // dirty even though no flag of this class is raised. A null list is skipped.
            if (lvs != null)
            {
                for (int i = 0; i < lvs.Count; i++)
                {
                    if (lvs[i].IsDirty)
                    {
                        return true;
                    }
                }
            }

            if (bsFlag.isDirty)
            {
                return true;
            }

            if (rcFlag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    override public bool IsAutoDirty
    {
        set
        {
            flag.isAutoDirty = value;
            sFlag.isAutoDirty = value;
            rFlag.isAutoDirty = value;
            lvsFlag.isAutoDirty = value;
            // Pushes the value into each element present now. Elements added to the list later
            // keep whatever setting they already had.
            if (lvs != null)
            {
                for (int i = 0; i < lvs.Count; i++)
                {
                    lvs[i].IsAutoDirty = value;
                }
            }

            bsFlag.isAutoDirty = value;
            rcFlag.isAutoDirty = value;
        }

        get
        {
            if (flag.isAutoDirty)
            {
                return true;
            }

            if (sFlag.isAutoDirty)
            {
                return true;
            }

            if (rFlag.isAutoDirty)
            {
                return true;
            }

            if (lvsFlag.isAutoDirty)
            {
                return true;
            }

            if (lvs != null)
            {
                for (int i = 0; i < lvs.Count; i++)
                {
                    if (lvs[i].IsAutoDirty)
                    {
                        return true;
                    }
                }
            }

            if (bsFlag.isAutoDirty)
            {
                return true;
            }

            if (rcFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    override public void MergeDirty()
    {
        base.MergeDirty();
        sFlag.Merge();
        rFlag.Merge();
        lvsFlag.Merge();
        // Recurses into each element so the children's flags go through the same merge step as the
        // parent's.
        if (lvs != null)
        {
            for (int i = 0; i < lvs.Count; i++)
            {
                lvs[i].MergeDirty();
            }
        }
        bsFlag.Merge();
        rcFlag.Merge();
    }

    override public void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        sFlag.CacheAndReset();
        rFlag.CacheAndReset();
        lvsFlag.CacheAndReset();
        // Children are reset together with the parent, so a child's changes are not written again
        // once this runs.
        if (lvs != null)
        {
            for (int i = 0; i < lvs.Count; i++)
            {
                lvs[i].CacheAndResetDirty();
            }
        }
        bsFlag.CacheAndReset();
        rcFlag.CacheAndReset();
    }

    /// <summary>
    /// With key "bonus", a raised rFlag writes "bonus.r". If lvsFlag is clear and element 2 has
    /// only p marked, that element writes "bonus.lvs.2.p". Element paths use list positions at
    /// write time, so inserting or removing an element changes the index a later change is written
    /// under.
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

            if (sFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "s");
                N[childKey] = s;
            }


            if (rFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "r");
                N[childKey] = r;
            }

            // A replaced list is sent whole under "key.lvs", built from each child's ToJson. The
            // children's own flags play no part in that case.
            if (lvsFlag.isDirty)
            {
                if (lvs != null)
                {
                    string childKey = string.Format("{0}.{1}", key, "lvs");
                    N[childKey] = new JSONArray();
                    for (int i = 0; i < lvs.Count; i++)
                    {
                        // In SimpleJSON, index -1 appends to the JSONArray.
                        N[childKey][-1] = lvs[i].ToJson();
                    }
                }
            }
            else if (lvs != null)
            {
                // Each element decides for itself what to write. One built with firstCreate true
                // writes its whole object under "key.lvs.i" once; the others write only their
                // marked fields.
                for (int i = 0; i < lvs.Count; i++)
                {
                    string childeKey = string.Format("{0}.{1}.{2}", key, "lvs", i);
                    lvs[i].ToJsonLite(childeKey, N);
                }
            }


            // bs has no per-element tracking, so any send rewrites the full array.
            if (bsFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "bs");
                N[childKey] = new JSONArray();

                for (int i = 0; i < bs.Count; i++)
                {
                    N[childKey][-1] = bs[i];
                }
            }


            if (rcFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "rc");
                N[childKey] = rc;
            }

        }
    }
    /// <summary>
    /// A null lvs or bs is left out of the object rather than written as an empty array.
    /// </summary>
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();

        N["s"] = s;
        N["r"] = r;
        if (lvs != null)
        {
            N["lvs"] = new JSONArray();
            for (int i = 0; i < lvs.Count; i++)
            {
                N["lvs"][-1] = lvs[i].ToJson();
            }
        }

        if (bs != null)
        {
            N["bs"] = new JSONArray();
            for (int i = 0; i < bs.Count; i++)
            {
                N["bs"][-1] = bs[i];
            }
        }
        N["rc"] = rc;

        return N;
    }

    /// <summary>
    /// As in the other Parse methods, values go into backing fields and no flag is raised. A
    /// present lvs or bs key replaces the initial empty list. If its value is not an array, AsArray
    /// gives null and the list stays empty.
    /// </summary>
    public static StorageBonusLevel Parse(JSONNode N)
    {
        StorageBonusLevel result = new StorageBonusLevel();

        if (N["s"] != null)
        {
            result._s = N["s"].AsInt;
        }

        if (N["r"] != null)
        {
            result._r = N["r"].AsInt;
        }

        if (N["lvs"] != null)
        {
            result._lvs = new List<StorageBonusLevelData>();
            JSONArray jsonArray = N["lvs"].AsArray;
            if (jsonArray != null)
            {
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    // Null entries are skipped, so an element's index in the result can be lower
                    // than in the source array.
                    if (jsonArray[i] != null)
                    {
                        // Adding through the lvs getter raises no flag, unlike assigning the
                        // property.
                        result.lvs.Add(StorageBonusLevelData.Parse(jsonArray[i]));
                    }
                }
            }
        }

        if (N["bs"] != null)
        {
            result._bs = new List<int>();
            JSONArray jsonArray = N["bs"].AsArray;
            if (jsonArray != null)
            {
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    if (jsonArray[i] != null)
                    {
                        result.bs.Add(jsonArray[i].AsInt);
                    }
                }
            }
        }

        if (N["rc"] != null)
        {
            result._rc = N["rc"].AsInt;
        }

        return result;
    }
}
