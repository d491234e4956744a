/*
 * Stores per-device version counters as a dictionary from key to int, with the same dirty flags
 * and JSON writers as the other storage items. The setter marks the map dirty only when the
 * dictionary itself is replaced and both tracking switches are on. ToJsonLite sends the whole
 * dictionary under "key.versions" once it is dirty, or the full object after a firstCreate
 * construction. StorageExtension reads these counters to compare local and server saves.
 */
using System.Collections.Generic;
using SimpleJSON;

public class StorageVersionMap : StorageItem
{
	protected bool isFirstCreated;
	private Dictionary<string,int> _versions = new Dictionary<string,int>();
	protected StorageDirtyFlag versionsFlag = new StorageDirtyFlag();

	public StorageVersionMap() : base(){}
	public StorageVersionMap(bool firstCreate) : this()
	{
		isFirstCreated = firstCreate;
	}
	/// <summary>
	/// Writing through the returned dictionary's indexer changes counters without the setter, so
	/// versionsFlag stays clean unless the dictionary is assigned.
	/// </summary>
	public Dictionary<string,int> versions
	{
		get
		{
			return _versions;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				versionsFlag.isDirty = true;
				IsDirty = true;   
			}
			_versions = value;
		}
	}

    public override bool IsDirty {
        get {
                if (flag.isDirty)
                {
                    return true;
                }
				if(versionsFlag.isDirty)
                {
                    return true;
                }

                return false;
            }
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
				if(versionsFlag.isAutoDirty)
                {
                    return true;
                }

                return false;
            }
        set {
            
                flag.isAutoDirty = value;
                versionsFlag.isAutoDirty = value;
            
            }
    }

    public override void MergeDirty() {

		base.MergeDirty();
		versionsFlag.Merge();
            
    }

    public override void CacheAndResetDirty()
    {
		
		base.CacheAndResetDirty();
		versionsFlag.CacheAndReset();
            
    }

    public void ToJsonLite(string key, JSONNode N)
    {
		if (isFirstCreated)
		{
			isFirstCreated = false;
			N[key] = this.ToJson();
			return;
		}

		if(versionsFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "versions");
			// The dictionary is sent whole as a JSON object, one member per key, rather than as
			// single changed entries.
			N[subkey] = new JSONObject();
			foreach (KeyValuePair<string, int> item in versions)
			    {	
			        N[subkey][item.Key] = item.Value;
			    }
		}
    }

    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
		
        		// A null dictionary leaves out the versions member altogether, and Parse then
        		// keeps an empty map.
        		if(versions != null)
            {
                N["versions"] = new JSONObject();
                foreach (KeyValuePair<string, int> item in versions)
                {	
                    N["versions"][item.Key] = item.Value;
                }
            }
        return N;
    }

    public static StorageVersionMap Parse(JSONNode N)
    {
        StorageVersionMap item = new StorageVersionMap();
        if(N["versions"] != null)
        {
            item._versions = new Dictionary<string, int>();
            {
                foreach (KeyValuePair<string, JSONNode> kv in N["versions"])
                {
                    // Entries with an empty key or a null value are skipped; other values are read
                    // as ints.
                    if(!string.IsNullOrEmpty(kv.Key) && kv.Value != null)
                    {
                        item.versions.Add(kv.Key, kv.Value.AsInt);
                    }
                }   
            }
        }

        return item;
    }

}
