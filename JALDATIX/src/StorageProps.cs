/*
 * Holds two integers for persistence, each with a dirty flag. Setters raise the flags, the getters
 * report any raised flag, and merge and reset calls run the base step and then reach each field
 * flag. The JSON methods write a full snapshot, write a flag-driven delta, or parse. ToJsonLite
 * writes the whole object the first time a freshly created instance is saved, then only the
 * changed fields.
 */
using SimpleJSON;
using UnityEngine;

#region code common

public class StorageProps : StorageItem
{

    #region init
    protected bool isFirstCreated;
    public StorageProps()
    {
    }

    /// <summary>
    /// Pass true for an instance not yet saved, so the first ToJsonLite writes ToJson in full.
    /// </summary>
    public StorageProps(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field
    private int _i;
    protected StorageDirtyFlag iFlag = new StorageDirtyFlag();

    public int i
    {
        get { return _i; }
        set
        {
            // Flags rise only when both the instance switch and the static switch allow it; the
            // value is stored either way.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                iFlag.isDirty = true;
                IsDirty = true;
            }

            _i = value;
        }
    }

    private int _n;
    protected StorageDirtyFlag nFlag = new StorageDirtyFlag();

    public int n
    {
        get { return _n; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                nFlag.isDirty = true;
                IsDirty = true;
            }

            _n = value;
        }
    }

    #endregion


    #region IsDirty
    /// <summary>
    /// The setter touches only the object flag, so assigning false leaves iFlag and nFlag as they
    /// are.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (iFlag.isDirty)
            {
                return true;
            }

            if (nFlag.isDirty)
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

            if (iFlag.isAutoDirty)
            {
                return true;
            }

            if (nFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        set
        {
            flag.isAutoDirty = value;
            iFlag.isAutoDirty = value;
            nFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    public override void MergeDirty()
    {
        base.MergeDirty();
        iFlag.Merge();
        nFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        iFlag.CacheAndReset();
        nFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// With key "props" and only n changed, this writes N["props.n"] and nothing for i.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (iFlag.isDirty)
        {
            string iKey = string.Format("{0}.{1}", key, "i");
            N[iKey] = i;
        }
        if (nFlag.isDirty)
        {
            string nKey = string.Format("{0}.{1}", key, "n");
            N[nKey] = n;
        }
    }

    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
        { N["i"] = i; }
        { N["n"] = n; }
        return N;
    }

    /// <summary>
    /// Backing fields are assigned directly, so the parsed object starts with no flag raised, and
    /// missing keys leave 0.
    /// </summary>
    public static StorageProps Parse(JSONNode N)
    {
        StorageProps T = new StorageProps();

        if (N["i"] != null)
        {
            T._i = N["i"].AsInt;
        }
        if (N["n"] != null)
        {
            T._n = N["n"].AsInt;
        }

        return T;
    }
    #endregion
}
#endregion
