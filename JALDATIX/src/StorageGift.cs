/*
 * Holds six persisted numbers for one gift record (three long, three int) and tracks which of them
 * changed since the last save. Each setter marks a per-field StorageDirtyFlag and the object's own
 * flag inherited from StorageItem. It does so only while both the instance switch and the static
 * StorageDirtyFlag.isDirtyActive are on. ToJsonLite turns those flags into flat "key.field"
 * entries, ToJson writes the full object, and Parse rebuilds an instance without touching any
 * flag.
 */
using SimpleJSON;

public class StorageGift : StorageItem
{
	/// <summary>
	/// Set only through the bool constructor; it makes the first ToJsonLite call write the whole
	/// object instead of per-field entries.
	/// </summary>
	protected bool isFirstCreated = false;
	private long _recDt;

	private int _recC;

	private long _sdDt;

	private int _sdC;

	private long _iDt;

	private int _iC;

	/// <summary>
	/// There is one flag per field, so a save can name just the fields that changed; the
	/// object-level flag lives in StorageItem.
	/// </summary>
	protected StorageDirtyFlag recDtFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag recCFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag sdDtFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag sdCFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag iDtFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag iCFlag = new StorageDirtyFlag();

	public StorageGift(){}
	public StorageGift(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	public long recDt{
		get{
			return _recDt;
		}
		set{
			// The value is stored even when tracking is off; only the marking is skipped.
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				recDtFlag.isDirty = true;
				IsDirty = true;
			}
			_recDt = value;
		}
	}
	public int recC{
		get{
			return _recC;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				recCFlag.isDirty = true;
				IsDirty = true;
			}
			_recC = value;
		}
	}
	public long sdDt{
		get{
			return _sdDt;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				sdDtFlag.isDirty = true;
				IsDirty = true;
			}
			_sdDt = value;
		}
	}
	public int sdC{
		get{
			return _sdC;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				sdCFlag.isDirty = true;
				IsDirty = true;
			}
			_sdC = value;
		}
	}
	public long iDt{
		get{
			return _iDt;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				iDtFlag.isDirty = true;
				IsDirty = true;
			}
			_iDt = value;
		}
	}
	public int iC{
		get{
			return _iC;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				iCFlag.isDirty = true;
				IsDirty = true;
			}
			_iC = value;
		}
	}
	/// <summary>
	/// True if the inherited flag or any field flag is set.
	/// </summary>
	public override bool IsDirty
	{
		get
		{
			if(flag.isDirty)
			{
				return true;
			}
			if(recDtFlag.isDirty)
			{
				return true;
			}
			if(recCFlag.isDirty)
			{
				return true;
			}
			if(sdDtFlag.isDirty)
			{
				return true;
			}
			if(sdCFlag.isDirty)
			{
				return true;
			}
			if(iDtFlag.isDirty)
			{
				return true;
			}
			if(iCFlag.isDirty)
			{
				return true;
			}
			return false;
		}
		// Assigning here touches only the inherited flag, so IsDirty = false leaves the field
		// flags, and therefore the getter, as they were.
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
			if(recDtFlag.isAutoDirty)
			{
				return true;
			}
			if(recCFlag.isAutoDirty)
			{
				return true;
			}
			if(sdDtFlag.isAutoDirty)
			{
				return true;
			}
			if(sdCFlag.isAutoDirty)
			{
				return true;
			}
			if(iDtFlag.isAutoDirty)
			{
				return true;
			}
			if(iCFlag.isAutoDirty)
			{
				return true;
			}
			return false;
		}
		// Pushes the same value to every flag, unlike IsDirty, whose setter reaches only the
		// inherited one.
		set
		{
			flag.isAutoDirty = value;
			recDtFlag.isAutoDirty = value;
			recCFlag.isAutoDirty = value;
			sdDtFlag.isAutoDirty = value;
			sdCFlag.isAutoDirty = value;
			iDtFlag.isAutoDirty = value;
			iCFlag.isAutoDirty = value;
		}
	}
	/// <summary>
	/// Runs the base step, then Merge on each field flag. A new field needs its flag added here, in
	/// CacheAndResetDirty and in both IsAutoDirty members.
	/// </summary>
	public override void MergeDirty()
	{
		base.MergeDirty();
		recDtFlag.Merge();
		recCFlag.Merge();
		sdDtFlag.Merge();
		sdCFlag.Merge();
		iDtFlag.Merge();
		iCFlag.Merge();
	}
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		recDtFlag.CacheAndReset();
		recCFlag.CacheAndReset();
		sdDtFlag.CacheAndReset();
		sdCFlag.CacheAndReset();
		iDtFlag.CacheAndReset();
		iCFlag.CacheAndReset();
	}

	/// <summary>
	/// Writes into the caller's flat node N rather than a nested object: with key "gift" and only
	/// recC dirty, the result is the single entry N["gift.recC"]. On the first call after a
	/// firstCreate construction it stores ToJson() under key itself and clears isFirstCreated, so
	/// later calls go back to dotted entries.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated){
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}
		if(recDtFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "recDt");
			N[subKey] = recDt;
		}
		if(recCFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "recC");
			N[subKey] = recC;
		}
		if(sdDtFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "sdDt");
			N[subKey] = sdDt;
		}
		if(sdCFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "sdC");
			N[subKey] = sdC;
		}
		if(iDtFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "iDt");
			N[subKey] = iDt;
		}
		if(iCFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "iC");
			N[subKey] = iC;
		}
	}

	public JSONNode ToJson()
	{
		return new JSONObject{
			["recDt"] = recDt,
			["recC"] = recC,
			["sdDt"] = sdDt,
			["sdC"] = sdC,
			["iDt"] = iDt,
			["iC"] = iC
		};
	}

	/// <summary>
	/// Assigns backing fields directly, so no dirty flag is raised. A key absent from N, which
	/// SimpleJSON compares equal to null, leaves the field at 0, and the result has isFirstCreated
	/// false.
	/// </summary>
	public static StorageGift Parse(JSONNode N)
	{
		var value = new StorageGift();
		if(N["recDt"] != null)
		{
			value._recDt = N["recDt"].AsLong;
		}
		if(N["recC"] != null)
		{
			value._recC = N["recC"].AsInt;
		}
		if(N["sdDt"] != null)
		{
			value._sdDt = N["sdDt"].AsLong;
		}
		if(N["sdC"] != null)
		{
			value._sdC = N["sdC"].AsInt;
		}
		if(N["iDt"] != null)
		{
			value._iDt = N["iDt"].AsLong;
		}
		if(N["iC"] != null)
		{
			value._iC = N["iC"].AsInt;
		}

		return value;
	}
}
