/*
 * Groups six child storage objects, each created up front, and forwards dirty tracking and
 * serialization to them. IsDirty and IsAutoDirty combine this object's own flag with the
 * children's. MergeDirty, CacheAndResetDirty and the IsAutoDirty setter pass each call down to
 * every non-null child. ToJsonLite hands each child a dotted key prefix so the children write
 * their own changes, while ToJson nests each child's full JSON under its name. Parse builds a
 * fresh object and replaces a default child only when its key is present.
 */
using SimpleJSON;
using UnityEngine;
public class StorageActivity : StorageItem
{
    /// <summary>
    /// Cleared by the first ToJsonLite call, so only that call writes the whole object.
    /// </summary>
    protected bool isFirstCreated;

    /// <summary>
    /// Each child starts as a new instance, so a fresh or parsed object has no null children unless
    /// a setter assigns null.
    /// </summary>
    private StorageDailyEnergy _energy = new StorageDailyEnergy();
    private StorageWorldChef _worldChef = new StorageWorldChef();
    private StorageEnergyBuff _energyBuff = new StorageEnergyBuff();
    private StorageBonusLevel _bonusLevel = new StorageBonusLevel();
    private StorageChallenge _challenge = new StorageChallenge();
    private StorageReferral _referral = new StorageReferral();

    public StorageDailyEnergy energy
    {
        get { return _energy; }
        set
        {
            // Replacing a child raises only this object's own flag, not a per-child one.
            // ToJsonLite never reads that flag, so what it writes for the new child depends on the
            // child's own state, for example the whole child only if it was built with firstCreate
            // true.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _energy = value;
        }
    }
    public StorageWorldChef worldChef
    {
        get { return _worldChef; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _worldChef = value;
        }
    }
    public StorageEnergyBuff energyBuff
    {
        get { return _energyBuff; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _energyBuff = value;
        }
    }
    public StorageBonusLevel bonusLevel
    {
        get { return _bonusLevel; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _bonusLevel = value;
        }
    }
    public StorageChallenge challenge
    {
        get { return _challenge; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _challenge = value;
        }
    }
    public StorageReferral referral
    {
        get { return _referral; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _referral = value;
        }
    }
    /// <summary>
    /// Reads each child's IsDirty, so a field changed inside a child marks this object dirty
    /// without any setter here running; null children are skipped.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;
            if (energy != null && energy.IsDirty) return true;
            if (worldChef != null && worldChef.IsDirty) return true;
            if (energyBuff != null && energyBuff.IsDirty) return true;
            if (bonusLevel != null && bonusLevel.IsDirty) return true;
            if (challenge != null && challenge.IsDirty) return true;
            if (referral != null && referral.IsDirty) return true;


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
            if (flag.isAutoDirty) return true;
            if (energy != null && energy.IsAutoDirty) return true;
            if (worldChef != null && worldChef.IsAutoDirty) return true;
            if (energyBuff != null && energyBuff.IsAutoDirty) return true;
            if (bonusLevel != null && bonusLevel.IsAutoDirty) return true;
            if (challenge != null && challenge.IsAutoDirty) return true;
            if (referral != null && referral.IsAutoDirty) return true;

