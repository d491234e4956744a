/*
 * Holds three integer fields, id, step and v, each behind a setter that raises its own dirty flag
 * while dirty tracking is on, both on this item and globally. The field flags feed IsDirty and
 * IsAutoDirty, and MergeDirty and CacheAndResetDirty step them together after the base flag. They
 * also decide which fields ToJsonLite writes. ToJson writes all three, and Parse reads them back
 * into a new item without raising any flag.
 */
using SimpleJSON;
using UnityEngine;
public class StorageAchieveItem : StorageItem
{
    /// <summary>
    /// Set only by the bool constructor and cleared by the first ToJsonLite call, so the
    /// whole-object write happens at most once per item.
    /// </summary>
    protected bool isFirstCreated;

    private int _id;
    private int _step;
    private int _v;
    protected StorageDirtyFlag idFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag stepFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag vFlag = new StorageDirtyFlag();

    public int id
    {
        get { return _id; }
        set
        {
            // Both the item's IsDirtyActive and the static StorageDirtyFlag.isDirtyActive must be
            // true; otherwise the value changes with no flag raised and ToJsonLite will not send
            // it. Assigning the same value again still raises the flag.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                idFlag.isDirty = true;
                IsDirty = true;
            }
            _id = value;
        }
    }

    public int step
    {
        get { return _step; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                stepFlag.isDirty = true;
                IsDirty = true;
            }
            _step = value;
        }
    }

    public int v
    {
        get { return _v; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                vFlag.isDirty = true;
                IsDirty = true;
            }
            _v = value;
        }
    }

    /// <summary>
    /// True when the item's own flag or any field flag is set; the setter only touches the own
    /// flag, so setting it false leaves the field flags and the getter may still return true.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;
            if (idFlag.isDirty) return true;
            if (stepFlag.isDirty) return true;
            if (vFlag.isDirty) return true;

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
            if (stepFlag.isAutoDirty) return true;
            if (vFlag.isAutoDirty) return true;
            return false;
        }
        set
        {
            flag.isAutoDirty = value;
            idFlag.isAutoDirty = value;
            stepFlag.isAutoDirty = value;
            vFlag.isAutoDirty = value;
        }
    }

    public StorageAchieveItem()
    {
    }

    public StorageAchieveItem(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
        idFlag.Merge();
        stepFlag.Merge();
        vFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        idFlag.CacheAndReset();
        stepFlag.CacheAndReset();
        vFlag.CacheAndReset();
    }

    /// <summary>
    /// With key "ach" and only step flagged, this writes the flat key "ach.step" into N and nothing
    /// for id or v.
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
            if (stepFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "step");
                N[k] = this.step;
            }
            if (vFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "v");
                N[k] = this.v;
            }
        }
    }

    public JSONNode ToJson()
    {
        return new JSONObject()
        {
            ["id"] = this.id,
            ["step"] = this.step,
            ["v"] = this.v
        };
    }


    public static StorageAchieveItem Parse(JSONNode N)
    {
        // Fields are written directly, bypassing the setters, so no dirty flag is raised; a
        // missing or null key leaves that field at 0.
        var temp = new StorageAchieveItem();

        {
            if (N["id"] != null)
                temp._id = N["id"].AsInt;
        }

        {
            if (N["step"] != null)
                temp._step = N["step"].AsInt;
        }

        {
            if (N["v"] != null)
                temp._v = N["v"].AsInt;
        }

        return temp;
    }
}
