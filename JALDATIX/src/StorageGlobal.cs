/*
 * Keeps the persisted global record: four long values, an int firstPlay that starts at 1, and a
 * nested StorageABTestData. The five scalar fields follow the pattern of the other storage items,
 * each setter marking its own StorageDirtyFlag and the inherited flag while tracking is on. The
 * nested object keeps its own dirty state, and IsDirty, IsAutoDirty, MergeDirty,
 * CacheAndResetDirty, ToJsonLite and ToJson forward to it when it is not null. Parse rebuilds the
 * tree from JSON without marking anything dirty.
 */
using SimpleJSON;

public class StorageGlobal : StorageItem
{
	protected bool isFirstCreated = false;
	private long _createTime;

	private long _installTime;

	private long _newBee;

	private long _newBeeDec;

	/// <summary>
	/// Starts at 1, and Parse leaves it at 1 when the key is missing, unlike the other fields,
	/// which default to 0.
	/// </summary>
	private int _firstPlay = 1;

	/// <summary>
	/// Created eagerly so the null checks below pass for a fresh instance; only the setter or Parse
	/// replaces it.
	/// </summary>
	private StorageABTestData _abtestsInfo = new StorageABTestData();

	protected StorageDirtyFlag createTimeFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag installTimeFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag newBeeFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag newBeeDecFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag firstPlayFlag = new StorageDirtyFlag();

	public StorageGlobal(){}
	public StorageGlobal(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	public long createTime{
		get{
			return _createTime;
		}
		set{
			// The value is written whether or not tracking is on; only the flags depend on both
			// switches.
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				createTimeFlag.isDirty = true;
				IsDirty = true;
			}
			_createTime = value;
		}
	}
	public long installTime{
		get{
			return _installTime;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				installTimeFlag.isDirty = true;
				IsDirty = true;
			}
			_installTime = value;
		}
	}
	public long newBee{
		get{
			return _newBee;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				newBeeFlag.isDirty = true;
				IsDirty = true;
			}
			_newBee = value;
		}
	}
	public long newBeeDec{
		get{
			return _newBeeDec;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				newBeeDecFlag.isDirty = true;
				IsDirty = true;
			}
			_newBeeDec = value;
		}
	}
	public int firstPlay{
		get{
			return _firstPlay;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				firstPlayFlag.isDirty = true;
				IsDirty = true;
			}
			_firstPlay = value;
		}
	}
	public StorageABTestData abtestsInfo{
		get{
			return _abtestsInfo;
		}
		// There is no field flag for the nested object, so replacing it raises only the inherited
		// flag.
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				IsDirty = true;
			}
			_abtestsInfo = value;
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
			if(createTimeFlag.isDirty)
			{
				return true;
			}
			if(installTimeFlag.isDirty)
			{
				return true;
			}
			if(newBeeFlag.isDirty)
			{
				return true;
			}
			if(newBeeDecFlag.isDirty)
			{
				return true;
			}
			if(firstPlayFlag.isDirty)
			{
				return true;
			}
			// Changes made inside the nested object count too, because the getter asks it
			// directly.
			if(abtestsInfo != null && abtestsInfo.IsDirty)
			{
				return true;
			}
			return false;
		}
		// Only the inherited flag is written; the field flags and the nested object keep their
		// state.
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
			if(createTimeFlag.isAutoDirty)
			{
				return true;
			}
			if(installTimeFlag.isAutoDirty)
			{
				return true;
			}
			if(newBeeFlag.isAutoDirty)
			{
				return true;
			}
			if(newBeeDecFlag.isAutoDirty)
			{
				return true;
			}
			if(firstPlayFlag.isAutoDirty)
			{
				return true;
			}
			if(abtestsInfo != null && abtestsInfo.IsAutoDirty)
			{
				return true;
			}
			return false;
		}
		// Reaches every own flag and, when present, the nested object.
		set
		{
			flag.isAutoDirty = value;
			createTimeFlag.isAutoDirty = value;
			installTimeFlag.isAutoDirty = value;
			newBeeFlag.isAutoDirty = value;
			newBeeDecFlag.isAutoDirty = value;
			firstPlayFlag.isAutoDirty = value;
			if(abtestsInfo != null)
			{
				abtestsInfo.IsAutoDirty = value;
			}
		}
	}
	/// <summary>
	/// The order is base first, then the own field flags, then the nested object.
	/// </summary>
	public override void MergeDirty()
	{
		base.MergeDirty();
		createTimeFlag.Merge();
		installTimeFlag.Merge();
		newBeeFlag.Merge();
		newBeeDecFlag.Merge();
		firstPlayFlag.Merge();
		if(abtestsInfo != null)
		{
			abtestsInfo.MergeDirty();
		}
	}
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		createTimeFlag.CacheAndReset();
		installTimeFlag.CacheAndReset();
		newBeeFlag.CacheAndReset();
		newBeeDecFlag.CacheAndReset();
		firstPlayFlag.CacheAndReset();
		if(abtestsInfo != null)
		{
			abtestsInfo.CacheAndResetDirty();
		}
	}

	/// <summary>
	/// Scalar fields are written as flat dotted entries; for example, key "global" with installTime
	/// dirty gives N["global.installTime"]. The nested object is always handed the prefix
	/// "global.abtestsInfo" and the same node, and it decides which of its own entries to add. A
	/// first call after firstCreate instead writes the whole ToJson() under key and clears
	/// isFirstCreated.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated){
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}
		if(createTimeFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "createTime");
			N[subKey] = createTime;
		}
		if(installTimeFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "installTime");
			N[subKey] = installTime;
		}
		if(newBeeFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "newBee");
			N[subKey] = newBee;
		}
		if(newBeeDecFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "newBeeDec");
			N[subKey] = newBeeDec;
		}
		if(firstPlayFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "firstPlay");
			N[subKey] = firstPlay;
		}
		if(abtestsInfo != null)
		{
			var subKey = string.Format("{0}.{1}", key, "abtestsInfo");
			abtestsInfo.ToJsonLite(subKey, N);
		}
	}

	public JSONNode ToJson()
	{
		var N = new JSONObject{
			["createTime"] = createTime,
			["installTime"] = installTime,
			["newBee"] = newBee,
			["newBeeDec"] = newBeeDec,
			["firstPlay"] = firstPlay
		};

		if(abtestsInfo != null)
		{
			N["abtestsInfo"] = abtestsInfo.ToJson();
		}

		return N;
	}

	/// <summary>
	/// Writes backing fields, so nothing is marked dirty. A present abtestsInfo key replaces the
	/// default object with a parsed one; an absent key keeps the empty default.
	/// </summary>
	public static StorageGlobal Parse(JSONNode N)
	{
		var value = new StorageGlobal();
		if(N["createTime"] != null)
		{
			value._createTime = N["createTime"].AsLong;
		}
		if(N["installTime"] != null)
		{
			value._installTime = N["installTime"].AsLong;
		}
		if(N["newBee"] != null)
		{
			value._newBee = N["newBee"].AsLong;
		}
		if(N["newBeeDec"] != null)
		{
			value._newBeeDec = N["newBeeDec"].AsLong;
		}
		if(N["firstPlay"] != null)
		{
			value._firstPlay = N["firstPlay"].AsInt;
		}
		if(N["abtestsInfo"] != null)
		{
			value._abtestsInfo = StorageABTestData.Parse(N["abtestsInfo"]);
		}
		return value;
	}
}
