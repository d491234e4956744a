/*
 * Persists a single int, liked, and records when it changes. ToJsonLite can then send just that
 * field under "key.liked", or the whole object on the first call after a firstCreate construction.
 */
using SimpleJSON;

public class StorageLikeUs : StorageItem
{
	protected bool isFirstCreated = false;
	private int _liked;

	protected StorageDirtyFlag likedFlag = new StorageDirtyFlag();

	public StorageLikeUs(){}
	public StorageLikeUs(bool firstCreate)
	{
		isFirstCreated = firstCreate;
	}

	public int liked{
		get{
			return _liked;
		}
		// Both the instance IsDirtyActive and the static StorageDirtyFlag.isDirtyActive must be on
		// for the change to be marked; the value is stored either way.
		set{
			if(IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				likedFlag.isDirty = true;
				IsDirty = true;
			}
			_liked = value;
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
			if(likedFlag.isDirty)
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
			if(likedFlag.isAutoDirty)
			{
				return true;
			}
			return false;
		}
		set
		{
			flag.isAutoDirty = value;
			likedFlag.isAutoDirty = value;
		}
	}
	/// <summary>
	/// Runs the base step first, then merges the single field flag.
	/// </summary>
	public override void MergeDirty()
	{
		base.MergeDirty();
		likedFlag.Merge();
	}
	public override void CacheAndResetDirty()
	{
		base.CacheAndResetDirty();
		likedFlag.CacheAndReset();
	}

	public void ToJsonLite(string key, JSONNode N)
	{
		if(isFirstCreated){
			isFirstCreated = false;
			N[key] = ToJson();
			return;
		}
		if(likedFlag.isDirty)
		{
			var subKey = string.Format("{0}.{1}", key, "liked");
			N[subKey] = liked;
		}
	}

	public JSONNode ToJson()
	{
		return new JSONObject{
			["liked"] = liked
		};
	}

	/// <summary>
	/// A missing liked key leaves the value at 0, and no flag is set.
	/// </summary>
	public static StorageLikeUs Parse(JSONNode N)
	{
		var value = new StorageLikeUs();
		if(N["liked"] != null)
		{
			value._liked = N["liked"].AsInt;
		}

		return value;
	}
}
