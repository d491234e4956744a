/*
 * Holds two integers for persistence, with one dirty flag each. Setters raise flags when tracking
 * is on, getters combine the flags, and merge and reset calls run the base step and then reach
 * each field flag. The JSON methods write a full object, write flagged deltas, or parse without
 * raising flags.
 */
using SimpleJSON;
using UnityEngine;

#region code common

public class StorageStarterOffer : StorageItem
{

    #region init
    protected bool isFirstCreated;
    public StorageStarterOffer()
    {
    }

    /// <summary>
    /// Pass true for an instance that has not been saved yet, so the first ToJsonLite writes it
    /// whole.
    /// </summary>
    public StorageStarterOffer(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field
    private int _dt;
    protected StorageDirtyFlag dtFlag = new StorageDirtyFlag();

    public int dt
    {
        get { return _dt; }
        set
        {
            // If the instance switch or the static switch is off, the change is stored without a
            // flag and ToJsonLite will skip it.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                dtFlag.isDirty = true;
                IsDirty = true;
            }

            _dt = value;
        }
    }

    private int _buy;
    protected StorageDirtyFlag buyFlag = new StorageDirtyFlag();

    public int buy
    {
        get { return _buy; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                buyFlag.isDirty = true;
                IsDirty = true;
            }

            _buy = value;
        }
    }

    #endregion


    #region IsDirty
    /// <summary>
    /// The setter reaches only the object flag; setting false leaves dtFlag and buyFlag raised if
    /// they were.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (dtFlag.isDirty)
            {
                return true;
            }

            if (buyFlag.isDirty)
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

            if (dtFlag.isAutoDirty)
            {
                return true;
            }

            if (buyFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        set
        {
            flag.isAutoDirty = value;
            dtFlag.isAutoDirty = value;
            buyFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    public override void MergeDirty()
    {
        base.MergeDirty();
        dtFlag.Merge();
        buyFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        dtFlag.CacheAndReset();
        buyFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// With key "starter" and buy changed, this writes N["starter.buy"]; dt is written only if its
    /// own flag is up too.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (dtFlag.isDirty)
        {
            string dtKey = string.Format("{0}.{1}", key, "dt");
            N[dtKey] = dt;
        }
        if (buyFlag.isDirty)
        {
            string buyKey = string.Format("{0}.{1}", key, "buy");
            N[buyKey] = buy;
        }
    }

    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
        { N["dt"] = dt; }
        { N["buy"] = buy; }
        return N;
    }

    /// <summary>
    /// The parsed instance has no flag raised and isFirstCreated false; missing keys leave 0.
    /// </summary>
    public static StorageStarterOffer Parse(JSONNode N)
    {
        StorageStarterOffer T = new StorageStarterOffer();

        if (N["dt"] != null)
        {
            T._dt = N["dt"].AsInt;
        }
        if (N["buy"] != null)
        {
            T._buy = N["buy"].AsInt;
        }

        return T;
    }
    #endregion
}
#endregion
