/*
 * Holds the save data for tasks, with each field stored in a private backing field paired with its
 * own dirty flag. A property setter marks its field flag and the item dirty only while both the
 * instance-level and the global dirty tracking are active. IsDirty and IsAutoDirty combine the
 * item flag with every field flag, and MergeDirty and CacheAndResetDirty pass each operation on to
 * every flag. ToJsonLite writes only dirty fields under dotted keys, or the whole object the first
 * time if the record was created with firstCreate; ToJson writes everything, and Parse rebuilds a
 * record from that JSON.
 */
using System.Collections.Generic;
using SimpleJSON;

public class StorageTask : StorageItem
{
	/// <summary>
	/// Set by the firstCreate constructor and cleared by the first ToJsonLite call, so a new record
	/// is written whole exactly once.
	/// </summary>
	protected bool isFirstCreated;
	private long           _taskLastRefresh;
	protected StorageDirtyFlag taskLastRefreshFlag = new StorageDirtyFlag();
	private List<int>      _taskId = new List<int>();
	protected StorageDirtyFlag taskIdFlag = new StorageDirtyFlag();
	private List<int>      _taskProgress = new List<int>();
	protected StorageDirtyFlag taskProgressFlag = new StorageDirtyFlag();
	private List<int>      _tastReceived = new List<int>();
	protected StorageDirtyFlag tastReceivedFlag = new StorageDirtyFlag();
	private int            _currentTaskRead;
	protected StorageDirtyFlag currentTaskReadFlag = new StorageDirtyFlag();
	private int            _bonusFlag;
	protected StorageDirtyFlag bonusFlagFlag = new StorageDirtyFlag();
	private int            _lasLvTime;
	protected StorageDirtyFlag lasLvTimeFlag = new StorageDirtyFlag();

