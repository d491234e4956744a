/*
 * Holds an integer and a string for persistence, each with its own dirty flag so that only changed
 * values need saving. When tracking is on, setters raise the field flag and the object flag.
 * IsDirty and IsAutoDirty report any raised flag, and MergeDirty and CacheAndResetDirty run the
 * base step and then the same step on both field flags. ToJson writes both fields and Parse reads
 * them back without raising flags. ToJsonLite writes a full snapshot on the first call for a
 * freshly created instance and only flagged fields afterwards.
 */
using SimpleJSON;
using UnityEngine;

#region code common

public class StorageRateUs : StorageItem
{

    #region init
    protected bool isFirstCreated;
    public StorageRateUs()
    {
    }

    public StorageRateUs(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field
    private int _liked;
    protected StorageDirtyFlag likedFlag = new StorageDirtyFlag();

    public int liked
    {
        get { return _liked; }
        set
        {
            // When either switch is off, the assignment raises no flag and ToJsonLite will not
            // write it.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                likedFlag.isDirty = true;
                IsDirty = true;
            }

            _liked = value;
        }
    }

    private string _ratedVersion;
    protected StorageDirtyFlag ratedVersionFlag = new StorageDirtyFlag();

    public string ratedVersion
    {
        get { return _ratedVersion; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                ratedVersionFlag.isDirty = true;
                IsDirty = true;
            }

            _ratedVersion = value;
        }
    }

    #endregion


    #region IsDirty
    /// <summary>
    /// The getter takes in both field flags; the setter reaches only the object flag.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (likedFlag.isDirty)
            {
                return true;
            }

            if (ratedVersionFlag.isDirty)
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

            if (likedFlag.isAutoDirty)
            {
                return true;
            }

            if (ratedVersionFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        // Pushes one value into the object flag and both field flags.
        set
        {
            flag.isAutoDirty = value;
            likedFlag.isAutoDirty = value;
            ratedVersionFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    public override void MergeDirty()
    {
        base.MergeDirty();
        likedFlag.Merge();
        ratedVersionFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        likedFlag.CacheAndReset();
        ratedVersionFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// Keys are dotted paths: with key "rate", a changed ratedVersion is written to
    /// N["rate.ratedVersion"].
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (likedFlag.isDirty)
        {
            string likedKey = string.Format("{0}.{1}", key, "liked");
            N[likedKey] = liked;
        }
        if (ratedVersionFlag.isDirty)
        {
            string ratedVersionKey = string.Format("{0}.{1}", key, "ratedVersion");
            N[ratedVersionKey] = ratedVersion;
        }
    }

    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
        { N["liked"] = liked; }
        { N["ratedVersion"] = ratedVersion; }
        return N;
    }

    public static StorageRateUs Parse(JSONNode N)
    {
        StorageRateUs T = new StorageRateUs();

        // A parsed instance has isFirstCreated false, so its first ToJsonLite writes only fields
        // changed after parsing; absent keys leave liked at 0 and ratedVersion null.
        if (N["liked"] != null)
        {
            T._liked = N["liked"].AsInt;
        }
        if (N["ratedVersion"] != null)
        {
            T._ratedVersion = N["ratedVersion"].Value;
        }

        return T;
    }
    #endregion
}
#endregion
