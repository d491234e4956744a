/*
 * Holds an ordered list of StorageAchieveItem children and tracks changes at two levels: replacing
 * the whole list raises the item flag, while changes inside a child are tracked by that child.
 * IsDirty, IsAutoDirty, MergeDirty and CacheAndResetDirty each handle the base flag and then every
 * child currently in the list. ToJson writes the list as an array, ToJsonLite writes either the
 * whole record or each child under its index path, and Parse rebuilds the list.
 */
using System.Collections.Generic;
using SimpleJSON;

public class StorageAchieve : StorageItem
{
    private List<StorageAchieveItem> _steps = new List<StorageAchieveItem>();
    protected bool isFirstCreated = false;

    public StorageAchieve(){}

    public StorageAchieve(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    public List<StorageAchieveItem> steps
    {
        get { return _steps; }
        set
        {
            // Only the item flag is raised here; adding to or removing from the existing list
            // through the getter raises no flag.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _steps = value;
        }
    }

    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;
            if (null != steps)
            {
                for (var i = 0; i < steps.Count; i++)
                {
                    if (steps[i].IsDirty) return true;
                }
            }

            return false;
        }
        set { flag.isDirty = value; }
    }

    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty) return true;
            if (null != steps)
            {
                for (var i = 0; i < steps.Count; i++)
                {
                    if (steps[i].IsAutoDirty) return true;
                }
            }

            return false;
        }
        // Children added after this assignment keep whatever auto-dirty state they already had.
        set
        {
            flag.isAutoDirty = value;
            if (null != steps)
            {
                for (var i = 0; i < steps.Count; i++)
                {
                    steps[i].IsAutoDirty = value;
                }
            }
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
        if (null != steps)
        {
            for (var i = 0; i < steps.Count; i++)
            {
                steps[i].MergeDirty();
            }
        }
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        if (null != steps)
        {
            for (var i = 0; i < steps.Count; i++)
            {
                steps[i].CacheAndResetDirty();
            }
        }
    }

    /// <summary>
    /// Steps are written under indexed paths, e.g. "storage.x.steps.2" for the third step, so the
    /// paths depend on list order. A replaced list sets the item flag, so the whole record is
    /// written here.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        // Unlike PiggyBankItem, a raised item flag also causes the full write here; isFirstCreated
        // is cleared so that a new record is written whole only on its first call.
        if(isFirstCreated || flag.isDirty)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }
        
        if (null != steps)
        {
            for (var i = 0; i < steps.Count; i++)
            {
                var thisK = string.Format("{0}.{1}.{2}", key, "steps", i);
                steps[i].ToJsonLite(thisK, N);
            }
        }
    }

    public JSONNode ToJson()
    {
        var jsonObject = new JSONObject();
        // A null list leaves out the "steps" key, while an empty list writes an empty array; index
        // -1 on a SimpleJSON array appends.
        if (null != steps)
        {
            jsonObject["steps"] = new JSONArray();
            for (var i = 0; i < steps.Count; i++)
            {
                jsonObject["steps"][-1] = steps[i].ToJson();
            }
        }
        return jsonObject;
    }

    public static StorageAchieve Parse(JSONNode N)
    {
        var storage = new StorageAchieve();
        // A "steps" value that is not an array yields an empty list. Null entries are skipped, so
        // later steps move to lower indices than they had in the source. Children are added
        // through the getter, so no flag is raised.
        if (N["steps"] != null)
        {
            storage._steps = new List<StorageAchieveItem>();
            var array = N["steps"].AsArray;
            if (null != array)
            {
                for (var i = 0; i < array.Count; i++)
                {
                    if (null == array[i]) continue;
                    storage.steps.Add(StorageAchieveItem.Parse(array[i]));
                }
            }
        }
        return storage;
    }
}