	/// <summary>
	/// The parameterless constructor leaves isFirstCreated false; Parse uses it, so loaded records
	/// take the field-by-field path in ToJsonLite.
	/// </summary>
	public StorageTask() : base(){}
	public StorageTask(bool firstCreate) : this()
	{
		isFirstCreated = firstCreate;
	}
	public long taskLastRefresh
	{
		get
		{
			return _taskLastRefresh;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				taskLastRefreshFlag.isDirty = true;
				IsDirty = true;   
			}
			_taskLastRefresh = value;
		}
	}
	/// <summary>
	/// Only replacing the list marks it dirty; Add or Remove on the returned list changes data
	/// without raising taskIdFlag. The same holds for taskProgress and tastReceived.
	/// </summary>
	public List<int> taskId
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
	public List<int> taskProgress
	{
		get
		{
			return _taskProgress;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				taskProgressFlag.isDirty = true;
				IsDirty = true;   
			}
			_taskProgress = value;
		}
	}
	public List<int> tastReceived
	{
		get
		{
			return _tastReceived;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				tastReceivedFlag.isDirty = true;
				IsDirty = true;   
			}
			_tastReceived = value;
		}
	}
	public int currentTaskRead
	{
		get
		{
			return _currentTaskRead;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				currentTaskReadFlag.isDirty = true;
				IsDirty = true;   
			}
			_currentTaskRead = value;
		}
	}
	public int bonusFlag
	{
		get
		{
			return _bonusFlag;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				bonusFlagFlag.isDirty = true;
				IsDirty = true;   
			}
			_bonusFlag = value;
		}
	}
	public int lasLvTime
	{
		get
		{
			return _lasLvTime;
		}

		set
		{
			if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
			{
				lasLvTimeFlag.isDirty = true;
				IsDirty = true;   
			}
			_lasLvTime = value;
		}
	}

    /// <summary>
    /// True if the item flag or any field flag is dirty; a new field needs its own check here.
    /// </summary>
    public override bool IsDirty {
        get {
                if (flag.isDirty)
                {
                    return true;
                }
				if(taskLastRefreshFlag.isDirty)
                {
                    return true;
                }
				if(taskIdFlag.isDirty)
                {
                    return true;
                }
				if(taskProgressFlag.isDirty)
                {
                    return true;
                }
				if(tastReceivedFlag.isDirty)
                {
                    return true;
                }
				if(currentTaskReadFlag.isDirty)
                {
                    return true;
                }
				if(bonusFlagFlag.isDirty)
                {
                    return true;
                }
				if(lasLvTimeFlag.isDirty)
                {
                    return true;
                }

                return false;
            }
        // Setting writes only the item's own flag and leaves the field flags as they are, so
        // setting false can still read back true.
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
				if(taskLastRefreshFlag.isAutoDirty)
                {
                    return true;
                }
				if(taskIdFlag.isAutoDirty)
                {
                    return true;
                }
				if(taskProgressFlag.isAutoDirty)
                {
                    return true;
                }
				if(tastReceivedFlag.isAutoDirty)
                {
                    return true;
                }
				if(currentTaskReadFlag.isAutoDirty)
                {
                    return true;
                }
				if(bonusFlagFlag.isAutoDirty)
                {
                    return true;
                }
				if(lasLvTimeFlag.isAutoDirty)
                {
                    return true;
                }

                return false;
            }
        // Unlike IsDirty, the setter pushes the value down to every field flag as well as the item
        // flag.
        set {
            
                flag.isAutoDirty = value;
                taskLastRefreshFlag.isAutoDirty = value;
            
                taskIdFlag.isAutoDirty = value;
            
                taskProgressFlag.isAutoDirty = value;
            
                tastReceivedFlag.isAutoDirty = value;
            
                currentTaskReadFlag.isAutoDirty = value;
            
                bonusFlagFlag.isAutoDirty = value;
            
                lasLvTimeFlag.isAutoDirty = value;
            
            }
    }

    /// <summary>
    /// Runs Merge on the base flags first and then on each field flag; a new field needs a line
    /// here and in CacheAndResetDirty.
    /// </summary>
    public override void MergeDirty() {

		base.MergeDirty();
		taskLastRefreshFlag.Merge();
            
		taskIdFlag.Merge();
            
		taskProgressFlag.Merge();
            
		tastReceivedFlag.Merge();
            
		currentTaskReadFlag.Merge();
            
		bonusFlagFlag.Merge();
            
		lasLvTimeFlag.Merge();
            
    }

    public override void CacheAndResetDirty()
    {
		
		base.CacheAndResetDirty();
		taskLastRefreshFlag.CacheAndReset();
            
		taskIdFlag.CacheAndReset();
            
		taskProgressFlag.CacheAndReset();
            
		tastReceivedFlag.CacheAndReset();
            
		currentTaskReadFlag.CacheAndReset();
            
		bonusFlagFlag.CacheAndReset();
            
		lasLvTimeFlag.CacheAndReset();
            
    }

    /// <summary>
    /// Writes changes into N under flat keys made of key plus "." plus the field name: with key
    /// "task", a dirty taskId goes to "task.taskId".
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
		if (isFirstCreated)
		{
			isFirstCreated = false;
			// The first write after creation sends the whole object under key and skips the
			// per-field deltas.
			N[key] = this.ToJson();
			return;
		}

		if(taskLastRefreshFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "taskLastRefresh");
			N[subkey] = taskLastRefresh;
		}
		if(taskIdFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "taskId");
			// A dirty list is always sent whole: a fresh array is made, and index -1 in SimpleJSON
			// appends each element.
			N[subkey] = new JSONArray();
			for (int i = 0; i<taskId.Count; ++i )
			{
				N [subkey] [-1] = taskId[i];
			}
		}
		if(taskProgressFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "taskProgress");
			N[subkey] = new JSONArray();
			for (int i = 0; i<taskProgress.Count; ++i )
			{
				N [subkey] [-1] = taskProgress[i];
			}
		}
		if(tastReceivedFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "tastReceived");
			N[subkey] = new JSONArray();
			for (int i = 0; i<tastReceived.Count; ++i )
			{
				N [subkey] [-1] = tastReceived[i];
			}
		}
		if(currentTaskReadFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "currentTaskRead");
			N[subkey] = currentTaskRead;
		}
		if(bonusFlagFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "bonusFlag");
			N[subkey] = bonusFlag;
		}
		if(lasLvTimeFlag.isDirty)
		{
			string subkey = string.Format("{0}.{1}",key, "lasLvTime");
			N[subkey] = lasLvTime;
		}
    }

    /// <summary>
    /// Writes every field: scalars always, and lists only when not null, each as an array of its
    /// elements.
    /// </summary>
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();
		
			N["taskLastRefresh"] = taskLastRefresh;
		
        	if(taskId != null)
		    {
		        N["taskId"] = new JSONArray();
		        for(int i = 0; i< taskId.Count; ++i)
		        {
		            N["taskId"][-1] = taskId[i];
		        }
		    }
        	if(taskProgress != null)
		    {
		        N["taskProgress"] = new JSONArray();
		        for(int i = 0; i< taskProgress.Count; ++i)
		        {
		            N["taskProgress"][-1] = taskProgress[i];
		        }
		    }
        	if(tastReceived != null)
		    {
		        N["tastReceived"] = new JSONArray();
		        for(int i = 0; i< tastReceived.Count; ++i)
		        {
		            N["tastReceived"][-1] = tastReceived[i];
		        }
		    }
			N["currentTaskRead"] = currentTaskRead;
			N["bonusFlag"] = bonusFlag;
			N["lasLvTime"] = lasLvTime;
		
        return N;
    }

    /// <summary>
    /// Builds a record from ToJson output, writing backing fields directly so that loading raises
    /// no dirty flags.
    /// </summary>
    public static StorageTask Parse(JSONNode N)
    {
        StorageTask item = new StorageTask();
        // A missing key reads as a node that compares equal to null in SimpleJSON, so absent
        // fields keep their defaults: empty lists and zeros.
        if(N["taskLastRefresh"] != null)
        {
            item._taskLastRefresh = N["taskLastRefresh"].AsLong;
        }
        if(N["taskId"] != null)
        {
            item._taskId = new List<int>();
            // A value that is not an array gives null from AsArray and leaves an empty list; null
            // elements are skipped, so indexes can shift.
            JSONArray array = N["taskId"].AsArray;
            if(array != null)
            {
                for(int i = 0; i < array.Count; ++i)
                {
                    if(array[i] != null)
                    {
                    item.taskId.Add(array[i].AsInt);
                    }
                }   
            }
        }
        if(N["taskProgress"] != null)
        {
            item._taskProgress = new List<int>();
            JSONArray array = N["taskProgress"].AsArray;
            if(array != null)
            {
                for(int i = 0; i < array.Count; ++i)
                {
                    if(array[i] != null)
                    {
                    item.taskProgress.Add(array[i].AsInt);
                    }
                }   
            }
        }
        if(N["tastReceived"] != null)
        {
            item._tastReceived = new List<int>();
            JSONArray array = N["tastReceived"].AsArray;
            if(array != null)
            {
                for(int i = 0; i < array.Count; ++i)
                {
                    if(array[i] != null)
                    {
                    item.tastReceived.Add(array[i].AsInt);
                    }
                }   
            }
        }
        if(N["currentTaskRead"] != null)
        {
            item._currentTaskRead = N["currentTaskRead"].AsInt;
        }
        if(N["bonusFlag"] != null)
        {
            item._bonusFlag = N["bonusFlag"].AsInt;
        }
        if(N["lasLvTime"] != null)
        {
            item._lasLvTime = N["lasLvTime"].AsInt;
        }

        return item;
    }

}
