/*
 * Holds two VIP customer values, a long dt and an int num, each tracked by its own dirty flag in
 * the same way as the other storage items. Setters mark their flag only while both the instance
 * and global tracking switches are on; ToJsonLite writes changed values as "key.dt" and "key.num",
 * or the whole object once after a firstCreate construction.
 */
using SimpleJSON;

public class StorageVipCustomer : StorageItem
{
	protected bool isFirstCreated;
	private long           _dt;
	protected StorageDirtyFlag dtFlag = new StorageDirtyFlag();
	private int            _num;
	protected StorageDirtyFlag numFlag = new StorageDirtyFlag();

	public StorageVipCustomer() : base(){}
	public StorageVipCustomer(bool firstCreate) : this()
	{
		isFirstCreated = firstCreate;
	}
	public long dt
	{
		get
		{
			return _dt;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				dtFlag.isDirty = true;
				IsDirty = true;   
			}
			_dt = value;
		}
	}
	public int num
	{
		get
		{
			return _num;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				numFlag.isDirty = true;
				IsDirty = true;   
			}
			_num = value;
		}
	}

    public override bool IsDirty {
        get {
                if (flag.isDirty)
                {
                    return true;
                }
				if(dtFlag.isDirty)
                {
                    return true;
                }
				if(numFlag.isDirty)
                {
                    return true;
                }

                return false;
            }
        // Only the item flag is written; dtFlag and numFlag are left for CacheAndResetDirty.
        set {
            
                flag.isDirty = value;
            }
    }

    public override bool IsAutoDirty {
        get {
                if (flag.isAutoDirty)
                {
                    return true;
                }
				if(dtFlag.isAutoDirty)
                {
                    return true;
                }
				if(numFlag.isAutoDirty)
                {
                    return true;
                }

                return false;
            }
        set {
            
                flag.isAutoDirty = value;
                dtFlag.isAutoDirty = value;
            
                numFlag.isAutoDirty = value;
            
            }
    }

    public override void MergeDirty() {

		base.MergeDirty();
		dtFlag.Merge();
            
		numFlag.Merge();
            
    }

    public override void CacheAndResetDirty()
    {
		
		base.CacheAndResetDirty();
		dtFlag.CacheAndReset();
            
		numFlag.CacheAndReset();
            
    }

    public void ToJsonLite(string key, JSONNode N)
    {
		if (isFirstCreated)
		{
			isFirstCreated = false;
			N[key] = this.ToJson();
			return;
		}

		if(dtFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "dt");
			N[subkey] = dt;
		}
		if(numFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "num");
			N[subkey] = num;
		}
    }

    /// <summary>
    /// Always writes both fields, with no null checks because both are value types.
    /// </summary>
    public JSONNode ToJson()
    {
        return new JSONObject()
		{
			["dt"] = dt,
			["num"] = num,
		};
    }

    /// <summary>
    /// Reads into the backing fields so loading raises no dirty flags; a missing key keeps the
    /// value 0.
    /// </summary>
    public static StorageVipCustomer Parse(JSONNode N)
    {
        StorageVipCustomer item = new StorageVipCustomer();
        if(N["dt"] != null)
        {
            item._dt = N["dt"].AsLong;
        }
        if(N["num"] != null)
        {
            item._num = N["num"].AsInt;
        }

        return item;
    }

}
