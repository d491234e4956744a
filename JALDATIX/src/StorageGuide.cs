/*
 * Persists an ordered list of ints for the guide and marks it dirty when the list is replaced.
 * ToJson and ToJsonLite emit it as a JSON array, and Parse reads it back.
 */
using System.Collections.Generic;
using SimpleJSON;

public class StorageGuide : StorageItem
{
	protected bool isFirstCreated = false;
	private List<int> _steps = new List<int>();

	protected StorageDirtyFlag stepsFlag = new StorageDirtyFlag();

	public StorageGuide(){}
	public StorageGuide(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	/// <summary>
	/// Only assigning a new list sets stepsFlag; calling Add or Remove on the returned list changes
	/// the data without marking it.
	/// </summary>
	public List<int> steps{
		get{
			return _steps;
		}
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				stepsFlag.isDirty = true;
				IsDirty = true;
			}
			_steps = value;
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
			if(stepsFlag.isDirty)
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
			if(stepsFlag.isAutoDirty)
			{
				return true;
			}
			return false;
		}
		set
		{
			flag.isAutoDirty = value;
			stepsFlag.isAutoDirty = value;
		}
	}
	public override void MergeDirty()
	{
		base.MergeDirty();
		stepsFlag.Merge();
	}
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		stepsFlag.CacheAndReset();
	}

	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated){
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}
		// The whole array is rewritten under "key.steps". Index -1 in SimpleJSON appends, so steps
		// [3, 5] become a two-element array in the same order.
		if(stepsFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "steps");
			N[subKey] = new JSONArray();
			for(int i = 0; i < steps.Count; i++)
			{
				N[subKey][-1] = steps[i];
			}
		}
	}

	public JSONNode ToJson()
	{
		var N = new JSONObject();
		if(steps != null)
		{
			N["steps"] = new JSONArray();
			for(int i = 0; i < steps.Count; i++)
			{
				N["steps"][-1] = steps[i];
			}
		}
		return N;
	}

	/// <summary>
	/// Null entries are skipped, and a steps value that is not an array yields an empty list. An
	/// absent key keeps the empty list from the field initializer.
	/// </summary>
	public static StorageGuide Parse(JSONNode N)
	{
		var value = new StorageGuide();
		if(N["steps"] != null)
		{
			value._steps = new List<int>();
			JSONArray V = N["steps"].AsArray;
			if(V != null)
			{
				for(int i = 0; i < V.Count; i++)
				{
					if(V[i] == null)
					{
						continue;
					}
					value.steps.Add(V[i].AsInt);
				}
			}
		}

		return value;
	}
}
