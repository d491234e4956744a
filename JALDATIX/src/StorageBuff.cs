/*
 * Holds a buff record of three int fields, t, s and d, each with its own change flag, using the
 * same pattern as the other storage items. Setters store the value and, when both the instance and
 * the global dirty switches are on, raise the field flag and the inherited item flag. IsDirty and
 * IsAutoDirty combine the four flags, and MergeDirty and CacheAndResetDirty forward to each of
 * them. ToJsonLite writes the whole object once after construction with firstCreate true, and
 * otherwise only the marked fields as "key.t", "key.s" and "key.d".
 */
using SimpleJSON;
using UnityEngine;


public class StorageBuff : StorageItem
{
    /// <summary>
    /// Cleared by the first ToJsonLite call, so the full-object write happens at most once per
    /// instance.
    /// </summary>
    protected bool isFirstCreated = false;

    private int _t;
    private int _s;
    private int _d;

    protected StorageDirtyFlag tFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag sFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag dFlag = new StorageDirtyFlag();

    public StorageBuff()
        : base()
    {
    }

    public StorageBuff(bool firstCreate)
        : base()
    {
        isFirstCreated = firstCreate;
    }

    public int t
    {
        set
        {
            // Assigning the current value again still marks t. A value set while either switch is
            // off is stored but never written by ToJsonLite.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                tFlag.isDirty = true;
                IsDirty = true;
            }

            _t = value;
        }

        get
        {
            return _t;
        }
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

    public int d
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                dFlag.isDirty = true;
                IsDirty = true;
            }

            _d = value;
        }

        get
        {
            return _d;
        }
    }

    /// <summary>
    /// Setting false clears only the inherited flag. The getter stays true while tFlag, sFlag or
    /// dFlag is raised.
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

            if (tFlag.isDirty)
            {
                return true;
            }

            if (sFlag.isDirty)
            {
                return true;
            }

            if (dFlag.isDirty)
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
            tFlag.isAutoDirty = value;
            sFlag.isAutoDirty = value;
            dFlag.isAutoDirty = value;
        }

        get
        {
            if (flag.isAutoDirty)
            {
                return true;
            }

            if (tFlag.isAutoDirty)
            {
                return true;
            }

            if (sFlag.isAutoDirty)
            {
                return true;
            }

            if (dFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    override public void MergeDirty()
    {
        base.MergeDirty();
        tFlag.Merge();
        sFlag.Merge();
        dFlag.Merge();
    }

    override public void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        tFlag.CacheAndReset();
        sFlag.CacheAndReset();
        dFlag.CacheAndReset();
    }

    /// <summary>
    /// For key "buff" with only d marked, N gains just "buff.d". With nothing marked, N is left
    /// unchanged.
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

            if (tFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "t");
                N[childKey] = t;
            }


            if (sFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "s");
                N[childKey] = s;
            }


            if (dFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "d");
                N[childKey] = d;
            }

        }
    }
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();

        N["t"] = t;
        N["s"] = s;
        N["d"] = d;

        return N;
    }

    /// <summary>
    /// Fills backing fields directly, so the result reads as clean. Keys that read as null leave
    /// their field at 0.
    /// </summary>
    public static StorageBuff Parse(JSONNode N)
    {
        StorageBuff result = new StorageBuff();

        if (N["t"] != null)
        {
            result._t = N["t"].AsInt;
        }

        if (N["s"] != null)
        {
            result._s = N["s"].AsInt;
        }

        if (N["d"] != null)
        {
            result._d = N["d"].AsInt;
        }

        return result;
    }
}
