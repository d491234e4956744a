/*
 * Holds ten account and identity fields of a player record and tracks which of them changed, so
 * the record can be sent as JSON either whole or as only the changed fields. Each setter stores
 * its value. When dirty tracking is on for this instance and also globally through
 * StorageDirtyFlag, the setter also raises that field's own flag and the item flag inherited from
 * StorageItem. IsDirty and IsAutoDirty read as the OR of all eleven flags, and MergeDirty and
 * CacheAndResetDirty forward to the base and to each field flag. ToJsonLite uses the field flags
 * to choose what to write, ToJson writes everything, and Parse rebuilds an instance from a full
 * object without raising any flag.
 */
using System;
using SimpleJSON;
using UnityEngine;


public class StorageBasic : StorageItem
{
    /// <summary>
    /// Set only by the bool constructor. While it is true, the next ToJsonLite call writes the
    /// whole object under its key and then clears it, so at most one call per instance sends
    /// everything. Parse and the parameterless constructor leave it false.
    /// </summary>
    protected bool isFirstCreated = false;

    /// <summary>
    /// Parse writes these backing fields directly and bypasses the setters, so loading a record
    /// raises no flag.
    /// </summary>
    private System.String _custName;
    private System.String _fbId;
    private System.String _fbName;
    private System.String _fbEmail;
    private System.String _deviceId;
    private int _playerId;
    private System.String _appleName;
    private System.String _appleId;
    private int _inFriends;
    private int _outFriends;

    /// <summary>
    /// One flag per field lets ToJsonLite emit just the fields assigned since the flags were last
    /// reset. The inherited flag is separate and is raised alongside whichever of these is set.
    /// </summary>
    protected StorageDirtyFlag custNameFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag fbIdFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag fbNameFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag fbEmailFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag deviceIdFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag playerIdFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag appleNameFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag appleIdFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag inFriendsFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag outFriendsFlag = new StorageDirtyFlag();

    public StorageBasic()
        : base()
    {
    }

    /// <summary>
    /// Passing true makes the first ToJsonLite call send the full object instead of a
    /// field-by-field delta.
    /// </summary>
    public StorageBasic(bool firstCreate)
        : base()
    {
        isFirstCreated = firstCreate;
    }

    /// <summary>
    /// All ten properties share this shape: the getter returns the backing field and only the
    /// setter touches dirty tracking.
    /// </summary>
    public System.String custName
    {
        set
        {
            // Both the instance switch and the static switch must be on. If either is off, the
            // value is still stored but nothing is marked, so ToJsonLite never writes that change.
            // Assigning a value equal to the current one still marks the field.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                custNameFlag.isDirty = true;
                // This goes through the IsDirty override below, which sets the inherited flag, not
                // custNameFlag.
                IsDirty = true;
            }

            _custName = value;
        }

