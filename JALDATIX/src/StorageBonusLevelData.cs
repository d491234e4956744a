/*
 * Holds one element of StorageBonusLevel.lvs: two int fields, each with its own change flag,
 * following the same setter, dirty-aggregation and JSON pattern as the parent. The parent's
 * ToJsonLite passes an indexed key such as "bonus.lvs.0", so the fields land at "bonus.lvs.0.id"
 * and "bonus.lvs.0.p". The parent's loops reach this item's flags through its IsDirty,
 * IsAutoDirty, MergeDirty and CacheAndResetDirty overrides.
 */
using SimpleJSON;
using UnityEngine;


public class StorageBonusLevelData : StorageItem
{
    protected bool isFirstCreated = false;

    private int _id;
    private int _p;

    protected StorageDirtyFlag idFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag pFlag = new StorageDirtyFlag();

    public StorageBonusLevelData()
        : base()
    {
    }

    public StorageBonusLevelData(bool firstCreate)
        : base()
    {
        isFirstCreated = firstCreate;
    }

    public int id
    {
        set
        {
            // A change here raises only this element's flags. The parent sees it through its
            // IsDirty loop, not through lvsFlag.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                idFlag.isDirty = true;
                IsDirty = true;
            }

            _id = value;
        }

        get
        {
            return _id;
        }
    }

    public int p
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                pFlag.isDirty = true;
                IsDirty = true;
            }

            _p = value;
        }

        get
        {
            return _p;
        }
    }

    /// <summary>
    /// Setting false clears only the inherited flag. A raised idFlag or pFlag still makes the
    /// getter return true.
    /// </summary>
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

            if (idFlag.isDirty)
            {
                return true;
            }

            if (pFlag.isDirty)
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
            idFlag.isAutoDirty = value;
            pFlag.isAutoDirty = value;
        }

        get
        {
            if (flag.isAutoDirty)
            {
                return true;
            }

            if (idFlag.isAutoDirty)
            {
                return true;
            }

            if (pFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    override public void MergeDirty()
    {
        base.MergeDirty();
        idFlag.Merge();
        pFlag.Merge();
    }

    override public void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        idFlag.CacheAndReset();
        pFlag.CacheAndReset();
    }

    /// <summary>
    /// When isFirstCreated is true, the whole object goes under key, for example "bonus.lvs.3",
    /// exactly once. Later calls write only the marked fields.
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

            if (idFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "id");
                N[childKey] = id;
            }


            if (pFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "p");
                N[childKey] = p;
            }

        }
    }
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();

        N["id"] = id;
        N["p"] = p;

        return N;
    }

    /// <summary>
    /// The parent's Parse calls this for each non-null array entry. A missing id or p stays 0 and
    /// nothing is marked.
    /// </summary>
    public static StorageBonusLevelData Parse(JSONNode N)
    {
        StorageBonusLevelData result = new StorageBonusLevelData();

        if (N["id"] != null)
        {
            result._id = N["id"].AsInt;
        }

        if (N["p"] != null)
        {
            result._p = N["p"].AsInt;
        }

        return result;
    }
}
