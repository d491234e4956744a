/*
 * Holds an id and a time, both ints, each with a dirty flag raised by its setter while dirty
 * tracking is active on the item and globally. ToJsonLite writes the whole item once if it was
 * built with firstCreate true, and afterwards only flagged fields. ToJson and Parse handle the
 * full object.
 */
using SimpleJSON;
using UnityEngine;

public class StorageAdItem : StorageItem
{
    protected bool isFirstCreated;

    private int _id;
    private int _time;

    protected StorageDirtyFlag idFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag timeFlag = new StorageDirtyFlag();

    public int id
    {
        get { return _id; }
        set
        {
            // With both gates on, the flag is raised even for an unchanged value; with either gate
            // off, the change is not recorded at all.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                idFlag.isDirty = true;
                IsDirty = true;
            }
            _id = value;
        }
    }

    public int time
    {
        get { return _time; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                timeFlag.isDirty = true;
                IsDirty = true;
            }
            _time = value;
        }
    }

    /// <summary>
    /// StorageAd reads this getter for each list entry, so a flagged id or time makes the holder
    /// dirty too.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;
            if (idFlag.isDirty) return true;
            if (timeFlag.isDirty) return true;

            return false;
        }
        set
        {
            flag.isDirty = value;
        }
    }

    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty) return true;
            if (idFlag.isAutoDirty) return true;
            if (timeFlag.isAutoDirty) return true;
            return false;
        }
        set
        {
            flag.isAutoDirty = value;
            idFlag.isAutoDirty = value;
            timeFlag.isAutoDirty = value;
        }
    }

    public StorageAdItem()
    {
    }

    public StorageAdItem(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
        idFlag.Merge();
        timeFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        idFlag.CacheAndReset();
        timeFlag.CacheAndReset();
    }

    /// <summary>
    /// With key "ad.adCount.0" and only time flagged, this writes "ad.adCount.0.time".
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
                var k = string.Format("{0}.{1}", key, "id");
                N[k] = this.id;
            }
            if (timeFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "time");
                N[k] = this.time;
            }
        }
    }

    public JSONNode ToJson()
    {
        return new JSONObject()
        {
            ["id"] = this.id,
            ["time"] = this.time
        };
    }


    public static StorageAdItem Parse(JSONNode N)
    {
        // Fields are set directly, so nothing is flagged; a missing key leaves 0.
        var temp = new StorageAdItem();

        {
            if (N["id"] != null)
                temp._id = N["id"].AsInt;
        }

        {
            if (N["time"] != null)
                temp._time = N["time"].AsInt;
        }

        return temp;
    }
}
