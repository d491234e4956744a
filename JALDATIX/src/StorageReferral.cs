/*
 * Holds two strings, a list of integers and an integer status for persistence, each with a dirty
 * flag so that only changed parts need saving. When both tracking switches are on, setters raise
 * the field flag and the object flag. IsDirty and IsAutoDirty combine all five flags, and the
 * merge and reset methods run the base step and then the same step on each field flag. ToJson
 * writes the full object and Parse rebuilds it without raising flags. ToJsonLite writes a full
 * snapshot once for a freshly created instance, then only flagged fields under dotted keys.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

#region code common

public class StorageReferral : StorageItem
{

    #region init
    protected bool isFirstCreated;
    public StorageReferral()
    {
    }

    /// <summary>
    /// Pass true for a never-saved instance, so its first ToJsonLite writes the whole object.
    /// </summary>
    public StorageReferral(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field
    private string _sCode;
    protected StorageDirtyFlag sCodeFlag = new StorageDirtyFlag();

    public string sCode
    {
        get { return _sCode; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                sCodeFlag.isDirty = true;
                IsDirty = true;
            }

            _sCode = value;
        }
    }

    /// <summary>
    /// Only assigning a new list raises stageIdsFlag; adding to the list returned by the getter is
    /// not tracked, so assign a list again when the change must be saved.
    /// </summary>
    private List<int> _stageIds = new List<int>();
    protected StorageDirtyFlag stageIdsFlag = new StorageDirtyFlag();

    public List<int> stageIds
    {
        get { return _stageIds; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                stageIdsFlag.isDirty = true;
                IsDirty = true;
            }

            _stageIds = value;
        }
    }

    private string _oCode;
    protected StorageDirtyFlag oCodeFlag = new StorageDirtyFlag();

    public string oCode
    {
        get { return _oCode; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                oCodeFlag.isDirty = true;
                IsDirty = true;
            }

            _oCode = value;
        }
    }

    /// <summary>
    /// Starts at -1 rather than 0, and Parse keeps -1 when the stored object lacks the key, so -1
    /// is the value for both a new instance and stored data without the key.
    /// </summary>
    private int _sendStatus = -1;
    protected StorageDirtyFlag sendStatusFlag = new StorageDirtyFlag();

    public int sendStatus
    {
        get { return _sendStatus; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                sendStatusFlag.isDirty = true;
                IsDirty = true;
            }

            _sendStatus = value;
        }
    }

    #endregion


    #region IsDirty
    /// <summary>
    /// The setter changes only the object flag; the field flags keep their state.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (sCodeFlag.isDirty)
            {
                return true;
            }

            if (stageIdsFlag.isDirty)
            {
                return true;
            }

            if (oCodeFlag.isDirty)
            {
                return true;
            }

            if (sendStatusFlag.isDirty)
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

            if (sCodeFlag.isAutoDirty)
            {
                return true;
            }

            if (stageIdsFlag.isAutoDirty)
            {
                return true;
            }

            if (oCodeFlag.isAutoDirty)
            {
                return true;
            }

            if (sendStatusFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        // Sets the object flag and all four field flags to the same value.
        set
        {
            flag.isAutoDirty = value;
            sCodeFlag.isAutoDirty = value;
            stageIdsFlag.isAutoDirty = value;
            oCodeFlag.isAutoDirty = value;
            sendStatusFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    public override void MergeDirty()
    {
        base.MergeDirty();
        sCodeFlag.Merge();
        stageIdsFlag.Merge();
        oCodeFlag.Merge();
        sendStatusFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        sCodeFlag.CacheAndReset();
        stageIdsFlag.CacheAndReset();
        oCodeFlag.CacheAndReset();
        sendStatusFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// For example, with key "ref", a sendStatus changed to 2 is written as N["ref.sendStatus"] =
    /// 2, and unchanged fields are left out.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (sCodeFlag.isDirty)
        {
            string sCodeKey = string.Format("{0}.{1}", key, "sCode");
            N[sCodeKey] = sCode;
        }
        if (stageIdsFlag.isDirty)
        {
            string stageIdsKey = string.Format("{0}.{1}", key, "stageIds");
            // The whole list is written again as a fresh array, each int appended with index -1.
            N[stageIdsKey] = new JSONArray();
            for (int i = 0; i < stageIds.Count; i++)
            {
                N[stageIdsKey][-1] = stageIds[i];
            }
        }
        if (oCodeFlag.isDirty)
        {
            string oCodeKey = string.Format("{0}.{1}", key, "oCode");
            N[oCodeKey] = oCode;
        }
        if (sendStatusFlag.isDirty)
        {
            string sendStatusKey = string.Format("{0}.{1}", key, "sendStatus");
            N[sendStatusKey] = sendStatus;
        }
    }

    /// <summary>
    /// sCode, oCode and sendStatus are always written; stageIds only when the list is non-null.
    /// </summary>
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
        N["sCode"] = sCode;
        if (stageIds != null)
        {
            N["stageIds"] = new JSONArray();
            for (int i = 0; i < stageIds.Count; i++)
            {
                N["stageIds"][-1] = stageIds[i];
            }
        }
        N["oCode"] = oCode;
        N["sendStatus"] = sendStatus;

        return N;
    }

    /// <summary>
    /// The plain constructor leaves isFirstCreated false, and every assignment goes to a backing
    /// field, so the result has no flag raised.
    /// </summary>
    public static StorageReferral Parse(JSONNode N)
    {
        StorageReferral T = new StorageReferral();

        if (N["sCode"] != null)
        {
            T._sCode = N["sCode"].Value;
        }
        // A present key always yields a new list, left empty if the value is not an array;
        // elements are read with AsInt.
        if (N["stageIds"] != null)
        {
            T._stageIds = new List<int>();
            var tmpArr = N["stageIds"].AsArray;
            if (tmpArr != null)
            {
                for (var i = 0; i < tmpArr.Count; ++i)
                {
                    if (tmpArr[i] != null)
                    {
                        T.stageIds.Add(tmpArr[i].AsInt);
                    }
                }
            }
        }
        if (N["oCode"] != null)
        {
            T._oCode = N["oCode"].Value;
        }
        if (N["sendStatus"] != null)
        {
            T._sendStatus = N["sendStatus"].AsInt;
        }

        return T;
    }
    #endregion
}
#endregion
