/*
 * Three save-data records (StorageCurrency, StorageDailyBouns, StorageDailyEnergy) track which
 * fields changed and write themselves to SimpleJSON either in full or as a delta. Every
 * change-tracked setter raises the object-level flag and, for most fields, the field's own
 * StorageDirtyFlag, but only while both the instance IsDirtyActive switch and the static
 * StorageDirtyFlag.isDirtyActive switch are on. IsDirty and IsAutoDirty combine those flags, plus
 * the nested prop, sc and buffs items in StorageCurrency, while MergeDirty and CacheAndResetDirty
 * forward to each flag and child. ToJsonLite writes only flagged fields under dotted keys, unless
 * the object was built as first-created, in which case it writes ToJson once. Parse rebuilds an
 * object from the ToJson shape without raising any flag.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Currency record holding scalar counters and timestamps, a string list, lists of StorageProps and
/// StorageBuff, and one StorageSubCurrency; each nested item carries its own dirty state.
/// </summary>
public class StorageCurrency : StorageItem
{
	/// <summary>
	/// Set only through the bool constructor; it makes the next ToJsonLite emit the whole object
	/// once instead of a delta, after which it is cleared.
	/// </summary>
	protected bool isFirstCreated = false;

	private int _pc = 0;
	private int _pd = 0;
	/// <summary>
	/// Collections start empty rather than null, so ToJson emits [] for them and the dirty loops
	/// have something to walk; Parse may replace them.
	/// </summary>
	private List<StorageProps> _prop = new List<StorageProps>();
	private StorageSubCurrency _sc = new StorageSubCurrency();
	private long _etc = 0L;
	private long _eut = 0L;
	private float _tp = 0f;
	private int _tc = 0;
	private List<string> _dp = new List<string>();
	private long _eub = 0L;
	private long _eul = 0L;
	private List<StorageBuff> _buffs = new List<StorageBuff>();

	public StorageCurrency()
	{
	}

	public StorageCurrency(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	/// <summary>
	/// One flag per scalar or string-list field; prop, sc and buffs have none because their
	/// elements report their own dirty state.
	/// </summary>
	protected StorageDirtyFlag pcFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag pdFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag etcFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag eutFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag tpFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag tcFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag dpFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag eubFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag eulFlag = new StorageDirtyFlag();

	public int pc
	{
		get 
		{
			return _pc;
		}
		set 
		{
			// The flag is raised only if both switches are on; with either off the value changes
			// silently and ToJsonLite will not send it. Old and new values are not compared, so
			// assigning the same number still marks the field dirty.
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				pcFlag.isDirty = true;
				IsDirty = true;
			}
			_pc = value;
		}
	}

	public int pd
	{
		get 
		{
			return _pd;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				pdFlag.isDirty = true;
				IsDirty = true;
			}
			_pd = value;
		}
	}

	public List<StorageProps> prop
	{
		get 
		{
			return _prop;
		}
		set 
		{
			// Replacing the list raises only the object-level flag, not a per-field one;
			// ToJsonLite then writes whatever each element of the new list reports through its own
			// ToJsonLite. Adding or removing items in place goes through no setter at all.
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				IsDirty = true;
			}
			_prop = value;
		}
	}

	public StorageSubCurrency sc
	{
		get 
		{
			return _sc;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				IsDirty = true;
			}
			_sc = value;
		}
	}

	public long etc
	{
		get 
		{
			return _etc;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				etcFlag.isDirty = true;
				IsDirty = true;
			}
			_etc = value;
		}
	}

	public long eut
	{
		get 
		{
			return _eut;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				eutFlag.isDirty = true;
				IsDirty = true;
			}
			_eut = value;
		}
	}

	public float tp
	{
		get 
		{
			return _tp;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				tpFlag.isDirty = true;
				IsDirty = true;
			}
			_tp = value;
		}
	}

	public int tc
	{
		get 
		{
			return _tc;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				tcFlag.isDirty = true;
				IsDirty = true;
			}
			_tc = value;
		}
	}

	public List<string> dp
	{
		get 
		{
			return _dp;
		}
		set 
		{
			// Only assignment marks dp; calling Add on the list returned by the getter leaves
			// dpFlag clear, so such a change reaches ToJsonLite only once dp is reassigned.
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				dpFlag.isDirty = true;
				IsDirty = true;
			}
			_dp = value;
		}
	}

	public long eub
	{
		get 
		{
			return _eub;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				eubFlag.isDirty = true;
				IsDirty = true;
			}
			_eub = value;
		}
	}

	public long eul
	{
		get 
		{
			return _eul;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				eulFlag.isDirty = true;
				IsDirty = true;
			}
			_eul = value;
		}
	}

	public List<StorageBuff> buffs
	{
		get 
		{
			return _buffs;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				IsDirty = true;
			}
			_buffs = value;
		}
	}

	#region DIRTY
	/// <summary>
	/// The getter ORs the object flag, every field flag and every nested item, returning at the
	/// first hit; the setter writes the object flag alone. So after pc is assigned, setting IsDirty
	/// = false still reads back true, because pcFlag is not touched by the setter.
	/// </summary>
	public override bool IsDirty
	{
		get
		{
			if(flag.isDirty) return true;
			if(pcFlag.isDirty) return true;
			if(pdFlag.isDirty) return true;
			// A null list is skipped, so a null prop or buffs never makes the object dirty.
			if(prop != null) for(int i = 0; i < prop.Count; i++) 
			{
				if(prop[i].IsDirty) return true;
			}
			if(sc != null && sc.IsDirty) return true;
			if(etcFlag.isDirty) return true;
			if(eutFlag.isDirty) return true;
			if(tpFlag.isDirty) return true;
			if(tcFlag.isDirty) return true;
			if(dpFlag.isDirty) return true;
			if(eubFlag.isDirty) return true;
			if(eulFlag.isDirty) return true;
			if(buffs != null) for(int i = 0; i < buffs.Count; i++) 
			{
				if(buffs[i].IsDirty) return true;
			}
			return false;
		}
		set
		{
			flag.isDirty = value;
		}
	}

	/// <summary>
	/// Unlike IsDirty, the setter pushes the value into every field flag and into each nested
	/// item's IsAutoDirty, so one assignment sets the auto-dirty state of the whole subtree.
	/// </summary>
	public override bool IsAutoDirty
	{
		get
		{
			if(flag.isAutoDirty) return true;
			if(pcFlag.isAutoDirty) return true;
			if(pdFlag.isAutoDirty) return true;
			if(prop != null) for(int i = 0; i < prop.Count; i++) 
			{
				if(prop[i].IsAutoDirty) return true;
			}
			if(sc != null && sc.IsAutoDirty) return true;
			if(etcFlag.isAutoDirty) return true;
			if(eutFlag.isAutoDirty) return true;
			if(tpFlag.isAutoDirty) return true;
			if(tcFlag.isAutoDirty) return true;
			if(dpFlag.isAutoDirty) return true;
			if(eubFlag.isAutoDirty) return true;
			if(eulFlag.isAutoDirty) return true;
			if(buffs != null) for(int i = 0; i < buffs.Count; i++) 
			{
				if(buffs[i].IsAutoDirty) return true;
			}
			return false;
		}
		set
		{
			flag.isAutoDirty = value;
			pcFlag.isAutoDirty = value;
			pdFlag.isAutoDirty = value;
			if(prop != null) for(int i = 0; i < prop.Count; i++) 
			{
				prop[i].IsAutoDirty = value;
			}
			if(sc != null)
			{
				sc.IsAutoDirty = value;
			}
			etcFlag.isAutoDirty = value;
			eutFlag.isAutoDirty = value;
			tpFlag.isAutoDirty = value;
			tcFlag.isAutoDirty = value;
			dpFlag.isAutoDirty = value;
			eubFlag.isAutoDirty = value;
			eulFlag.isAutoDirty = value;
			if(buffs != null) for(int i = 0; i < buffs.Count; i++) 
			{
				buffs[i].IsAutoDirty = value;
			}
		}
	}


	/// <summary>
	/// Forwards to the base, every field flag and every nested item in field order.
	/// CacheAndResetDirty walks the same set, so a new field must be added here, there, and to
	/// IsDirty, IsAutoDirty, ToJsonLite, ToJson and Parse.
	/// </summary>
	public override void MergeDirty()
	{
		base.MergeDirty();
		pcFlag.Merge();
		pdFlag.Merge();
		if(prop != null) for(int i = 0; i < prop.Count; i++) 
		{
			prop[i].MergeDirty();
		}
		if(sc != null)
		{
			sc.MergeDirty();
		}
		etcFlag.Merge();
		eutFlag.Merge();
		tpFlag.Merge();
		tcFlag.Merge();
		dpFlag.Merge();
		eubFlag.Merge();
		eulFlag.Merge();
		if(buffs != null) for(int i = 0; i < buffs.Count; i++) 
		{
			buffs[i].MergeDirty();
		}
	}

	/// <summary>
	/// Same traversal as MergeDirty, calling CacheAndReset on flags and CacheAndResetDirty on
	/// nested items instead.
	/// </summary>
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		pcFlag.CacheAndReset();
		pdFlag.CacheAndReset();
		if(prop != null) for(int i = 0; i < prop.Count; i++) 
		{
			prop[i].CacheAndResetDirty();
		}
		if(sc != null)
		{
			sc.CacheAndResetDirty();
		}
		etcFlag.CacheAndReset();
		eutFlag.CacheAndReset();
		tpFlag.CacheAndReset();
		tcFlag.CacheAndReset();
		dpFlag.CacheAndReset();
		eubFlag.CacheAndReset();
		eulFlag.CacheAndReset();
		if(buffs != null) for(int i = 0; i < buffs.Count; i++) 
		{
			buffs[i].CacheAndResetDirty();
		}
	}
	#endregion

	/// <summary>
	/// Writes into the caller's node N rather than returning one, using flat keys made of key, a
	/// dot and the field name. For key "user.cur" with only tc dirty, the sole entry added is
	/// N["user.cur.tc"] = tc.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N)
	{
		// A first-created object is written as the full ToJson tree under key itself. The flag is
		// then cleared so that later calls emit deltas.
		if(isFirstCreated) 
		{
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}

		if(pcFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "pc");
			N[nKey] = pc;
		}
		if(pdFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "pd");
			N[nKey] = pd;
		}
		// List elements are visited whether dirty or not, with the index in the key. For example,
		// the third prop gets "user.cur.prop.2", and each element decides what to write.
		if(prop != null) for(int i = 0; i < prop.Count; i++) 
		{
			string nKey = string.Format("{0}.{1}.{2}", key, "prop", i);
			prop[i].ToJsonLite(nKey, N);
		}
		if(sc != null)
		{
			string nKey = string.Format("{0}.{1}", key, "sc");
			sc.ToJsonLite(nKey, N);
		}
		if(etcFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "etc");
			N[nKey] = etc;
		}
		if(eutFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "eut");
			N[nKey] = eut;
		}
		if(tpFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "tp");
			N[nKey] = tp;
		}
		if(tcFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "tc");
			N[nKey] = tc;
		}
		// dp is sent whole as a fresh array because its flag only records that the list was
		// reassigned, not which entries changed. SimpleJSON's index -1 appends each item.
		if(dpFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "dp");
			N[nKey] = new JSONArray();
			for(int i = 0; i < dp.Count; i++) {
				N[nKey][-1] = dp[i];
			}
		}
		if(eubFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "eub");
			N[nKey] = eub;
		}
		if(eulFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "eul");
			N[nKey] = eul;
		}
		if(buffs != null) for(int i = 0; i < buffs.Count; i++) 
		{
			string nKey = string.Format("{0}.{1}.{2}", key, "buffs", i);
			buffs[i].ToJsonLite(nKey, N);
		}
	}

	/// <summary>
	/// Builds a full snapshot keyed by the short field names; a null sc or null list is left out,
	/// while an empty list becomes [].
	/// </summary>
	public JSONNode ToJson()
	{
		JSONObject N = new JSONObject();
		N["pc"] = pc;
		N["pd"] = pd;
		if(prop != null)
		{
			N["prop"] = new JSONArray();
			for(int i = 0; i < prop.Count; i++) 
			{
				N["prop"][-1] = prop[i].ToJson();
			}
		}
		if(sc != null)
		{
			N["sc"] = sc.ToJson();
		}
		N["etc"] = etc;
		N["eut"] = eut;
		N["tp"] = tp;
		N["tc"] = tc;
		if(dp != null)
		{
			N["dp"] = new JSONArray();
			for(int i = 0; i < dp.Count; i++) {
				N["dp"][-1] = dp[i];
			}
		}
		N["eub"] = eub;
		N["eul"] = eul;
		if(buffs != null)
		{
			N["buffs"] = new JSONArray();
			for(int i = 0; i < buffs.Count; i++) 
			{
				N["buffs"][-1] = buffs[i].ToJson();
			}
		}
		return N;
	}

	/// <summary>
	/// Builds the object through the parameterless constructor and writes backing fields directly,
	/// so the result has isFirstCreated false and no flag raised. A missing key leaves that field
	/// at its default.
	/// </summary>
	public static StorageCurrency Parse(JSONNode node)
	{
		StorageCurrency ins = new StorageCurrency();

		if(node["pc"] != null)
		{
			ins._pc = node["pc"].AsInt;
		}

		if(node["pd"] != null)
		{
			ins._pd = node["pd"].AsInt;
		}

		#region prop
		// When the key is present the default list is replaced; if the value is not an array,
		// AsArray yields null and the new list stays empty.
		if(node["prop"] != null)
		{
			ins._prop = new List<StorageProps>();
			var list = node["prop"].AsArray;
			if(list != null) for(int i = 0; i < list.Count; i++) 
			{
				// Null entries are skipped, so the parsed list can be shorter than the JSON array.
				if(list[i] == null) continue;
				// Adds through the getter, which returns the list just assigned to _prop, so no
				// dirty flag is touched.
				ins.prop.Add(StorageProps.Parse(list[i]));
			}
		}
		#endregion
		#region sc
		if(node["sc"] != null)
		{
			ins._sc = StorageSubCurrency.Parse(node["sc"]);
		}
		#endregion
		if(node["etc"] != null)
		{
			ins._etc = node["etc"].AsLong;
		}

		if(node["eut"] != null)
		{
			ins._eut = node["eut"].AsLong;
		}

		if(node["tp"] != null)
		{
			ins._tp = node["tp"].AsFloat;
		}

		if(node["tc"] != null)
		{
			ins._tc = node["tc"].AsInt;
		}

		#region dp
		if(node["dp"] != null)
		{
			ins._dp = new List<string>();
			var list = node["dp"].AsArray;
			if(list != null) for(int i = 0; i < list.Count; i++) 
			{
				if(list[i] == null) continue;
				// Value reads each entry as its string form.
				ins.dp.Add(list[i].Value);
			}
		}
		#endregion
		if(node["eub"] != null)
		{
			ins._eub = node["eub"].AsLong;
		}

		if(node["eul"] != null)
		{
			ins._eul = node["eul"].AsLong;
		}

		#region buffs
		if(node["buffs"] != null)
		{
			ins._buffs = new List<StorageBuff>();
			var list = node["buffs"].AsArray;
			if(list != null) for(int i = 0; i < list.Count; i++) 
			{
				if(list[i] == null) continue;
				ins.buffs.Add(StorageBuff.Parse(list[i]));
			}
		}
		#endregion

		return ins;
	}


}

/// <summary>
/// Daily-reward record made of one long timestamp and four int counters. Its dirty state is just
/// the object flag plus five field flags, with no nested items.
/// </summary>
public class StorageDailyBouns : StorageItem
{
	/// <summary>
	/// Same one-shot role as in StorageCurrency: true only via the bool constructor and cleared by
	/// the first ToJsonLite.
	/// </summary>
	protected bool isFirstCreated = false;

	private long _time = 0L;
	private int _rewardDay = 0;
	private int _currentDay = 0;
	private int _accumulated = 0;
	private int _claimAccumulated = 0;

	public StorageDailyBouns(){ }

	public StorageDailyBouns(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	protected StorageDirtyFlag timeFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag rewardDayFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag currentDayFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag accumulatedFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag claimAccumulatedFlag = new StorageDirtyFlag();

	public long time
	{
		get 
		{
			return _time;
		}
		set 
		{
			// Marks time only when both the instance and static switches are on; the other four
			// setters follow the same pattern.
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				timeFlag.isDirty = true;
				IsDirty = true;
			}
			_time = value;
		}
	}

	public int rewardDay
	{
		get 
		{
			return _rewardDay;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				rewardDayFlag.isDirty = true;
				IsDirty = true;
			}
			_rewardDay = value;
		}
	}

	public int currentDay
	{
		get 
		{
			return _currentDay;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				currentDayFlag.isDirty = true;
				IsDirty = true;
			}
			_currentDay = value;
		}
	}

	public int accumulated
	{
		get 
		{
			return _accumulated;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				accumulatedFlag.isDirty = true;
				IsDirty = true;
			}
			_accumulated = value;
		}
	}

	public int claimAccumulated
	{
		get 
		{
			return _claimAccumulated;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				claimAccumulatedFlag.isDirty = true;
				IsDirty = true;
			}
			_claimAccumulated = value;
		}
	}

	#region DIRTY
	/// <summary>
	/// ORs the object flag and the five field flags; the setter changes the object flag only.
	/// </summary>
	public override bool IsDirty
	{
		get
		{
			if(flag.isDirty) return true;
			if(timeFlag.isDirty) return true;
			if(rewardDayFlag.isDirty) return true;
			if(currentDayFlag.isDirty) return true;
			if(accumulatedFlag.isDirty) return true;
			if(claimAccumulatedFlag.isDirty) return true;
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
			if(flag.isAutoDirty) return true;
			if(timeFlag.isAutoDirty) return true;
			if(rewardDayFlag.isAutoDirty) return true;
			if(currentDayFlag.isAutoDirty) return true;
			if(accumulatedFlag.isAutoDirty) return true;
			if(claimAccumulatedFlag.isAutoDirty) return true;
			return false;
		}
		set
		{
			// Writes the same value into the object flag and all five field flags.
			flag.isAutoDirty = value;
			timeFlag.isAutoDirty = value;
			rewardDayFlag.isAutoDirty = value;
			currentDayFlag.isAutoDirty = value;
			accumulatedFlag.isAutoDirty = value;
			claimAccumulatedFlag.isAutoDirty = value;
		}
	}


	public override void MergeDirty()
	{
		base.MergeDirty();
		timeFlag.Merge();
		rewardDayFlag.Merge();
		currentDayFlag.Merge();
		accumulatedFlag.Merge();
		claimAccumulatedFlag.Merge();
	}

	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		timeFlag.CacheAndReset();
		rewardDayFlag.CacheAndReset();
		currentDayFlag.CacheAndReset();
		accumulatedFlag.CacheAndReset();
		claimAccumulatedFlag.CacheAndReset();
	}
	#endregion

	/// <summary>
	/// With key "daily" and only rewardDay changed, this adds just N["daily.rewardDay"]. A
	/// first-created object instead writes ToJson() under "daily" once.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated) 
		{
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}

		if(timeFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "time");
			N[nKey] = time;
		}
		if(rewardDayFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "rewardDay");
			N[nKey] = rewardDay;
		}
		if(currentDayFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "currentDay");
			N[nKey] = currentDay;
		}
		if(accumulatedFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "accumulated");
			N[nKey] = accumulated;
		}
		if(claimAccumulatedFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "claimAccumulated");
			N[nKey] = claimAccumulated;
		}
	}

	public JSONNode ToJson()
	{
		JSONObject N = new JSONObject();
		N["time"] = time;
		N["rewardDay"] = rewardDay;
		N["currentDay"] = currentDay;
		N["accumulated"] = accumulated;
		N["claimAccumulated"] = claimAccumulated;
		return N;
	}

	/// <summary>
	/// Any key missing from node keeps its zero default; present values go through SimpleJSON's
	/// AsLong and AsInt conversions and raise no flags.
	/// </summary>
	public static StorageDailyBouns Parse(JSONNode node)
	{
		StorageDailyBouns ins = new StorageDailyBouns();

		if(node["time"] != null)
		{
			ins._time = node["time"].AsLong;
		}

		if(node["rewardDay"] != null)
		{
			ins._rewardDay = node["rewardDay"].AsInt;
		}

		if(node["currentDay"] != null)
		{
			ins._currentDay = node["currentDay"].AsInt;
		}

		if(node["accumulated"] != null)
		{
			ins._accumulated = node["accumulated"].AsInt;
		}

		if(node["claimAccumulated"] != null)
		{
			ins._claimAccumulated = node["claimAccumulated"].AsInt;
		}

		return ins;
	}


}

/// <summary>
/// Record of one timestamp and a list of ints, each with its own flag; the list's flag is raised
/// only when the list is reassigned.
/// </summary>
public class StorageDailyEnergy : StorageItem
{
	protected bool isFirstCreated = false;

	private long _time = 0L;
	/// <summary>
	/// Starts empty, so ToJson writes [] until Parse or the setter replaces it.
	/// </summary>
	private List<int> _index = new List<int>();

	public StorageDailyEnergy(){ }

	public StorageDailyEnergy(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	protected StorageDirtyFlag timeFlag = new StorageDirtyFlag();

	protected StorageDirtyFlag indexFlag = new StorageDirtyFlag();

	public long time
	{
		get 
		{
			return _time;
		}
		set 
		{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				timeFlag.isDirty = true;
				IsDirty = true;
			}
			_time = value;
		}
	}

	public List<int> index
	{
		get 
		{
			return _index;
		}
		set 
		{
			// Adding to the returned list in place bypasses this setter and leaves indexFlag
			// clear.
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				indexFlag.isDirty = true;
				IsDirty = true;
			}
			_index = value;
		}
	}

	#region DIRTY
	/// <summary>
	/// True if the object flag or either field flag is raised.
	/// </summary>
	public override bool IsDirty
	{
		get
		{
			if(flag.isDirty) return true;
			if(timeFlag.isDirty) return true;
			if(indexFlag.isDirty) return true;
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
			if(flag.isAutoDirty) return true;
			if(timeFlag.isAutoDirty) return true;
			if(indexFlag.isAutoDirty) return true;
			return false;
		}
		set
		{
			flag.isAutoDirty = value;
			timeFlag.isAutoDirty = value;
			indexFlag.isAutoDirty = value;
		}
	}


	/// <summary>
	/// Forwards to the base, then to both field flags; CacheAndResetDirty below follows the same
	/// order.
	/// </summary>
	public override void MergeDirty()
	{
		base.MergeDirty();
		timeFlag.Merge();
		indexFlag.Merge();
	}

	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		timeFlag.CacheAndReset();
		indexFlag.CacheAndReset();
	}
	#endregion

	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated) 
		{
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}

		if(timeFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "time");
			N[nKey] = time;
		}
		// The whole list is resent as a new array, appended item by item with SimpleJSON's -1
		// index.
		if(indexFlag.isDirty)
		{
			string nKey = string.Format("{0}.{1}", key, "index");
			N[nKey] = new JSONArray();
			for(int i = 0; i < index.Count; i++) {
				N[nKey][-1] = index[i];
			}
		}
	}

	public JSONNode ToJson()
	{
		JSONObject N = new JSONObject();
		N["time"] = time;
		// A null list is omitted and an empty one is written as [].
		if(index != null)
		{
			N["index"] = new JSONArray();
			for(int i = 0; i < index.Count; i++) {
				N["index"][-1] = index[i];
			}
		}
		return N;
	}

	public static StorageDailyEnergy Parse(JSONNode node)
	{
		StorageDailyEnergy ins = new StorageDailyEnergy();

		if(node["time"] != null)
		{
			ins._time = node["time"].AsLong;
		}

		#region index
		// A present key replaces the default list; null entries are dropped and the rest are read
		// with AsInt.
		if(node["index"] != null)
		{
			ins._index = new List<int>();
			var list = node["index"].AsArray;
			if(list != null) for(int i = 0; i < list.Count; i++) {
				if(list[i] == null) continue;
				ins.index.Add(list[i].AsInt);
			}
		}
		#endregion

		return ins;
	}


}
