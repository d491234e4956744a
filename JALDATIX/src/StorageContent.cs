/// <summary>
/// Stores an id and a level with per-field change tracking, following the same pattern as the
/// challenge record: setters mark their field flag and the item flag when both dirty switches are
/// on, ToJsonLite writes the whole object once for a first-created instance and dotted keys for
/// changed fields after that, and Parse fills backing fields without marking anything.
/// </summary>
public class StorageContent : StorageItem
{
	private int _id;

	/// <summary>
	/// Starts at 1, which is also what Parse leaves when N has no lv entry.
	/// </summary>
	private int _lv = 1;

	protected StorageDirtyFlag idFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag lvFlag = new StorageDirtyFlag();

	protected bool isFirstCreated;

	public StorageContent()
	{
	}

	public StorageContent(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	public int id
	{
		get
		{
			return _id;
		}
		set
		{
			// The value is stored either way; marking needs both switches, and an unchanged value
			// is still marked.
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				idFlag.isDirty = true;
				IsDirty = true;
			}
			_id = value;
		}
	}

	public int lv
	{
		get
		{
			return _lv;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				lvFlag.isDirty = true;
				IsDirty = true;
			}
			_lv = value;
		}
	}

	/// <summary>
	/// Setting this only changes the item flag; idFlag and lvFlag stay as they are.
	/// </summary>
	public override bool IsDirty
	{
		get
		{
			if (flag.isDirty)
			{
				return true;
			}
			if (idFlag.isDirty)
			{
				return true;
			}
			if (lvFlag.isDirty)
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
			if (flag.isAutoDirty)
			{
				return true;
			}
			if (idFlag.isAutoDirty)
			{
				return true;
			}
			if (lvFlag.isAutoDirty)
			{
				return true;
			}
			return false;
		}
		set
		{
			flag.isAutoDirty = value;
			idFlag.isAutoDirty = value;
			lvFlag.isAutoDirty = value;
		}
	}

	public override void MergeDirty()
	{
		base.MergeDirty();
		idFlag.Merge();
		lvFlag.Merge();
	}

	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		idFlag.CacheAndReset();
		lvFlag.CacheAndReset();
	}

	/// <summary>
	/// For example, key "c" with only lv changed writes N["c.lv"] = lv; the flags are left set.
	/// </summary>
	public void ToJsonLite(string key, global::SimpleJSON.JSONNode N)
	{
		if (isFirstCreated)
		{
			isFirstCreated = false;
			N[key] = ToJson();
		}
		else
		{
			if (idFlag.isDirty)
			{
				string text = string.Format("{0}.{1}", key, "id");
				N[text] = id;
			}
			if (lvFlag.isDirty)
			{
				string text2 = string.Format("{0}.{1}", key, "lv");
				N[text2] = lv;
			}
		}
	}

	public global::SimpleJSON.JSONNode ToJson()
	{
		global::SimpleJSON.JSONObject jSONObject = new global::SimpleJSON.JSONObject();
		jSONObject["id"] = id;
		jSONObject["lv"] = lv;
		return jSONObject;
	}

	/// <summary>
	/// The parameterless constructor keeps isFirstCreated false, and fields are assigned directly,
	/// so nothing is marked dirty.
	/// </summary>
	public static StorageContent Parse(global::SimpleJSON.JSONNode N)
	{
		StorageContent storageContent = new StorageContent();
		if (N["id"] != null)
		{
			storageContent._id = N["id"].AsInt;
		}
		if (N["lv"] != null)
		{
			storageContent._lv = N["lv"].AsInt;
		}
		return storageContent;
	}
}
