/*
 * Holds one saved record of four values and tracks changes for each field. Each property setter
 * raises that field's StorageDirtyFlag and the inherited item flag, but only while both the
 * instance switch and the static switch are on. IsDirty and IsAutoDirty combine the item flag with
 * the four field flags. MergeDirty and CacheAndResetDirty call the base class and then each field
 * flag. ToJson writes all four values, ToJsonLite writes the whole record once for a new item and
 * otherwise only changed fields, and Parse rebuilds an item without raising any flag.
 */
using SimpleJSON;

public class PiggyBankItem : StorageItem
{
    protected StorageDirtyFlag instanceIdFlag = new StorageDirtyFlag();
    private string _instanceId;
    protected StorageDirtyFlag storedGemsFlag = new StorageDirtyFlag();
    private int _storedGems;
    protected StorageDirtyFlag buyTimesFlag = new StorageDirtyFlag();
    private int _buyTimes;
    protected StorageDirtyFlag unlockTimstampFlag = new StorageDirtyFlag();
    private long _unlockTimstamp;

    /// <summary>
    /// Set only by the bool constructor and cleared by the first ToJsonLite call, so a new item is
    /// written whole exactly once.
    /// </summary>
    protected bool isFirstCreated = false;

    public PiggyBankItem() { }
    
    public PiggyBankItem(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }
	
    public string instanceId
    {
        get
        {
            return _instanceId;
        }
        set
        {
            // If either switch is off, the value is still stored but no flag is raised, so the
            // change will not show in ToJsonLite output.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                instanceIdFlag.isDirty = true;
                IsDirty = true;
            }
            _instanceId = value;
        }
    }
    public int storedGems
    {
        get
        {
            return _storedGems;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                storedGemsFlag.isDirty = true;
                IsDirty = true;
            }
            _storedGems = value;
        }
    }
    public int buyTimes
    {
        get
        {
            return _buyTimes;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                buyTimesFlag.isDirty = true;
                IsDirty = true;
            }
            _buyTimes = value;
        }
    }
    public long unlockTimstamp
    {
        get
        {
            return _unlockTimstamp;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                unlockTimstampFlag.isDirty = true;
                IsDirty = true;
            }
            _unlockTimstamp = value;
        }
    }
    
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;
            if (instanceIdFlag.isDirty) return true;
            if (storedGemsFlag.isDirty) return true;
            if (buyTimesFlag.isDirty) return true;
            if (unlockTimstampFlag.isDirty) return true;
            return false;
        }
        // Assigning sets or clears only the item-level flag and leaves the four field flags as
        // they are, so after assigning false the getter still returns true while any field flag is
        // set.
        set
        {
            flag.isDirty = value;
        }
    }

	public override bool IsAutoDirty
	{
        get
		{
            if (flag.isAutoDirty) return true;
            if (instanceIdFlag.isAutoDirty) return true;
            if (storedGemsFlag.isAutoDirty) return true;
            if (buyTimesFlag.isAutoDirty) return true;
            if (unlockTimstampFlag.isAutoDirty) return true;
            return false;
		}
        set
		{
            flag.isAutoDirty = value;
            instanceIdFlag.isAutoDirty = value;
            storedGemsFlag.isAutoDirty = value;
            buyTimesFlag.isAutoDirty = value;
            unlockTimstampFlag.isAutoDirty = value;
		}
	}

    public override void MergeDirty()
    {
        base.MergeDirty();
        instanceIdFlag.Merge();
        storedGemsFlag.Merge();
        buyTimesFlag.Merge();
        unlockTimstampFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        instanceIdFlag.CacheAndReset();
        storedGemsFlag.CacheAndReset();
        buyTimesFlag.CacheAndReset();
        unlockTimstampFlag.CacheAndReset();
    }

    public void ToJsonLite(string key, JSONNode N)
    {
        // Example: an item built with new PiggyBankItem(true) writes the full object under key on
        // its first call; every later call takes the per-field branches below.
        if(isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }
        
        // Each changed field goes under a flat dotted key; for example, key "k" with storedGems
        // set to 30 gives N["k.storedGems"] = 30. If only the item-level flag is set, nothing is
        // written.
        if(instanceIdFlag.isDirty)
        {
            var thisK = string.Format("{0}.{1}", key, "instanceId");
            N[thisK] = instanceId;
        }
        
        if(storedGemsFlag.isDirty)
        {
            var thisK = string.Format("{0}.{1}", key, "storedGems");
            N[thisK] = storedGems;
        }
        
        if(buyTimesFlag.isDirty)
        {
            var thisK = string.Format("{0}.{1}", key, "buyTimes");
            N[thisK] = buyTimes;
        }
        
        if(unlockTimstampFlag.isDirty)
        {
            var thisK = string.Format("{0}.{1}", key, "unlockTimstamp");
            N[thisK] = unlockTimstamp;
        }
    }
	
    public JSONNode ToJson()
    {
        return new JSONObject
        {
            {"instanceId", instanceId},
            {"storedGems", storedGems},
            {"buyTimes", buyTimes},
            {"unlockTimstamp", unlockTimstamp},

        };
    }

    public static PiggyBankItem Parse(JSONNode N)
    {
        // Writes the private backing fields directly, skipping the setters, so a parsed item
        // starts with no flags raised; a missing key leaves that field at null or zero.
        var bf = new PiggyBankItem();
        if(N["instanceId"] != null)
            bf._instanceId = N["instanceId"].Value;
        if(N["storedGems"] != null)
            bf._storedGems = N["storedGems"].AsInt;
        if(N["buyTimes"] != null)
            bf._buyTimes = N["buyTimes"].AsInt;
        if(N["unlockTimstamp"] != null)
            bf._unlockTimstamp = N["unlockTimstamp"].AsLong;

        return bf;
    }
}