        get
        {
            return _custName;
        }
    }

    public System.String fbId
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                fbIdFlag.isDirty = true;
                IsDirty = true;
            }

            _fbId = value;
        }

        get
        {
            return _fbId;
        }
    }

    public System.String fbName
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                fbNameFlag.isDirty = true;
                IsDirty = true;
            }

            _fbName = value;
        }

        get
        {
            return _fbName;
        }
    }

    public System.String fbEmail
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                fbEmailFlag.isDirty = true;
                IsDirty = true;
            }

            _fbEmail = value;
        }

        get
        {
            return _fbEmail;
        }
    }

    public System.String deviceId
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                deviceIdFlag.isDirty = true;
                IsDirty = true;
            }

            _deviceId = value;
        }

        get
        {
            return _deviceId;
        }
    }

    /// <summary>
    /// Integer fields follow the same marking rule. Assigning 0 still marks the field.
    /// </summary>
    public int playerId
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                playerIdFlag.isDirty = true;
                IsDirty = true;
            }

            _playerId = value;
        }

        get
        {
            return _playerId;
        }
    }

    public System.String appleName
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                appleNameFlag.isDirty = true;
                IsDirty = true;
            }

            _appleName = value;
        }

        get
        {
            return _appleName;
        }
    }

    public System.String appleId
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                appleIdFlag.isDirty = true;
                IsDirty = true;
            }

            _appleId = value;
        }

        get
        {
            return _appleId;
        }
    }

    public int inFriends
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                inFriendsFlag.isDirty = true;
                IsDirty = true;
            }
            _inFriends = value;
        }

        get
        {
            return _inFriends;
        }
    }

    public int outFriends
    {
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                outFriendsFlag.isDirty = true;
                IsDirty = true;
            }
            _outFriends = value;
        }

        get
        {
            return _outFriends;
        }
    }

    /// <summary>
    /// Reading ORs the inherited flag with every field flag, but writing touches only the inherited
    /// flag. After IsDirty = false the getter still returns true while any field flag is raised.
    /// CacheAndResetDirty is the member that reaches every field flag.
    /// </summary>
    override public bool IsDirty
    {
        set
        {
            flag.isDirty = value;
        }

        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (custNameFlag.isDirty)
            {
                return true;
            }

            if (fbIdFlag.isDirty)
            {
                return true;
            }

            if (fbNameFlag.isDirty)
            {
                return true;
            }

            if (fbEmailFlag.isDirty)
            {
                return true;
            }

            if (deviceIdFlag.isDirty)
            {
                return true;
            }

            if (playerIdFlag.isDirty)
            {
                return true;
            }

            if (appleNameFlag.isDirty)
            {
                return true;
            }

            if (appleIdFlag.isDirty)
            {
                return true;
            }

            if (inFriendsFlag.isDirty)
            {
                return true;
            }

            if (outFriendsFlag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Writing copies one value onto the inherited flag and all ten field flags. Reading is true as
    /// soon as any of them holds true.
    /// </summary>
    override public bool IsAutoDirty
    {
        set
        {
            flag.isAutoDirty = value;
            custNameFlag.isAutoDirty = value;
            fbIdFlag.isAutoDirty = value;
            fbNameFlag.isAutoDirty = value;
            fbEmailFlag.isAutoDirty = value;
            deviceIdFlag.isAutoDirty = value;
            playerIdFlag.isAutoDirty = value;
            appleNameFlag.isAutoDirty = value;
            appleIdFlag.isAutoDirty = value;
            inFriendsFlag.isAutoDirty = value;
            outFriendsFlag.isAutoDirty = value;
        }

        get
        {
            if (flag.isAutoDirty)
            {
                return true;
            }

            if (custNameFlag.isAutoDirty)
            {
                return true;
            }

            if (fbIdFlag.isAutoDirty)
            {
                return true;
            }

            if (fbNameFlag.isAutoDirty)
            {
                return true;
            }

            if (fbEmailFlag.isAutoDirty)
            {
                return true;
            }

            if (deviceIdFlag.isAutoDirty)
            {
                return true;
            }

            if (playerIdFlag.isAutoDirty)
            {
                return true;
            }

            if (appleNameFlag.isAutoDirty)
            {
                return true;
            }

            if (appleIdFlag.isAutoDirty)
            {
                return true;
            }

            if (inFriendsFlag.isAutoDirty)
            {
                return true;
            }

            if (outFriendsFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Calls the base first, then each field flag in declaration order. A new field needs its flag
    /// added here, in CacheAndResetDirty, in both getters and the IsAutoDirty setter, and in all
    /// three JSON methods.
    /// </summary>
    override public void MergeDirty()
    {
        base.MergeDirty();
        custNameFlag.Merge();
        fbIdFlag.Merge();
        fbNameFlag.Merge();
        fbEmailFlag.Merge();
        deviceIdFlag.Merge();
        playerIdFlag.Merge();
        appleNameFlag.Merge();
        appleIdFlag.Merge();
        inFriendsFlag.Merge();
        outFriendsFlag.Merge();
    }

    /// <summary>
    /// Same fan-out as MergeDirty, calling CacheAndReset on each flag. ToJsonLite never clears a
    /// flag itself, so the same fields are written again on every call until something resets them.
    /// </summary>
    override public void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        custNameFlag.CacheAndReset();
        fbIdFlag.CacheAndReset();
        fbNameFlag.CacheAndReset();
        fbEmailFlag.CacheAndReset();
        deviceIdFlag.CacheAndReset();
        playerIdFlag.CacheAndReset();
        appleNameFlag.CacheAndReset();
        appleIdFlag.CacheAndReset();
        inFriendsFlag.CacheAndReset();
        outFriendsFlag.CacheAndReset();
    }

    /// <summary>
    /// Writes into N, an object owned by the caller, instead of returning a node. Keys are flat
    /// dotted paths. With key "basic" and only fbName and playerId marked, N gains "basic.fbName"
    /// and "basic.playerId" and nothing else. With no field marked, N is left untouched.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        // This branch ignores the field flags entirely and nests the ToJson object under key
        // itself.
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
        }
        else
        {

            // Each field is written only if its own flag is raised, in declaration order. The
            // inherited flag alone causes nothing to be written here.
            if (custNameFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "custName");
                N[childKey] = custName;
            }


            if (fbIdFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "fbId");
                N[childKey] = fbId;
            }


            if (fbNameFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "fbName");
                N[childKey] = fbName;
            }


            if (fbEmailFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "fbEmail");
                N[childKey] = fbEmail;
            }


            if (deviceIdFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "deviceId");
                N[childKey] = deviceId;
            }


            if (playerIdFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "playerId");
                N[childKey] = playerId;
            }


            if (appleNameFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "appleName");
                N[childKey] = appleName;
            }


            if (appleIdFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "appleId");
                N[childKey] = appleId;
            }


            if (inFriendsFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "inFriends");
                N[childKey] = inFriends;
            }


            if (outFriendsFlag.isDirty)
            {
                string childKey = string.Format("{0}.{1}", key, "outFriends");
                N[childKey] = outFriends;
            }

        }
    }
    /// <summary>
    /// Writes all ten fields whatever their flags, under the bare field names that Parse reads
    /// back.
    /// </summary>
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();


        N["custName"] = custName;
        N["fbId"] = fbId;
        N["fbName"] = fbName;
        N["fbEmail"] = fbEmail;
        N["deviceId"] = deviceId;
        N["playerId"] = playerId;
        N["appleName"] = appleName;
        N["appleId"] = appleId;
        N["inFriends"] = inFriends;
        N["outFriends"] = outFriends;

        return N;
    }

    /// <summary>
    /// Builds the instance with the parameterless constructor, so isFirstCreated is false and no
    /// setter runs. A key that reads as null is skipped and its field keeps its default: null for
    /// strings, 0 for ints.
    /// </summary>
    public static StorageBasic Parse(JSONNode N)
    {
        StorageBasic result = new StorageBasic();

        if (N["custName"] != null)
        {
            // The value goes to the backing field, not the property, so parsed values are not
            // marked as changed.
            result._custName = N["custName"].Value;
        }

        if (N["fbId"] != null)
        {
            result._fbId = N["fbId"].Value;
        }

        if (N["fbName"] != null)
        {
            result._fbName = N["fbName"].Value;
        }

        if (N["fbEmail"] != null)
        {
            result._fbEmail = N["fbEmail"].Value;
        }

        if (N["deviceId"] != null)
        {
            result._deviceId = N["deviceId"].Value;
        }

        if (N["playerId"] != null)
        {
            // Numeric fields are read with AsInt and string fields with Value.
            result._playerId = N["playerId"].AsInt;
        }

        if (N["appleName"] != null)
        {
            result._appleName = N["appleName"].Value;
        }

        if (N["appleId"] != null)
        {
            result._appleId = N["appleId"].Value;
        }

        if (N["inFriends"] != null)
        {
            result._inFriends = N["inFriends"].AsInt;
        }

        if (N["outFriends"] != null)
        {
            result._outFriends = N["outFriends"].AsInt;
        }

        return result;
    }
}
