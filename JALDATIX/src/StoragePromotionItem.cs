/*
 * Holds one promotion entry, a string and three numbers, each with its own dirty flag;
 * StoragePromotion keeps these entries in its list. When dirty tracking is on, setters raise both
 * the field flag and the object-level flag. The IsDirty and IsAutoDirty getters report any raised
 * flag, and the merge and reset methods call the base step and then the same step on each field
 * flag. ToJson and Parse move all the fields to and from a JSON object. ToJsonLite writes a full
 * snapshot on its first call and only the flagged fields, under dotted keys, after that.
 */
using SimpleJSON;
using UnityEngine;

#region code common

public class StoragePromotionItem : StorageItem
{
    /// <summary>
    /// Only the bool constructor sets this; the first ToJsonLite call clears it.
    /// </summary>
    protected bool isFirstCreated;

    #region init

    public StoragePromotionItem()
    {
    }

    public StoragePromotionItem(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field
    private string _n;
    protected StorageDirtyFlag nFlag = new StorageDirtyFlag();

    public string n
    {
        get { return _n; }
        set
        {
            // Skipped when either the instance switch or the static StorageDirtyFlag switch is
            // off; the value then changes without any flag.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                nFlag.isDirty = true;
                IsDirty = true;
            }

            _n = value;
        }
    }

    private int _i;
    protected StorageDirtyFlag iFlag = new StorageDirtyFlag();

    public int i
    {
        get { return _i; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                iFlag.isDirty = true;
                IsDirty = true;
            }

            _i = value;
        }
    }

    private long _t;
    protected StorageDirtyFlag tFlag = new StorageDirtyFlag();

    public long t
    {
        get { return _t; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                tFlag.isDirty = true;
                IsDirty = true;
            }

            _t = value;
        }
    }

    private int _c;
    protected StorageDirtyFlag cFlag = new StorageDirtyFlag();

    public int c
    {
        get { return _c; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                cFlag.isDirty = true;
                IsDirty = true;
            }

            _c = value;
        }
    }

    #endregion


    #region IsDirty
    /// <summary>
    /// Checks the object flag and then n, i, t and c, returning true at the first raised one; the
    /// setter changes only the object flag.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (nFlag.isDirty)
            {
                return true;
            }

            if (iFlag.isDirty)
            {
                return true;
            }

            if (tFlag.isDirty)
            {
                return true;
            }

            if (cFlag.isDirty)
            {
                return true;
            }

            return false;
        }
        set { flag.isDirty = value; }
    }

    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty)
            {
                return true;
            }

            if (nFlag.isAutoDirty)
            {
                return true;
            }

            if (iFlag.isAutoDirty)
            {
                return true;
            }

            if (tFlag.isAutoDirty)
            {
                return true;
            }

            if (cFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        // Writes the same value into the object flag and all four field flags.
        set
        {
            flag.isAutoDirty = value;
            nFlag.isAutoDirty = value;
            iFlag.isAutoDirty = value;
            tFlag.isAutoDirty = value;
            cFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    public override void MergeDirty()
    {
        base.MergeDirty();
        nFlag.Merge();
        iFlag.Merge();
        tFlag.Merge();
        cFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        nFlag.CacheAndReset();
        iFlag.CacheAndReset();
        tFlag.CacheAndReset();
        cFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// The parent passes a key such as "promo.promotions.0", so a changed c is written as
    /// N["promo.promotions.0.c"]; fields whose flag is down are left out.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        // A freshly created item writes its full object once under key itself, then switches to
        // deltas.
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (nFlag.isDirty)
        {
            string nKey = string.Format("{0}.{1}", key, "n");
            N[nKey] = n;
        }
        if (iFlag.isDirty)
        {
            string iKey = string.Format("{0}.{1}", key, "i");
            N[iKey] = i;
        }
        if (tFlag.isDirty)
        {
            string tKey = string.Format("{0}.{1}", key, "t");
            N[tKey] = t;
        }
        if (cFlag.isDirty)
        {
            string cKey = string.Format("{0}.{1}", key, "c");
            N[cKey] = c;
        }
    }

    /// <summary>
    /// All four fields are always written, even at their defaults.
    /// </summary>
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
        { N["n"] = n; }
        { N["i"] = i; }
        { N["t"] = t; }
        { N["c"] = c; }
        return N;
    }

    /// <summary>
    /// Writes backing fields directly, so no flag is raised; an absent key leaves that field at its
    /// default, null for n and 0 for the numbers.
    /// </summary>
    public static StoragePromotionItem Parse(JSONNode N)
    {
        StoragePromotionItem T = new StoragePromotionItem();

        if (N["n"] != null)
        {
            T._n = N["n"].Value;
        }
        if (N["i"] != null)
        {
            T._i = N["i"].AsInt;
        }
        if (N["t"] != null)
        {
            T._t = N["t"].AsLong;
        }
        if (N["c"] != null)
        {
            T._c = N["c"].AsInt;
        }

        return T;
    }
    #endregion
}
#endregion
