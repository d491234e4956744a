/*
 * Holds a count and two long values for persistence, each with a dirty flag so that only changed
 * fields need writing. When tracking is on, setters raise the field flag and the object flag. The
 * IsDirty and IsAutoDirty getters report any raised flag, and MergeDirty and CacheAndResetDirty
 * call the base step and then the same step on each field flag. ToJson writes all three fields and
 * Parse reads them back into backing fields without raising flags. ToJsonLite writes a full
 * snapshot once for a freshly created instance, then only flagged fields.
 */
using SimpleJSON;
using UnityEngine;

#region code common

public class StorageSocial : StorageItem
{

    #region init
    protected bool isFirstCreated;
    public StorageSocial()
    {
    }

    /// <summary>
    /// True makes the first ToJsonLite write the whole object under its key.
    /// </summary>
    public StorageSocial(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field
    private int _fcount;
    protected StorageDirtyFlag fcountFlag = new StorageDirtyFlag();

    public int fcount
    {
        get { return _fcount; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                fcountFlag.isDirty = true;
                IsDirty = true;
            }

            _fcount = value;
        }
    }

    private long _sentEnergyTime;
    protected StorageDirtyFlag sentEnergyTimeFlag = new StorageDirtyFlag();

    public long sentEnergyTime
    {
        get { return _sentEnergyTime; }
        set
        {
            // Both switches must be on for the flag to rise; the value is stored either way.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                sentEnergyTimeFlag.isDirty = true;
                IsDirty = true;
            }

            _sentEnergyTime = value;
        }
    }

    private long _askEnergyTime;
    protected StorageDirtyFlag askEnergyTimeFlag = new StorageDirtyFlag();

    public long askEnergyTime
    {
        get { return _askEnergyTime; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                askEnergyTimeFlag.isDirty = true;
                IsDirty = true;
            }

            _askEnergyTime = value;
        }
    }

    #endregion


    #region IsDirty
    /// <summary>
    /// The object flag or any of the three field flags makes this true; setting it affects only the
    /// object flag.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (fcountFlag.isDirty)
            {
                return true;
            }

            if (sentEnergyTimeFlag.isDirty)
            {
                return true;
            }

            if (askEnergyTimeFlag.isDirty)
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

            if (fcountFlag.isAutoDirty)
            {
                return true;
            }

            if (sentEnergyTimeFlag.isAutoDirty)
            {
                return true;
            }

            if (askEnergyTimeFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        // Passes one value to the object flag and all three field flags.
        set
        {
            flag.isAutoDirty = value;
            fcountFlag.isAutoDirty = value;
            sentEnergyTimeFlag.isAutoDirty = value;
            askEnergyTimeFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    public override void MergeDirty()
    {
        base.MergeDirty();
        fcountFlag.Merge();
        sentEnergyTimeFlag.Merge();
        askEnergyTimeFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        fcountFlag.CacheAndReset();
        sentEnergyTimeFlag.CacheAndReset();
        askEnergyTimeFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// With key "social" and only fcount set to 5, N gains the single entry "social.fcount" = 5.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        // Clearing the flag here makes every later call take the delta path.
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (fcountFlag.isDirty)
        {
            string fcountKey = string.Format("{0}.{1}", key, "fcount");
            N[fcountKey] = fcount;
        }
        if (sentEnergyTimeFlag.isDirty)
        {
            string sentEnergyTimeKey = string.Format("{0}.{1}", key, "sentEnergyTime");
            N[sentEnergyTimeKey] = sentEnergyTime;
        }
        if (askEnergyTimeFlag.isDirty)
        {
            string askEnergyTimeKey = string.Format("{0}.{1}", key, "askEnergyTime");
            N[askEnergyTimeKey] = askEnergyTime;
        }
    }

    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
        { N["fcount"] = fcount; }
        { N["sentEnergyTime"] = sentEnergyTime; }
        { N["askEnergyTime"] = askEnergyTime; }
        return N;
    }

    /// <summary>
    /// Absent keys leave a field at 0; present ones are read with AsInt or AsLong to match the
    /// field type.
    /// </summary>
    public static StorageSocial Parse(JSONNode N)
    {
        StorageSocial T = new StorageSocial();

        if (N["fcount"] != null)
        {
            T._fcount = N["fcount"].AsInt;
        }
        if (N["sentEnergyTime"] != null)
        {
            T._sentEnergyTime = N["sentEnergyTime"].AsLong;
        }
        if (N["askEnergyTime"] != null)
        {
            T._askEnergyTime = N["askEnergyTime"].AsLong;
        }

        return T;
    }
    #endregion
}
#endregion
