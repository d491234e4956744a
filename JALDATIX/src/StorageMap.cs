/*
 * Holds one map's saved state (an id, a stage, a list of task ids, and nested level, content and
 * food records) and tracks which parts changed, so they can be written out either whole or as a
 * delta. Property setters raise per-field flags. The IsDirty and IsAutoDirty getters combine those
 * flags with the base flag and every child record, while MergeDirty and CacheAndResetDirty push
 * the same step down the tree. ToJson and Parse convert the full record to and from a JSON object.
 * ToJsonLite writes only changed parts under dotted keys, but on its first call for a record built
 * with firstCreate true it writes a full ToJson instead.
 */
using SimpleJSON;
using System.Collections.Generic;

public class StorageMap : StorageItem
{
    /// <summary>
    /// Set only by the firstCreate constructor and cleared by the first ToJsonLite call, so a new
    /// record is written whole once and as deltas afterwards.
    /// </summary>
    protected bool isFirstCreated;




    #region DirtyFlag

    /// <summary>
    /// Per-field flags exist only for mapId, stage and tasks; levs, contents and foods report
    /// changes through their child records, which ToJsonLite asks for their own deltas.
    /// </summary>
    protected StorageDirtyFlag mapIdFlag = new StorageDirtyFlag();
    private int _mapId;
    private Dictionary<string, StorageLevel> _levs = new Dictionary<string, StorageLevel>();
    private List<StorageContent> _contents = new List<StorageContent>();
    private List<StorageFood> _foods = new List<StorageFood>();
    protected StorageDirtyFlag stageFlag = new StorageDirtyFlag();
    private int _stage;
    private List<int> _tasks = new List<int>();
    protected StorageDirtyFlag tasksFlag = new StorageDirtyFlag();

    #endregion


    #region CacheDirty

    /// <summary>
    /// Used by Parse; leaves isFirstCreated false, so a parsed record never takes the full-snapshot
    /// branch of ToJsonLite.
    /// </summary>
    public StorageMap()
    {

    }

    public StorageMap(bool firstCreate)
    {
        this.isFirstCreated = firstCreate;
    }

    #endregion



    #region Property

