/*
 * Holds one integer for persistence, tracked by a dirty flag so it is written only when changed,
 * through flagged setters, merge and reset calls, and JSON methods for full, delta and parsed
 * forms.
 */
using SimpleJSON;
using UnityEngine;

#region code common

public class StorageSurvey : StorageItem
{

    #region init
    protected bool isFirstCreated;
    public StorageSurvey()
    {
    }

    /// <summary>
    /// True makes the first ToJsonLite write the full object under its key.
    /// </summary>
    public StorageSurvey(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field
    /// <summary>
    /// Defaults to -1, and Parse keeps -1 when the key is absent, so new instances and stored data
    /// without the key both read -1.
    /// </summary>
    private int _finishId = -1;
    protected StorageDirtyFlag finishIdFlag = new StorageDirtyFlag();

    public int finishId
    {
        get { return _finishId; }
        set
        {
            // The flag rises only when both the instance switch and the static switch are on.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                finishIdFlag.isDirty = true;
                IsDirty = true;
            }

            _finishId = value;
        }
    }

    #endregion


    #region IsDirty
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (finishIdFlag.isDirty)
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

            if (finishIdFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        set
        {
            flag.isAutoDirty = value;
            finishIdFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    public override void MergeDirty()
    {
        base.MergeDirty();
        finishIdFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        finishIdFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// With key "survey" and finishId changed to 3, this writes N["survey.finishId"] = 3.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (finishIdFlag.isDirty)
        {
            string finishIdKey = string.Format("{0}.{1}", key, "finishId");
            N[finishIdKey] = finishId;
        }
    }

    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
        { N["finishId"] = finishId; }
        return N;
    }

    /// <summary>
    /// Assigns the backing field directly, so parsing raises no flag.
    /// </summary>
    public static StorageSurvey Parse(JSONNode N)
    {
        StorageSurvey T = new StorageSurvey();

        if (N["finishId"] != null)
        {
            T._finishId = N["finishId"].AsInt;
        }

        return T;
    }
    #endregion
}
#endregion