            return false;
        }
        set
        {
            // Sets the same value on the own flag and on every non-null child, so one assignment
            // raises or clears auto-dirty across the whole subtree.
            flag.isAutoDirty = value;

            if (energy != null)
                energy.IsAutoDirty = value;

            if (worldChef != null)
                worldChef.IsAutoDirty = value;

            if (energyBuff != null)
                energyBuff.IsAutoDirty = value;

            if (bonusLevel != null)
                bonusLevel.IsAutoDirty = value;
            
            if (challenge != null)
                challenge.IsAutoDirty = value;
            if (referral != null)
                referral.IsAutoDirty = value;

        }
    }

    public StorageActivity()
    {
    }

    public StorageActivity(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    /// <summary>
    /// The base step runs first, then each non-null child. A new child property must be added here,
    /// in CacheAndResetDirty and in both IsDirty and IsAutoDirty, or its changes are missed.
    /// </summary>
    public override void MergeDirty()
    {
        base.MergeDirty();

        if (energy != null) energy.MergeDirty();
        if (worldChef != null) worldChef.MergeDirty();
        if (energyBuff != null) energyBuff.MergeDirty();
        if (bonusLevel != null) bonusLevel.MergeDirty();
        if (challenge != null) challenge.MergeDirty();
        if (referral != null) referral.MergeDirty();

    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();

        if (energy != null) energy.CacheAndResetDirty();
        if (worldChef != null) worldChef.CacheAndResetDirty();
        if (energyBuff != null) energyBuff.CacheAndResetDirty();
        if (bonusLevel != null) bonusLevel.CacheAndResetDirty();
        if (challenge != null) challenge.CacheAndResetDirty();
        if (referral != null) referral.CacheAndResetDirty();
        
    }

    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
        }
        else
        {
            if (energy != null)
            {
                // With key "activity", the energy child receives the prefix "activity.energy" and
                // adds its own field names to it, so every change lands as a flat dotted key in
                // the same node N.
                var k = string.Format("{0}.{1}", key, "energy");
                energy.ToJsonLite(k, N);
            }
            if (worldChef != null)
            {
                var k = string.Format("{0}.{1}", key, "worldChef");
                worldChef.ToJsonLite(k, N);
            }
            if (energyBuff != null)
            {
                var k = string.Format("{0}.{1}", key, "energyBuff");
                energyBuff.ToJsonLite(k, N);
            }
            if (bonusLevel != null)
            {
                var k = string.Format("{0}.{1}", key, "bonusLevel");
                bonusLevel.ToJsonLite(k, N);
            }
            if (challenge != null)
            {
                var k = string.Format("{0}.{1}", key, "challenge");
                challenge.ToJsonLite(k, N);
            }
            if (referral != null)
            {
                var k = string.Format("{0}.{1}", key, "referral");
                referral.ToJsonLite(k, N);
            }
        }
    }

    /// <summary>
    /// A null child is left out, so its key is absent and Parse keeps the default new instance for
    /// it.
    /// </summary>
    public JSONNode ToJson()
    {
        var jN = new JSONObject();


        if (energy != null)
        {
            jN["energy"] = energy.ToJson();
        }
        if (worldChef != null)
        {
            jN["worldChef"] = worldChef.ToJson();
        }
        if (energyBuff != null)
        {
            jN["energyBuff"] = energyBuff.ToJson();
        }
        if (bonusLevel != null)
        {
            jN["bonusLevel"] = bonusLevel.ToJson();
        }
        if (challenge != null)
        {
            jN["challenge"] = challenge.ToJson();
        }
        if (referral != null)
        {
            jN["referral"] = referral.ToJson();
        }


        return jN;
    }


    public static StorageActivity Parse(JSONNode N)
    {
        // The children's Parse results are stored in the private fields, so no flag is raised
        // while loading.
        var temp = new StorageActivity();

        {
            // A missing key keeps the default child from the field initializer rather than null.
            if (N["energy"] != null)
                temp._energy = StorageDailyEnergy.Parse(N["energy"]);
        }
        {
            if (N["worldChef"] != null)
                temp._worldChef = StorageWorldChef.Parse(N["worldChef"]);
        }
        {
            if (N["energyBuff"] != null)
                temp._energyBuff = StorageEnergyBuff.Parse(N["energyBuff"]);
        }
        {
            if (N["bonusLevel"] != null)
                temp._bonusLevel = StorageBonusLevel.Parse(N["bonusLevel"]);
        }
        {
            if (N["challenge"] != null)
                temp._challenge = StorageChallenge.Parse(N["challenge"]);
        }
        {
            if (N["referral"] != null)
                temp._referral = StorageReferral.Parse(N["referral"]);
        }


        return temp;
    }
}
