/*
 * Holds one challenge record's seventeen values and tracks which of them have changed, so they can
 * be written to a SimpleJSON node either whole or as per-field updates. Each public setter stores
 * its value and, while both the instance's IsDirtyActive and the static
 * StorageDirtyFlag.isDirtyActive are true, marks that field's own flag plus the item-level flag
 * inherited from StorageItem. IsDirty and IsAutoDirty read true when the item flag or any field
 * flag is set, and MergeDirty and CacheAndResetDirty pass the same call to the base and then to
 * every field flag. Parse builds an instance by writing backing fields directly, so parsing itself
 * marks no field.
 */
using UnityEngine;

public class StorageChallenge : StorageItem
{
	private int _cId;

	private string _instId;

	/// <summary>
	/// Starts at -1 and keeps that value when Parse finds no taskId entry.
	/// </summary>
	private int _taskId = -1;

	private int _beginTime;

	private int _sProgress;

	private int _resultedTime;

	private int _seeResultTime;

	private int _oppoId;

	private int _oProgress;

	private int _oUpTime;

	private string _oName;

	/// <summary>
	/// Starts at -1 and stays -1 when Parse finds no oClothesId entry.
	/// </summary>
	private int _oClothesId = -1;

	/// <summary>
	/// The only field that starts at 1; a record parsed without canOppoWin keeps 1, not 0.
	/// </summary>
	private int _canOppoWin = 1;

	/// <summary>
	/// Starts at -1 and stays -1 when Parse finds no prevResult entry.
	/// </summary>
	private int _prevResult = -1;

	private int _prevOppoId;

	private int _taskCnt;

	private int _hasWin;

	/// <summary>
	/// One flag per field: that field's setter marks it, ToJsonLite reads it to pick which keys to
	/// write, and the dirty getters and bulk calls below include it.
	/// </summary>
	protected StorageDirtyFlag cIdFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag instIdFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag taskIdFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag beginTimeFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag sProgressFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag resultedTimeFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag seeResultTimeFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag oppoIdFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag oProgressFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag oUpTimeFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag oNameFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag oClothesIdFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag canOppoWinFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag prevResultFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag prevOppoIdFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag taskCntFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag hasWinFlag = new StorageDirtyFlag();

	/// <summary>
	/// Set only through the bool constructor; while true, the next ToJsonLite writes the full
	/// object and then clears it.
	/// </summary>
	protected bool isFirstCreated;

	/// <summary>
	/// Used by Parse; it leaves isFirstCreated false, so the first ToJsonLite on a parsed record
	/// writes only changed fields.
	/// </summary>
	public StorageChallenge()
	{
	}

	public StorageChallenge(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	public int cId
	{
		get
		{
			return _cId;
		}
		set
		{
			// Every setter in this class follows this pattern: the value is always stored, but
			// marking happens only when both switches are on, and there is no comparison with the
			// old value, so assigning an equal value still marks the field.
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				cIdFlag.isDirty = true;
				// IsDirty's setter writes only the item-level flag, so this marks StorageItem's
				// flag alongside the field's own flag.
				IsDirty = true;
			}
			_cId = value;
		}
	}

