/*
 * Stores one string of read-upgrade data with its own change flag. It converts that string to and
 * from JSON in full, or, through ToJsonLite, as a one-field delta once a newly created record has
 * been written whole.
 */
using SimpleJSON;

public class StorageNewUpgrade : StorageItem
{
    protected bool isFirstCreated;




    #region DirtyFlag

    protected StorageDirtyFlag readNewUpgradesFlag = new StorageDirtyFlag();
    private string _readNewUpgrades;

    #endregion


    #region CacheDirty

    public StorageNewUpgrade()
    {

    }

    public StorageNewUpgrade(bool firstCreate)
    {
        this.isFirstCreated = firstCreate;
    }

    #endregion



    #region Property

    public string readNewUpgrades
    {
        get { return _readNewUpgrades; }
        set
        {
            // The flag is raised only when both the instance and the global tracking switches are
            // on; the string is stored regardless.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                readNewUpgradesFlag.isDirty = true;
                IsDirty = true;
            }
            _readNewUpgrades = value;


        }
    }



    #endregion




    #region DirtyFlag

    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;



            if (readNewUpgradesFlag.isDirty) return true;



            return false;

        }
        // Sets only the base flag and leaves readNewUpgradesFlag untouched, so reading IsDirty can
        // still give true after assigning false.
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



            if (readNewUpgradesFlag.isAutoDirty) return true;


            return false;

        }
        // Unlike the IsDirty setter, this also sets the field flag.
        set
        {
            flag.isAutoDirty = value;


            readNewUpgradesFlag.isAutoDirty = value;
        }
    }

    public override void MergeDirty()
    {

        base.MergeDirty();


        readNewUpgradesFlag.Merge();


    }

    public override void CacheAndResetDirty()
    {

        base.CacheAndResetDirty();

        readNewUpgradesFlag.CacheAndReset();

    }

    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        // With key "u", a changed value is written to "u.readNewUpgrades"; otherwise nothing is
        // added to N.
        if (readNewUpgradesFlag.isDirty)
        {
            var readNewUpgradesKey = string.Format("{0}.{1}", key, "readNewUpgrades");
            N[readNewUpgradesKey] = readNewUpgrades;
        }

    }

    #endregion

    public JSONNode ToJson()
    {
        var N = new JSONObject();

        N["readNewUpgrades"] = readNewUpgrades;

        return N;
    }

    public static StorageNewUpgrade Parse(JSONNode N)
    {
        StorageNewUpgrade ret = new StorageNewUpgrade();

        if (N["readNewUpgrades"] != null)
        {
            // Stored as the node's string Value. When the key is absent, the field keeps its
            // default.
            ret._readNewUpgrades = N["readNewUpgrades"].Value;
        }

        return ret;
    }
}
