/*
 * Stores two int slots, a list of ints, a string-to-int map and two like values, each with a field
 * flag raised only when its property is assigned. IsDirty and IsAutoDirty combine those flags with
 * the base flag, and MergeDirty and CacheAndResetDirty step them all after the base. ToJsonLite
 * writes each flagged field under a dotted key and sends a flagged list or map as a whole. ToJson
 * writes everything, and Parse rebuilds a new object from it without raising flags.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
public class StorageAvatar : StorageItem
{
    /// <summary>
    /// Cleared on the first ToJsonLite call, which writes the full object once.
    /// </summary>
    protected bool isFirstCreated;

    private int _clothes;
    protected StorageDirtyFlag clothesFlag = new StorageDirtyFlag();
    /// <summary>
    /// The flag belongs to the property setter only, so Add or Remove on the existing list is not
    /// flagged; assign a list to have it written by ToJsonLite.
    /// </summary>
    private List<int> _adorns = new List<int>();
    protected StorageDirtyFlag adornsFlag = new StorageDirtyFlag();
    private int _hair;
    protected StorageDirtyFlag hairFlag = new StorageDirtyFlag();
    /// <summary>
    /// Same rule as adorns: only assigning a new dictionary raises ownedFlag, and editing entries
    /// in place is not seen by IsDirty.
    /// </summary>
    private Dictionary<string, int> _owned = new Dictionary<string, int>();
    protected StorageDirtyFlag ownedFlag = new StorageDirtyFlag();
    /// <summary>
    /// likeTS is an int and like is a long, and each is written and parsed with its matching width,
    /// AsInt or AsLong.
    /// </summary>
    private int _likeTS;
    private long _like;
    protected StorageDirtyFlag likeTSFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag likeFlag = new StorageDirtyFlag();

    public int clothes
    {
        get { return _clothes; }
        set
        {
            // Both IsDirtyActive and the static StorageDirtyFlag.isDirtyActive must hold;
            // otherwise the new value is stored but not flagged, so ToJsonLite skips it.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                clothesFlag.isDirty = true;
                IsDirty = true;
            }
            _clothes = value;
        }
    }
    public List<int> adorns
    {
        get { return _adorns; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                adornsFlag.isDirty = true;
                IsDirty = true;
            }
            _adorns = value;
        }
    }
    public int hair
    {
        get { return _hair; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                hairFlag.isDirty = true;
                IsDirty = true;
            }
            _hair = value;
        }
    }
    public Dictionary<string, int> owned
    {
        get { return _owned; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                ownedFlag.isDirty = true;
                IsDirty = true;
            }
            _owned = value;
        }
    }
    public int likeTS
    {
        get { return _likeTS; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                likeTSFlag.isDirty = true;
                IsDirty = true;
            }
            _likeTS = value;
        }
    }
    public long like
    {
        get { return _like; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                likeFlag.isDirty = true;
                IsDirty = true;
            }
            _like = value;
        }
    }

    /// <summary>
    /// Only flags are read; nothing inside the list or map is inspected.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;
            if (clothesFlag.isDirty) return true;
            if (adornsFlag.isDirty) return true;
            if (hairFlag.isDirty) return true;
            if (ownedFlag.isDirty) return true;
            if (likeTSFlag.isDirty) return true;
            if (likeFlag.isDirty) return true;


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
            if (clothesFlag.isAutoDirty) return true;
            if (adornsFlag.isAutoDirty) return true;
            if (hairFlag.isAutoDirty) return true;
            if (ownedFlag.isAutoDirty) return true;
            if (likeTSFlag.isAutoDirty) return true;
            if (likeFlag.isAutoDirty) return true;

            return false;
        }
        set
        {
            // One assignment sets the base flag and all six field flags alike.
            flag.isAutoDirty = value;
            clothesFlag.isAutoDirty = value;
            adornsFlag.isAutoDirty = value;
            hairFlag.isAutoDirty = value;
            ownedFlag.isAutoDirty = value;
            likeTSFlag.isAutoDirty = value;
            likeFlag.isAutoDirty = value;
        }
    }

    public StorageAvatar()
    {
    }

    public StorageAvatar(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
        clothesFlag.Merge();
        adornsFlag.Merge();
        hairFlag.Merge();
        ownedFlag.Merge();
        likeTSFlag.Merge();
        likeFlag.Merge();
    }

    /// <summary>
    /// Must mirror MergeDirty: each field flag added to the class belongs in both methods and in
    /// both dirty getters.
    /// </summary>
    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        clothesFlag.CacheAndReset();
        adornsFlag.CacheAndReset();
        hairFlag.CacheAndReset();
        ownedFlag.CacheAndReset();
        likeTSFlag.CacheAndReset();
        likeFlag.CacheAndReset();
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
            if (clothesFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "clothes");
                N[k] = this.clothes;
            }
            // The full array replaces the stored one, so adorns [4, 7] is written as
            // "avatar.adorns": [4, 7].
            if (adornsFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "adorns");
                N[k] = new JSONArray();
                for (int i = 0; i < adorns.Count; i++)
                {
                    N[k][-1] = this.adorns[i];
                }
            }
            if (hairFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "hair");
                N[k] = this.hair;
            }
            // Written as a whole object, so keys removed from the map since the last write are
            // absent from the new value.
            if (ownedFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "owned");
                N[k] = new JSONObject();
                foreach (var item in owned)
                {
                    N[k][item.Key] = item.Value;
                }
            }
            if (likeTSFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "likeTS");
                N[k] = this.likeTS;
            }
            if (likeFlag.isDirty)
            {
                var k = string.Format("{0}.{1}", key, "like");
                N[k] = this.like;
            }
        }
    }

    public JSONNode ToJson()
    {
        var jN = new JSONObject();


        jN["clothes"] = this.clothes;
        // Null collections are left out; Parse then keeps the default empty list or map for the
        // missing key.
        if (adorns != null)
        {
            jN["adorns"] = new JSONArray();
            for (int i = 0; i < adorns.Count; i++)
            {
                jN["adorns"][-1] = this.adorns[i];
            }
        }
        jN["hair"] = this.hair;
        if (owned != null)
        {
            jN["owned"] = new JSONObject();
            foreach (var item in owned)
            {
                jN["owned"][item.Key] = item.Value;
            }
        }
        jN["likeTS"] = this.likeTS;
        jN["like"] = this.like;

        return jN;
    }


    public static StorageAvatar Parse(JSONNode N)
    {
        var temp = new StorageAvatar();

        {
            if (N["clothes"] != null)
                temp._clothes = N["clothes"].AsInt;
        }
        {
            if (N["adorns"] != null)
            {
                // A present key always gives a fresh list; a non-array value leaves it empty, and
                // null elements are dropped.
                temp._adorns = new List<int>();
                var array = N["adorns"].AsArray;
                if (array != null)
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        if (array[i] != null)
                            temp.adorns.Add(array[i].AsInt);
                    }
                }
            }
        }
        {
            if (N["hair"] != null)
                temp._hair = N["hair"].AsInt;
        }
        {
            if (N["owned"] != null)
            {
                temp._owned = new Dictionary<string, int>();
                var obj = N["owned"];
                if (obj != null)
                {
                    foreach (var item in obj)
                    {
                        // Empty keys and null values are dropped; a SimpleJSON object holds each
                        // key once, so Add meets no duplicate.
                        if (!string.IsNullOrEmpty(item.Key) && item.Value != null)
                        {
                            temp.owned.Add(item.Key, item.Value.AsInt);
                        }
                    }
                }
            }
        }
        {
            if (N["likeTS"] != null)
                temp._likeTS = N["likeTS"].AsInt;
        }
        {
            // AsLong keeps like values beyond the int range; a missing key leaves 0.
            if (N["like"] != null)
                temp._like = N["like"].AsLong;
        }

        return temp;
    }
}