	public string instId
	{
		get
		{
			return _instId;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				instIdFlag.isDirty = true;
				IsDirty = true;
			}
			_instId = value;
		}
	}

	public int taskId
	{
		get
		{
			return _taskId;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				taskIdFlag.isDirty = true;
				IsDirty = true;
			}
			_taskId = value;
		}
	}

	public int beginTime
	{
		get
		{
			return _beginTime;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				beginTimeFlag.isDirty = true;
				IsDirty = true;
			}
			_beginTime = value;
		}
	}

	public int sProgress
	{
		get
		{
			return _sProgress;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				sProgressFlag.isDirty = true;
				IsDirty = true;
			}
			_sProgress = value;
		}
	}

	public int resultedTime
	{
		get
		{
			return _resultedTime;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				resultedTimeFlag.isDirty = true;
				IsDirty = true;
			}
			_resultedTime = value;
		}
	}

	public int seeResultTime
	{
		get
		{
			return _seeResultTime;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				seeResultTimeFlag.isDirty = true;
				IsDirty = true;
			}
			_seeResultTime = value;
		}
	}

	public int oppoId
	{
		get
		{
			return _oppoId;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				oppoIdFlag.isDirty = true;
				IsDirty = true;
			}
			_oppoId = value;
		}
	}

	public int oProgress
	{
		get
		{
			return _oProgress;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				oProgressFlag.isDirty = true;
				IsDirty = true;
			}
			_oProgress = value;
		}
	}

	public int oUpTime
	{
		get
		{
			return _oUpTime;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				oUpTimeFlag.isDirty = true;
				IsDirty = true;
			}
			_oUpTime = value;
		}
	}

	public string oName
	{
		get
		{
			return _oName;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				oNameFlag.isDirty = true;
				IsDirty = true;
			}
			_oName = value;
		}
	}

	public int oClothesId
	{
		get
		{
			return _oClothesId;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				oClothesIdFlag.isDirty = true;
				IsDirty = true;
			}
			_oClothesId = value;
		}
	}

	public int canOppoWin
	{
		get
		{
			return _canOppoWin;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				canOppoWinFlag.isDirty = true;
				IsDirty = true;
			}
			_canOppoWin = value;
		}
	}

	public int prevResult
	{
		get
		{
			return _prevResult;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				prevResultFlag.isDirty = true;
				IsDirty = true;
			}
			_prevResult = value;
		}
	}

	public int prevOppoId
	{
		get
		{
			return _prevOppoId;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				prevOppoIdFlag.isDirty = true;
				IsDirty = true;
			}
			_prevOppoId = value;
		}
	}

	public int taskCnt
	{
		get
		{
			return _taskCnt;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				taskCntFlag.isDirty = true;
				IsDirty = true;
			}
			_taskCnt = value;
		}
	}

	public int hasWin
	{
		get
		{
			return _hasWin;
		}
		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				hasWinFlag.isDirty = true;
				IsDirty = true;
			}
			_hasWin = value;
		}
	}

	/// <summary>
	/// The getter is true if the item flag or any of the seventeen field flags is set; the setter
	/// touches only the item flag, so assigning false does not clear field flags and the getter can
	/// still return true afterwards.
	/// </summary>
	public override bool IsDirty
	{
		get
		{
			if (flag.isDirty)
			{
				return true;
			}
			if (cIdFlag.isDirty)
			{
				return true;
			}
			if (instIdFlag.isDirty)
			{
				return true;
			}
			if (taskIdFlag.isDirty)
			{
				return true;
			}
			if (beginTimeFlag.isDirty)
			{
				return true;
			}
			if (sProgressFlag.isDirty)
			{
				return true;
			}
			if (resultedTimeFlag.isDirty)
			{
				return true;
			}
			if (seeResultTimeFlag.isDirty)
			{
				return true;
			}
			if (oppoIdFlag.isDirty)
			{
				return true;
			}
			if (oProgressFlag.isDirty)
			{
				return true;
			}
			if (oUpTimeFlag.isDirty)
			{
				return true;
			}
			if (oNameFlag.isDirty)
			{
				return true;
			}
			if (oClothesIdFlag.isDirty)
			{
				return true;
			}
			if (canOppoWinFlag.isDirty)
			{
				return true;
			}
			if (prevResultFlag.isDirty)
			{
				return true;
			}
			if (prevOppoIdFlag.isDirty)
			{
				return true;
			}
			if (taskCntFlag.isDirty)
			{
				return true;
			}
			if (hasWinFlag.isDirty)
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

	/// <summary>
	/// Unlike IsDirty, both directions cover every flag: the getter ORs all eighteen, and the
	/// setter writes the same value to all eighteen.
	/// </summary>
	public override bool IsAutoDirty
	{
		get
		{
			if (flag.isAutoDirty)
			{
				return true;
			}
			if (cIdFlag.isAutoDirty)
			{
				return true;
			}
			if (instIdFlag.isAutoDirty)
			{
				return true;
			}
			if (taskIdFlag.isAutoDirty)
			{
				return true;
			}
			if (beginTimeFlag.isAutoDirty)
			{
				return true;
			}
			if (sProgressFlag.isAutoDirty)
			{
				return true;
			}
			if (resultedTimeFlag.isAutoDirty)
			{
				return true;
			}
			if (seeResultTimeFlag.isAutoDirty)
			{
				return true;
			}
			if (oppoIdFlag.isAutoDirty)
			{
				return true;
			}
			if (oProgressFlag.isAutoDirty)
			{
				return true;
			}
			if (oUpTimeFlag.isAutoDirty)
			{
				return true;
			}
			if (oNameFlag.isAutoDirty)
			{
				return true;
			}
			if (oClothesIdFlag.isAutoDirty)
			{
				return true;
			}
			if (canOppoWinFlag.isAutoDirty)
			{
				return true;
			}
			if (prevResultFlag.isAutoDirty)
			{
				return true;
			}
			if (prevOppoIdFlag.isAutoDirty)
			{
				return true;
			}
			if (taskCntFlag.isAutoDirty)
			{
				return true;
			}
			if (hasWinFlag.isAutoDirty)
			{
				return true;
			}
			return false;
		}
		set
		{
			flag.isAutoDirty = value;
			cIdFlag.isAutoDirty = value;
			instIdFlag.isAutoDirty = value;
			taskIdFlag.isAutoDirty = value;
			beginTimeFlag.isAutoDirty = value;
			sProgressFlag.isAutoDirty = value;
			resultedTimeFlag.isAutoDirty = value;
			seeResultTimeFlag.isAutoDirty = value;
			oppoIdFlag.isAutoDirty = value;
			oProgressFlag.isAutoDirty = value;
			oUpTimeFlag.isAutoDirty = value;
			oNameFlag.isAutoDirty = value;
			oClothesIdFlag.isAutoDirty = value;
			canOppoWinFlag.isAutoDirty = value;
			prevResultFlag.isAutoDirty = value;
			prevOppoIdFlag.isAutoDirty = value;
			taskCntFlag.isAutoDirty = value;
			hasWinFlag.isAutoDirty = value;
		}
	}

	/// <summary>
	/// Calls the base first, then each field flag in declaration order. A new field needs its flag
	/// added here, in CacheAndResetDirty, in both dirty getters, in the IsAutoDirty setter, in
	/// ToJsonLite, ToJson and Parse.
	/// </summary>
	public override void MergeDirty()
	{
		base.MergeDirty();
		cIdFlag.Merge();
		instIdFlag.Merge();
		taskIdFlag.Merge();
		beginTimeFlag.Merge();
		sProgressFlag.Merge();
		resultedTimeFlag.Merge();
		seeResultTimeFlag.Merge();
		oppoIdFlag.Merge();
		oProgressFlag.Merge();
		oUpTimeFlag.Merge();
		oNameFlag.Merge();
		oClothesIdFlag.Merge();
		canOppoWinFlag.Merge();
		prevResultFlag.Merge();
		prevOppoIdFlag.Merge();
		taskCntFlag.Merge();
		hasWinFlag.Merge();
	}

	/// <summary>
	/// Same order as MergeDirty: the base item flag first, then every field flag.
	/// </summary>
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		cIdFlag.CacheAndReset();
		instIdFlag.CacheAndReset();
		taskIdFlag.CacheAndReset();
		beginTimeFlag.CacheAndReset();
		sProgressFlag.CacheAndReset();
		resultedTimeFlag.CacheAndReset();
		seeResultTimeFlag.CacheAndReset();
		oppoIdFlag.CacheAndReset();
		oProgressFlag.CacheAndReset();
		oUpTimeFlag.CacheAndReset();
		oNameFlag.CacheAndReset();
		oClothesIdFlag.CacheAndReset();
		canOppoWinFlag.CacheAndReset();
		prevResultFlag.CacheAndReset();
		prevOppoIdFlag.CacheAndReset();
		taskCntFlag.CacheAndReset();
		hasWinFlag.CacheAndReset();
	}

	/// <summary>
	/// Writes into N, which the caller supplies. On the first call for an instance built with
	/// firstCreate true, it stores the full ToJson object under key and clears isFirstCreated, so
	/// later calls take the other branch. Otherwise it writes each dirty field under a dotted key;
	/// for example, key "ch" with only sProgress marked yields N["ch.sProgress"] = sProgress and
	/// nothing else. It reads the flags but does not reset them.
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
			if (cIdFlag.isDirty)
			{
				// The key is the parent key, a dot, then the same field name that ToJson and Parse
				// use.
				string text = string.Format("{0}.{1}", key, "cId");
				N[text] = cId;
			}
			if (instIdFlag.isDirty)
			{
				string text2 = string.Format("{0}.{1}", key, "instId");
				N[text2] = instId;
			}
			if (taskIdFlag.isDirty)
			{
				string text3 = string.Format("{0}.{1}", key, "taskId");
				N[text3] = taskId;
			}
			if (beginTimeFlag.isDirty)
			{
				string text4 = string.Format("{0}.{1}", key, "beginTime");
				N[text4] = beginTime;
			}
			if (sProgressFlag.isDirty)
			{
				string text5 = string.Format("{0}.{1}", key, "sProgress");
				N[text5] = sProgress;
			}
			if (resultedTimeFlag.isDirty)
			{
				string text6 = string.Format("{0}.{1}", key, "resultedTime");
				N[text6] = resultedTime;
			}
			if (seeResultTimeFlag.isDirty)
			{
				string text7 = string.Format("{0}.{1}", key, "seeResultTime");
				N[text7] = seeResultTime;
			}
			if (oppoIdFlag.isDirty)
			{
				string text8 = string.Format("{0}.{1}", key, "oppoId");
				N[text8] = oppoId;
			}
			if (oProgressFlag.isDirty)
			{
				string text9 = string.Format("{0}.{1}", key, "oProgress");
				N[text9] = oProgress;
			}
			if (oUpTimeFlag.isDirty)
			{
				string text10 = string.Format("{0}.{1}", key, "oUpTime");
				N[text10] = oUpTime;
			}
			if (oNameFlag.isDirty)
			{
				string text11 = string.Format("{0}.{1}", key, "oName");
				N[text11] = oName;
			}
			if (oClothesIdFlag.isDirty)
			{
				string text12 = string.Format("{0}.{1}", key, "oClothesId");
				N[text12] = oClothesId;
			}
			if (canOppoWinFlag.isDirty)
			{
				string text13 = string.Format("{0}.{1}", key, "canOppoWin");
				N[text13] = canOppoWin;
			}
			if (prevResultFlag.isDirty)
			{
				string text14 = string.Format("{0}.{1}", key, "prevResult");
				N[text14] = prevResult;
			}
			if (prevOppoIdFlag.isDirty)
			{
				string text15 = string.Format("{0}.{1}", key, "prevOppoId");
				N[text15] = prevOppoId;
			}
			if (taskCntFlag.isDirty)
			{
				string text16 = string.Format("{0}.{1}", key, "taskCnt");
				N[text16] = taskCnt;
			}
			if (hasWinFlag.isDirty)
			{
				string text17 = string.Format("{0}.{1}", key, "hasWin");
				N[text17] = hasWin;
			}
		}
	}

	/// <summary>
	/// Writes all seventeen fields regardless of flags, using the key names that Parse reads, so
	/// ToJson followed by Parse carries every value across.
	/// </summary>
	public global::SimpleJSON.JSONNode ToJson()
	{
		global::SimpleJSON.JSONObject jSONObject = new global::SimpleJSON.JSONObject();
		jSONObject["cId"] = cId;
		jSONObject["instId"] = instId;
		jSONObject["taskId"] = taskId;
		jSONObject["beginTime"] = beginTime;
		jSONObject["sProgress"] = sProgress;
		jSONObject["resultedTime"] = resultedTime;
		jSONObject["seeResultTime"] = seeResultTime;
		jSONObject["oppoId"] = oppoId;
		jSONObject["oProgress"] = oProgress;
		jSONObject["oUpTime"] = oUpTime;
		jSONObject["oName"] = oName;
		jSONObject["oClothesId"] = oClothesId;
		jSONObject["canOppoWin"] = canOppoWin;
		jSONObject["prevResult"] = prevResult;
		jSONObject["prevOppoId"] = prevOppoId;
		jSONObject["taskCnt"] = taskCnt;
		jSONObject["hasWin"] = hasWin;
		return jSONObject;
	}

	/// <summary>
	/// A key absent from N leaves the matching field at its initializer: taskId, oClothesId and
	/// prevResult at -1, canOppoWin at 1, the other ints at 0 and the strings null.
	/// </summary>
	public static StorageChallenge Parse(global::SimpleJSON.JSONNode N)
	{
		StorageChallenge storageChallenge = new StorageChallenge();
		if (N["cId"] != null)
		{
			storageChallenge._cId = N["cId"].AsInt;
		}
		if (N["instId"] != null)
		{
			// The two string fields are read through Value; every other field goes through AsInt.
			storageChallenge._instId = N["instId"].Value;
		}
		if (N["taskId"] != null)
		{
			storageChallenge._taskId = N["taskId"].AsInt;
		}
		if (N["beginTime"] != null)
		{
			storageChallenge._beginTime = N["beginTime"].AsInt;
		}
		if (N["sProgress"] != null)
		{
			storageChallenge._sProgress = N["sProgress"].AsInt;
		}
		if (N["resultedTime"] != null)
		{
			storageChallenge._resultedTime = N["resultedTime"].AsInt;
		}
		if (N["seeResultTime"] != null)
		{
			storageChallenge._seeResultTime = N["seeResultTime"].AsInt;
		}
		if (N["oppoId"] != null)
		{
			storageChallenge._oppoId = N["oppoId"].AsInt;
		}
		if (N["oProgress"] != null)
		{
			storageChallenge._oProgress = N["oProgress"].AsInt;
		}
		if (N["oUpTime"] != null)
		{
			storageChallenge._oUpTime = N["oUpTime"].AsInt;
		}
		if (N["oName"] != null)
		{
			storageChallenge._oName = N["oName"].Value;
		}
		if (N["oClothesId"] != null)
		{
			storageChallenge._oClothesId = N["oClothesId"].AsInt;
		}
		if (N["canOppoWin"] != null)
		{
			storageChallenge._canOppoWin = N["canOppoWin"].AsInt;
		}
		if (N["prevResult"] != null)
		{
			storageChallenge._prevResult = N["prevResult"].AsInt;
		}
		if (N["prevOppoId"] != null)
		{
			storageChallenge._prevOppoId = N["prevOppoId"].AsInt;
		}
		if (N["taskCnt"] != null)
		{
			storageChallenge._taskCnt = N["taskCnt"].AsInt;
		}
		if (N["hasWin"] != null)
		{
			storageChallenge._hasWin = N["hasWin"].AsInt;
		}
		return storageChallenge;
	}
}
