/*
 * Wraps a list of saved map records plus a last-level number, using the same change-tracking
 * scheme as each map it holds. The lastLv setter raises its own flag, and the dirty getters and
 * reset methods recurse into every map in the list. ToJsonLite writes a newly created proxy whole
 * once; afterwards it writes only a changed lastLv and each map's delta under indexed dotted keys.
 * Parse rebuilds the maps through StorageMap.Parse.
 */
using SimpleJSON;
using System.Collections.Generic;

public class StorageMapProxy : StorageItem
{
    protected bool isFirstCreated;




    #region DirtyFlag

    /// <summary>
    /// Has no per-field flag, so changes to the list are reported only through the maps inside it.
    /// </summary>
    private List<StorageMap> _maps = new List<StorageMap>();
    protected StorageDirtyFlag lastLvFlag = new StorageDirtyFlag();
    private int _lastLv;

    #endregion


    #region CacheDirty

    public StorageMapProxy()
    {

    }

    public StorageMapProxy(bool firstCreate)
    {
        this.isFirstCreated = firstCreate;
    }

    #endregion



    #region Property

    public List<StorageMap> maps
    {
        get { return _maps; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                // Replacing the list raises only the base flag, which ToJsonLite never reads, so
                // the new maps are emitted solely through their own ToJsonLite.
                IsDirty = true;
            }
            _maps = value;

        }
    }

    public int lastLv
    {
        get { return _lastLv; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                lastLvFlag.isDirty = true;
                IsDirty = true;
            }
            _lastLv = value;


        }
    }



    #endregion




    #region DirtyFlag

    /// <summary>
    /// True if the base flag, any map or lastLvFlag is dirty, stopping at the first hit.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;

            if (maps != null)
            {
                for (int i = 0; i < maps.Count; i++)
                {
                    if (maps[i].IsDirty) return true;
                }
            }


            if (lastLvFlag.isDirty) return true;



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

            if (maps != null)
            {
                for (int i = 0; i < maps.Count; i++)
                {
                    if (maps[i].IsAutoDirty) return true;
                }
            }


            if (lastLvFlag.isAutoDirty) return true;


            return false;

        }
        // Pushes the value into every map, and each map in turn pushes it into its levels,
        // contents and foods.
        set
        {
            flag.isAutoDirty = value;

            if (maps != null)
            {
                for (int i = 0; i < maps.Count; i++)
                {
                    maps[i].IsAutoDirty = value;
                }
            }


            lastLvFlag.isAutoDirty = value;
        }
    }

    public override void MergeDirty()
    {

        base.MergeDirty();

        if (maps != null)
        {
            for (int i = 0; i < maps.Count; i++)
            {
                maps[i].MergeDirty();
            }
        }


        lastLvFlag.Merge();


    }

    public override void CacheAndResetDirty()
    {

        base.CacheAndResetDirty();

        if (maps != null)
        {
            for (int i = 0; i < maps.Count; i++)
            {
                maps[i].CacheAndResetDirty();
            }
        }

        lastLvFlag.CacheAndReset();

    }

    /// <summary>
    /// With key "p", the third map writes under "p.maps.2" and a changed lastLv goes to "p.lastLv".
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            // A parsed proxy never takes this branch, since Parse uses the default constructor.
            N[key] = ToJson();
            return;
        }

        if (maps != null)
        {
            for (int i = 0; i < maps.Count; i++)
            {
                var mapsKey = string.Format("{0}.{1}.{2}", key, "maps", i);
                maps[i].ToJsonLite(mapsKey, N);
            }
        }

        if (lastLvFlag.isDirty)
        {
            var lastLvKey = string.Format("{0}.{1}", key, "lastLv");
            N[lastLvKey] = lastLv;
        }

    }

    #endregion

    public JSONNode ToJson()
    {
        var N = new JSONObject();

        if (maps != null)
        {
            N["maps"] = new JSONArray();
            for (int i = 0; i < maps.Count; i++)
            {
                N["maps"][-1] = maps[i].ToJson();
            }
        }

        // lastLv is always written, even when zero.
        N["lastLv"] = lastLv;

        return N;
    }

    public static StorageMapProxy Parse(JSONNode N)
    {
        StorageMapProxy ret = new StorageMapProxy();

        if (N["maps"] != null)
        {
            ret._maps = new List<StorageMap>();
            var _arr = N["maps"].AsArray;
            if (_arr != null)
            {
                for (int i = 0; i < _arr.Count; i++)
                {
                    // Null elements are skipped, so later maps shift to lower indices than in the
                    // source array.
                    if (_arr[i] == null) continue;
                    ret.maps.Add(StorageMap.Parse(_arr[i]));
                }
            }
        }

        if (N["lastLv"] != null)
        {
            ret._lastLv = N["lastLv"].AsInt;
        }

        return ret;
    }
}