    public int mapId
    {
        get { return _mapId; }
        set
        {
            // Marking happens only while both the instance switch and the static global switch are
            // on; the value is stored either way, so assignments made with tracking off are not
            // reported.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                mapIdFlag.isDirty = true;
                IsDirty = true;
            }
            _mapId = value;


        }
    }

    public Dictionary<string, StorageLevel> levs
    {
        get { return _levs; }
        set
        {
            // Replacing the whole dictionary raises only the base flag, which ToJsonLite does not
            // read, so the new levels appear in a delta only through what their own ToJsonLite
            // writes.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _levs = value;

        }
    }

    public List<StorageContent> contents
    {
        get { return _contents; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _contents = value;

        }
    }

    public List<StorageFood> foods
    {
        get { return _foods; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _foods = value;

        }
    }

    public int stage
    {
        get { return _stage; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                stageFlag.isDirty = true;
                IsDirty = true;
            }
            _stage = value;


        }
    }

    /// <summary>
    /// Unlike the other collections, tasks has its own flag and ToJsonLite writes it whole; only
    /// reassigning the list raises that flag, since Add or Remove on the returned list bypass this
    /// setter.
    /// </summary>
    public List<int> tasks
    {
        get { return _tasks; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                tasksFlag.isDirty = true;
                IsDirty = true;
            }
            _tasks = value;


        }
    }



    #endregion




    #region DirtyFlag

    /// <summary>
    /// Returns true at the first dirty source it finds, checking the base flag, then mapIdFlag,
    /// then each level, content and food, then stageFlag and tasksFlag.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;



            if (mapIdFlag.isDirty) return true;

            if (levs != null)
            {
                foreach (var item in levs)
                {
                    if (item.Value.IsDirty) return true;
                }
            }

            if (contents != null)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    if (contents[i].IsDirty) return true;
                }
            }

            if (foods != null)
            {
                for (int i = 0; i < foods.Count; i++)
                {
                    if (foods[i].IsDirty) return true;
                }
            }


            if (stageFlag.isDirty) return true;

            if (tasksFlag.isDirty) return true;



            return false;

        }
        // Writes only the base flag. Setting false leaves mapIdFlag, stageFlag, tasksFlag and
        // every child as they were, so the getter can still return true afterwards.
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



            if (mapIdFlag.isAutoDirty) return true;

            if (levs != null)
            {
                foreach (var item in levs)
                {
                    if (item.Value.IsAutoDirty) return true;
                }
            }

            if (contents != null)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    if (contents[i].IsAutoDirty) return true;
                }
            }

            if (foods != null)
            {
                for (int i = 0; i < foods.Count; i++)
                {
                    if (foods[i].IsAutoDirty) return true;
                }
            }


            if (stageFlag.isAutoDirty) return true;

            if (tasksFlag.isAutoDirty) return true;


            return false;

        }
        // Unlike the IsDirty setter, this pushes the value into every field flag and every child
        // record, so one assignment sets auto-dirty for the whole subtree.
        set
        {
            flag.isAutoDirty = value;

            mapIdFlag.isAutoDirty = value;

            if (levs != null)
            {
                foreach (var item in levs)
                {
                    item.Value.IsAutoDirty = value;
                }
            }

            if (contents != null)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    contents[i].IsAutoDirty = value;
                }
            }

            if (foods != null)
            {
                for (int i = 0; i < foods.Count; i++)
                {
                    foods[i].IsAutoDirty = value;
                }
            }


            stageFlag.isAutoDirty = value;

            tasksFlag.isAutoDirty = value;
        }
    }

    /// <summary>
    /// Runs the base step, then merges each field flag and child in the same order the getters
    /// check them; null collections are skipped.
    /// </summary>
    public override void MergeDirty()
    {

        base.MergeDirty();


        mapIdFlag.Merge();

        if (levs != null)
        {
            foreach (var item in levs)
            {
                item.Value.MergeDirty();
            }
        }

        if (contents != null)
        {
            for (int i = 0; i < contents.Count; i++)
            {
                contents[i].MergeDirty();
            }
        }

        if (foods != null)
        {
            for (int i = 0; i < foods.Count; i++)
            {
                foods[i].MergeDirty();
            }
        }


        stageFlag.Merge();

        tasksFlag.Merge();


    }

    /// <summary>
    /// Applies the base step and then repeats it on every field flag and child, so one call on the
    /// root keeps the whole subtree in step.
    /// </summary>
    public override void CacheAndResetDirty()
    {

        base.CacheAndResetDirty();

        mapIdFlag.CacheAndReset();

        if (levs != null)
        {
            foreach (var item in levs)
            {
                item.Value.CacheAndResetDirty();
            }
        }

        if (contents != null)
        {
            for (int i = 0; i < contents.Count; i++)
            {
                contents[i].CacheAndResetDirty();
            }
        }

        if (foods != null)
        {
            for (int i = 0; i < foods.Count; i++)
            {
                foods[i].CacheAndResetDirty();
            }
        }

        stageFlag.CacheAndReset();

        tasksFlag.CacheAndReset();

    }

    /// <summary>
    /// Adds changes to N as flat entries whose names are dotted paths built from key. With key "m",
    /// a dirty stage goes to "m.stage" and the second content record writes under "m.contents.1".
    /// The output depends on the field flags and on what each child writes.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            // Cleared before writing, so every later call sends only deltas.
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }

        if (mapIdFlag.isDirty)
        {
            var mapIdKey = string.Format("{0}.{1}", key, "mapId");
            N[mapIdKey] = mapId;
        }

        if (levs != null)
        {
            foreach (KeyValuePair<string, StorageLevel> pair in levs)
            {
                // Dictionary entries are addressed by their key and list entries by their current
                // index, so reordering a list changes the paths its children write under.
                var levsKey = string.Format("{0}.{1}.{2}", key, "levs", pair.Key);
                pair.Value.ToJsonLite(levsKey, N);
            }
        }

        if (contents != null)
        {
            for (int i = 0; i < contents.Count; i++)
            {
                var contentsKey = string.Format("{0}.{1}.{2}", key, "contents", i);
                contents[i].ToJsonLite(contentsKey, N);
            }
        }

        if (foods != null)
        {
            for (int i = 0; i < foods.Count; i++)
            {
                var foodsKey = string.Format("{0}.{1}.{2}", key, "foods", i);
                foods[i].ToJsonLite(foodsKey, N);
            }
        }

        if (stageFlag.isDirty)
        {
            var stageKey = string.Format("{0}.{1}", key, "stage");
            N[stageKey] = stage;
        }

        if (tasksFlag.isDirty)
        {
            var tasksKey = string.Format("{0}.{1}", key, "tasks");
            // A fresh array replaces any earlier value at this path, and each id is appended in
            // order through index -1.
            N[tasksKey] = new JSONArray();
            for (int i = 0; i < tasks.Count; i++)
            {
                N[tasksKey][-1] = tasks[i];
            }
        }

    }

    #endregion

    /// <summary>
    /// Builds the full record. mapId and stage are always written; each collection is omitted when
    /// null and written as an empty object or array when empty.
    /// </summary>
    public JSONNode ToJson()
    {
        var N = new JSONObject();

        N["mapId"] = mapId;

        if (levs != null)
        {
            N["levs"] = new JSONObject();

            foreach (var item in levs)
            {
                N["levs"][item.Key] = item.Value.ToJson();
            }
        }

        if (contents != null)
        {
            N["contents"] = new JSONArray();
            for (int i = 0; i < contents.Count; i++)
            {
                N["contents"][-1] = contents[i].ToJson();
            }
        }

        if (foods != null)
        {
            N["foods"] = new JSONArray();
            for (int i = 0; i < foods.Count; i++)
            {
                N["foods"][-1] = foods[i].ToJson();
            }
        }

        N["stage"] = stage;

        if (tasks != null)
        {
            N["tasks"] = new JSONArray();
            for (int i = 0; i < tasks.Count; i++)
            {
                N["tasks"][-1] = tasks[i];
            }
        }

        return N;
    }

    /// <summary>
    /// Fills the backing fields directly, skipping the setters, so parsing raises no dirty flags;
    /// fields whose keys are absent keep their initializer defaults.
    /// </summary>
    public static StorageMap Parse(JSONNode N)
    {
        StorageMap ret = new StorageMap();


        if (N["mapId"] != null)
        {
            ret._mapId = N["mapId"].AsInt;
        }

        if (N["levs"] != null)
        {
            ret._levs = new Dictionary<string, StorageLevel>();
            foreach (KeyValuePair<string, JSONNode> pair in N["levs"])
            {
                // Entries with an empty key or a null value are dropped, so they are missing from
                // the next full write.
                if (!string.IsNullOrEmpty(pair.Key) && pair.Value != null)
                {
                    ret.levs.Add(pair.Key, StorageLevel.Parse(pair.Value));
                }

            }
        }

        if (N["contents"] != null)
        {
            ret._contents = new List<StorageContent>();
            // If contents is not an array, AsArray gives null and the list stays empty. Null
            // elements are skipped, so later records take lower indices than in the source.
            var _arr = N["contents"].AsArray;
            if (_arr != null)
            {
                for (int i = 0; i < _arr.Count; i++)
                {
                    if (_arr[i] == null) continue;
                    ret.contents.Add(StorageContent.Parse(_arr[i]));
                }
            }
        }

        if (N["foods"] != null)
        {
            ret._foods = new List<StorageFood>();
            var _arr = N["foods"].AsArray;
            if (_arr != null)
            {
                for (int i = 0; i < _arr.Count; i++)
                {
                    if (_arr[i] == null) continue;
                    ret.foods.Add(StorageFood.Parse(_arr[i]));
                }
            }
        }

        if (N["stage"] != null)
        {
            ret._stage = N["stage"].AsInt;
        }

        if (N["tasks"] != null)
        {
            ret._tasks = new List<int>();
            var _arr = N["tasks"].AsArray;
            if (_arr != null)
            {
                for (int i = 0; i < _arr.Count; i++)
                {
                    if (_arr[i] == null) continue;
                    ret.tasks.Add(_arr[i].AsInt);
                }
            }
        }

        return ret;
    }
}
