/*
 * Holds the upload save data (a long time, a list of longs and an int local time) under the same
 * dirty-tracking and JSON scheme as the other storage items. Setters mark a per-field flag and the
 * item dirty only while both tracking switches are on. ToJsonLite writes dirty fields under
 * "key.field" paths, or the whole object once after a firstCreate construction; ToJson and Parse
 * give the full form and read it back.
 */
using System.Collections.Generic;
using SimpleJSON;

public class StorageUpload : StorageItem
{
	protected bool isFirstCreated;
	private long           _uploadTime;
	protected StorageDirtyFlag uploadTimeFlag = new StorageDirtyFlag();
	private List<long>     _updatingPath = new List<long>();
	protected StorageDirtyFlag updatingPathFlag = new StorageDirtyFlag();
	private int            _localTime;
	protected StorageDirtyFlag localTimeFlag = new StorageDirtyFlag();

	public StorageUpload() : base(){}
	public StorageUpload(bool firstCreate) : this()
	{
		isFirstCreated = firstCreate;
	}
	public long uploadTime
	{
		get
		{
			return _uploadTime;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				uploadTimeFlag.isDirty = true;
				IsDirty = true;   
			}
			_uploadTime = value;
		}
	}
	/// <summary>
	/// Changes made in place to the returned list skip the setter and raise no dirty flag;
	/// assigning the list is what marks it.
	/// </summary>
	public List<long> updatingPath
	{
		get
		{
			return _updatingPath;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				updatingPathFlag.isDirty = true;
				IsDirty = true;   
			}
			_updatingPath = value;
		}
	}
	public int localTime
	{
		get
		{
			return _localTime;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				localTimeFlag.isDirty = true;
				IsDirty = true;   
			}
			_localTime = value;
		}
	}

    public override bool IsDirty {
        get {
                if (flag.isDirty)
                {
                    return true;
                }
				if(uploadTimeFlag.isDirty)
                {
                    return true;
                }
				if(updatingPathFlag.isDirty)
                {
                    return true;
                }
				if(localTimeFlag.isDirty)
                {
                    return true;
                }

                return false;
            }
        // Writes only the item flag; field flags keep their state, so the getter may still return
        // true after setting false.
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
				if(uploadTimeFlag.isAutoDirty)
                {
                    return true;
                }
				if(updatingPathFlag.isAutoDirty)
                {
                    return true;
                }
				if(localTimeFlag.isAutoDirty)
                {
                    return true;
                }

                return false;
            }
        set {
            
                flag.isAutoDirty = value;
                uploadTimeFlag.isAutoDirty = value;
            
                updatingPathFlag.isAutoDirty = value;
            
                localTimeFlag.isAutoDirty = value;
            
            }
    }

    /// <summary>
    /// Each flag operation reaches the base flags and all three field flags; adding a field needs a
    /// line in both this method and CacheAndResetDirty.
    /// </summary>
    public override void MergeDirty() {

		base.MergeDirty();
		uploadTimeFlag.Merge();
            
		updatingPathFlag.Merge();
            
		localTimeFlag.Merge();
            
    }

    public override void CacheAndResetDirty()
    {
		
		base.CacheAndResetDirty();
		uploadTimeFlag.CacheAndReset();
            
		updatingPathFlag.CacheAndReset();
            
		localTimeFlag.CacheAndReset();
            
    }

    public void ToJsonLite(string key, JSONNode N)
    {
		if (isFirstCreated)
		{
			isFirstCreated = false;
			N[key] = this.ToJson();
			return;
		}

		if(uploadTimeFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "uploadTime");
			N[subkey] = uploadTime;
		}
		if(updatingPathFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "updatingPath");
			// The whole list is rewritten on any change, appended element by element through
			// SimpleJSON's -1 index.
			N[subkey] = new JSONArray();
			for (int i = 0; i<updatingPath.Count; ++i )
			{
				N [subkey] [-1] = updatingPath[i];
			}
		}
		if(localTimeFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "localTime");
			N[subkey] = localTime;
		}
    }

    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
		
			N["uploadTime"] = uploadTime;
		
        	if(updatingPath != null)
		    {
		        N["updatingPath"] = new JSONArray();
		        for(int i = 0; i< updatingPath.Count; ++i)
		        {
		            N["updatingPath"][-1] = updatingPath[i];
		        }
		    }
			N["localTime"] = localTime;
		
        return N;
    }

    /// <summary>
    /// Fills the backing fields directly so no dirty flag is set while loading; missing keys leave
    /// the defaults, and null array elements are dropped.
    /// </summary>
    public static StorageUpload Parse(JSONNode N)
    {
        StorageUpload item = new StorageUpload();
        if(N["uploadTime"] != null)
        {
            item._uploadTime = N["uploadTime"].AsLong;
        }
        if(N["updatingPath"] != null)
        {
            item._updatingPath = new List<long>();
            JSONArray array = N["updatingPath"].AsArray;
            if(array != null)
            {
                for(int i = 0; i < array.Count; ++i)
                {
                    if(array[i] != null)
                    {
                    item.updatingPath.Add(array[i].AsLong);
                    }
                }   
            }
        }
        if(N["localTime"] != null)
        {
            item._localTime = N["localTime"].AsInt;
        }

        return item;
    }

}
