/*
 * Stores an int pair, k and v, that can be saved in full or field by field. While both the
 * instance and the static tracking switches are on, each setter marks its own flag and the
 * inherited one. ToJsonLite writes only the marked fields as flat "key.k" and "key.v" entries, and
 * Parse fills the fields without marking them.
 */
using SimpleJSON;

public class StorageKV : StorageItem
{
	protected bool isFirstCreated = false;
	private int _k;

	private int _v;

	protected StorageDirtyFlag kFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag vFlag = new StorageDirtyFlag();

	public StorageKV(){}
	public StorageKV(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	public int k{
		get{
			return _k;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				kFlag.isDirty = true;
				IsDirty = true;
			}
			_k = value;
		}
	}
	public int v{
		get{
			return _v;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				vFlag.isDirty = true;
				IsDirty = true;
			}
			_v = value;
		}
	}
	public override bool IsDirty
	{
		get
		{
			if(flag.isDirty)
			{
				return true;
			}
			if(kFlag.isDirty)
			{
				return true;
			}
			if(vFlag.isDirty)
			{
				return true;
			}
			return false;
		}
		set
		{
			// Assigning false clears only the inherited flag; kFlag and vFlag can still make the
			// getter return true.
			flag.isDirty = value;
		}
	}
	public override bool IsAutoDirty
	{
		get
		{
			if(flag.isAutoDirty)
			{
				return true;
			}
			if(kFlag.isAutoDirty)
			{
				return true;
			}
			if(vFlag.isAutoDirty)
			{
				return true;
			}
			return false;
		}
		set
		{
			flag.isAutoDirty = value;
			kFlag.isAutoDirty = value;
			vFlag.isAutoDirty = value;
		}
	}
	public override void MergeDirty()
	{
		base.MergeDirty();
		kFlag.Merge();
		vFlag.Merge();
	}
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		kFlag.CacheAndReset();
		vFlag.CacheAndReset();
	}

	/// <summary>
	/// For key "kv" with only v marked, the single entry written is N["kv.v"]. The first call after
	/// firstCreate writes ToJson() under "kv" instead, then clears isFirstCreated.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated){
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}
		if(kFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "k");
			N[subKey] = k;
		}
		if(vFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "v");
			N[subKey] = v;
		}
	}

	public JSONNode ToJson()
	{
		return new JSONObject{
			["k"] = k,
			["v"] = v
		};
	}

	/// <summary>
	/// Backing fields are set directly, so the result carries no dirty flags, and a missing key
	/// leaves its field at 0.
	/// </summary>
	public static StorageKV Parse(JSONNode N)
	{
		var value = new StorageKV();
		if(N["k"] != null)
		{
			value._k = N["k"].AsInt;
		}
		if(N["v"] != null)
		{
			value._v = N["v"].AsInt;
		}

		return value;
	}
}
