/*
 * Persists three ints, t, p and fls, with per-field change tracking like the other StorageItem
 * subclasses. Setters mark a field flag and the inherited flag only while both tracking switches
 * are on. The aggregate members combine or forward to all three flags, ToJsonLite emits changed
 * fields as dotted entries, and Parse loads values without marking them.
 */
using SimpleJSON;

public class StorageLevel : StorageItem
{
	protected bool isFirstCreated = false;
	private int _t;

	private int _p;

	/// <summary>
	/// Starts at -1, not 0, and Parse keeps -1 when the fls key is absent, so a record without fls
	/// reads back as -1.
	/// </summary>
	private int _fls = -1;

	protected StorageDirtyFlag tFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag pFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag flsFlag = new StorageDirtyFlag();

	public StorageLevel(){}
	public StorageLevel(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	public int t{
		get{
			return _t;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				tFlag.isDirty = true;
				IsDirty = true;
			}
			_t = value;
		}
	}
	public int p{
		get{
			return _p;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				pFlag.isDirty = true;
				IsDirty = true;
			}
			_p = value;
		}
	}
	public int fls{
		get{
			return _fls;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				flsFlag.isDirty = true;
				IsDirty = true;
			}
			_fls = value;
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
			if(tFlag.isDirty)
			{
				return true;
			}
			if(pFlag.isDirty)
			{
				return true;
			}
			if(flsFlag.isDirty)
			{
				return true;
			}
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
			if(flag.isAutoDirty)
			{
				return true;
			}
			if(tFlag.isAutoDirty)
			{
				return true;
			}
			if(pFlag.isAutoDirty)
			{
				return true;
			}
			if(flsFlag.isAutoDirty)
			{
				return true;
			}
			return false;
		}
		set
		{
			// Sets every flag to the same value, so the getter above reflects the new value at
			// once.
			flag.isAutoDirty = value;
			tFlag.isAutoDirty = value;
			pFlag.isAutoDirty = value;
			flsFlag.isAutoDirty = value;
		}
	}
	public override void MergeDirty()
	{
		base.MergeDirty();
		tFlag.Merge();
		pFlag.Merge();
		flsFlag.Merge();
	}
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		tFlag.CacheAndReset();
		pFlag.CacheAndReset();
		flsFlag.CacheAndReset();
	}

	/// <summary>
	/// With key "level" and both t and fls marked, two entries are written: N["level.t"] and
	/// N["level.fls"]. A first call after firstCreate writes the whole object under "level" once
	/// instead.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated){
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}
		if(tFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "t");
			N[subKey] = t;
		}
		if(pFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "p");
			N[subKey] = p;
		}
		if(flsFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "fls");
			N[subKey] = fls;
		}
	}

	public JSONNode ToJson()
	{
		return new JSONObject{
			["t"] = t,
			["p"] = p,
			["fls"] = fls
		};
	}

	/// <summary>
	/// Backing fields are assigned directly, bypassing the setters, so the returned object starts
	/// with no flags set.
	/// </summary>
	public static StorageLevel Parse(JSONNode N)
	{
		var value = new StorageLevel();
		if(N["t"] != null)
		{
			value._t = N["t"].AsInt;
		}
		if(N["p"] != null)
		{
			value._p = N["p"].AsInt;
		}
		if(N["fls"] != null)
		{
			value._fls = N["fls"].AsInt;
		}

		return value;
	}
}
