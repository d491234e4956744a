/*
 * Holds a promotion-state record for persistence: a list of StoragePromotionItem children, a list
 * of strings and a long. Dirty flags track each change so that only modified parts need writing.
 * Property setters raise the flags, and the IsDirty and IsAutoDirty getters also take in the
 * children's flags. MergeDirty and CacheAndResetDirty run the base step and then pass it down to
 * every child and field flag. Parse rebuilds an instance from a full JSON object without raising
 * any flag, ToJson writes the full object, and ToJsonLite writes the full object once and after
 * that only the flagged fields, under dotted keys in a shared node.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

#region code common

public class StoragePromotion : StorageItem
{

    #region init
    /// <summary>
    /// When true, the next ToJsonLite writes the whole object instead of deltas; only the bool
    /// constructor sets it, and that first call clears it.
    /// </summary>
    protected bool isFirstCreated;
    public StoragePromotion()
    {
    }

    /// <summary>
    /// Pass true for an instance that has never been saved, so its first ToJsonLite writes a full
    /// snapshot under its key.
    /// </summary>
    public StoragePromotion(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    #endregion


    #region init field

    /// <summary>
    /// Starts as an empty list, so a new instance writes an empty array rather than leaving the key
    /// out.
    /// </summary>
    private List<StoragePromotionItem> _promotions = new List<StoragePromotionItem>();

    public List<StoragePromotionItem> promotions
    {
        get { return _promotions; }
        // Replacing the list raises only the object-level flag, since the list has no field flag
        // of its own; ToJsonLite still writes only what each item reports as changed. Adding to or
        // removing from the list returned by the getter raises no flag at all.
        set
        {
            // Both the instance switch and the static StorageDirtyFlag switch must be on;
            // otherwise the value is stored with no flag raised.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }

            _promotions = value;
        }
    }

    private List<string> _cur = new List<string>();
    protected StorageDirtyFlag curFlag = new StorageDirtyFlag();

    /// <summary>
    /// Only assigning a new list raises curFlag; changes made in place to the returned list are not
    /// tracked, so assign a list when it must be written by ToJsonLite.
    /// </summary>
    public List<string> cur
    {
        get { return _cur; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                curFlag.isDirty = true;
                IsDirty = true;
            }

            _cur = value;
        }
    }

    private long _lt;
    protected StorageDirtyFlag ltFlag = new StorageDirtyFlag();

    public long lt
    {
        get { return _lt; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                ltFlag.isDirty = true;
                IsDirty = true;
            }

            _lt = value;
        }
    }

    #endregion


    #region IsDirty
    /// <summary>
    /// True as soon as the own flag, any item in promotions, or either field flag is set. The
    /// setter touches only the own flag, so setting false leaves the children and field flags as
    /// they are.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
            {
                return true;
            }

            if (promotions != null)
            {
                for (int i = 0; i < promotions.Count; i++)
                {
                    if (promotions[i].IsDirty)
                    {
                        return true;
                    }
                }
            }

            if (curFlag.isDirty)
            {
                return true;
            }

            if (ltFlag.isDirty)
            {
                return true;
            }

            return false;
        }
        set { flag.isDirty = value; }
    }

    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty)
            {
                return true;
            }

            if (promotions != null)
            {
                for (int i = 0; i < promotions.Count; i++)
                {
                    if (promotions[i].IsAutoDirty)
                    {
                        return true;
                    }
                }
            }

            if (curFlag.isAutoDirty)
            {
                return true;
            }

            if (ltFlag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
        // Unlike the IsDirty setter, this pushes the value down to every current item and to both
        // field flags.
        set
        {
            flag.isAutoDirty = value;
            if (promotions != null)
            {
                for (int i = 0; i < promotions.Count; i++)
                {
                    promotions[i].IsAutoDirty = value;
                }
            }

            curFlag.isAutoDirty = value;
            ltFlag.isAutoDirty = value;
        }
    }

    #endregion
    
    
    #region dirty
    /// <summary>
    /// Runs the base merge, then the same step on each item and on both field flags, so one call
    /// covers the whole subtree.
    /// </summary>
    public override void MergeDirty()
    {
        base.MergeDirty();
        if (promotions != null)
        {
            for (int i = 0; i < promotions.Count; i++)
            {
                promotions[i].MergeDirty();
            }
        }

        curFlag.Merge();
        ltFlag.Merge();
    }

    /// <summary>
    /// Same traversal as MergeDirty, applied through CacheAndReset on each field flag and
    /// CacheAndResetDirty on each item.
    /// </summary>
    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        if (promotions != null)
        {
            for (int i = 0; i < promotions.Count; i++)
            {
                promotions[i].CacheAndResetDirty();
            }
        }

        curFlag.CacheAndReset();
        ltFlag.CacheAndReset();
    }
    #endregion

    #region json

    /// <summary>
    /// Writes into N as flat entries whose keys are dotted paths built from key. For example, with
    /// key "promo", a changed lt is written as N["promo.lt"], and a changed n in the third item as
    /// N["promo.promotions.2.n"].
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        // The first call on a freshly created instance writes the full ToJson under key and clears
        // the flag, so later calls take the delta path.
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        // Every item is visited whatever its state, and each decides which of its fields to write
        // under its indexed key.
        if (promotions != null)
        {
            for (int i = 0; i < promotions.Count; i++)
            {
                string keyChild = string.Format("{0}.{1}.{2}", key,"promotions",i);
                promotions[i].ToJsonLite(keyChild, N);
            }
        }

        if (curFlag.isDirty)
        {
            string curKey = string.Format("{0}.{1}", key, "cur");
            // The list is written whole as a new array that replaces any earlier entry under that
            // key; index -1 appends in SimpleJSON.
            N[curKey] = new JSONArray();
            for (int i = 0; i < cur.Count; i++)
            {
                N[curKey][-1] = cur[i];
            }
        }

        if (ltFlag.isDirty)
        {
            string ltKey = string.Format("{0}.{1}", key, "lt");
            N[ltKey] = lt;
        }
    }

    /// <summary>
    /// Writes promotions and cur only when their lists are non-null; lt is always present.
    /// </summary>
    public JSONNode ToJson()
    {
        JSONObject N = new JSONObject();

        if (promotions != null)
        {
            N["promotions"] = new JSONArray();
            for (int i = 0; i < promotions.Count; i++)
            {
                N["promotions"][-1] = promotions[i].ToJson();
            }
        }

        if (cur != null)
        {
            N["cur"] = new JSONArray();
            for (int i = 0; i < cur.Count; i++)
            {
                N["cur"][-1] = cur[i];
            }
        }

        N["lt"] = lt;

        return N;
    }

    /// <summary>
    /// Builds the instance with the plain constructor, so isFirstCreated is false and its first
    /// ToJsonLite writes deltas, not a snapshot.
    /// </summary>
    public static StoragePromotion Parse(JSONNode N)
    {
        StoragePromotion T = new StoragePromotion();

        // Values go into backing fields or into the list returned by the getter, never through a
        // setter, so parsing raises no dirty flag. A value that is not an array leaves an empty
        // list.
        if (N["promotions"] != null)
        {
            T._promotions = new List<StoragePromotionItem>();
            var tmpArr = N["promotions"].AsArray;
            if (tmpArr != null)
            {
                for (var i = 0; i < tmpArr.Count; ++i)
                {
                    if (tmpArr[i] != null)
                    {
                        T.promotions.Add(StoragePromotionItem.Parse(tmpArr[i]));
                    }
                }
            }
        }
        // Each element is stored as its string Value.
        if (N["cur"] != null)
        {
            T._cur = new List<string>();
            var tmpArr = N["cur"].AsArray;
            if (tmpArr != null)
            {
                for (var i = 0; i < tmpArr.Count; ++i)
                {
                    if (tmpArr[i] != null)
                    {
                        T.cur.Add(tmpArr[i].Value);
                    }
                }
            }
        }
        // When the key is absent, lt keeps its default of 0.
        if (N["lt"] != null)
        {
            T._lt = N["lt"].AsLong;
        }

        return T;
    }
    #endregion
}
#endregion
