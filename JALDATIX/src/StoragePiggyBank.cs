/*
 * Holds piggy-bank entries keyed by string and tracks their changes only through each
 * PiggyBankItem and the base flag. The dirty getters, the IsAutoDirty setter, MergeDirty and
 * CacheAndResetDirty iterate the dictionary. ToJsonLite writes a newly created bank whole once,
 * and afterwards lets each item write its own delta under a dotted path built from its key. ToJson
 * and Parse map the dictionary to and from a JSON object.
 */
using SimpleJSON;
using System.Collections.Generic;

public class StoragePiggyBank : StorageItem
{
    protected bool isFirstCreated;




    #region DirtyFlag

    /// <summary>
    /// Has no per-field flag; changes are seen only through the base flag and the items the
    /// dictionary contains.
    /// </summary>
    private Dictionary<string, PiggyBankItem> _piggyBankData = new Dictionary<string, PiggyBankItem>();

    #endregion


    #region CacheDirty

    public StoragePiggyBank()
    {

    }

    public StoragePiggyBank(bool firstCreate)
    {
        this.isFirstCreated = firstCreate;
    }

    #endregion



    #region Property

    public Dictionary<string, PiggyBankItem> piggyBankData
    {
        get { return _piggyBankData; }
        set
        {
            // Assigning a new dictionary raises only the base flag; adding or removing entries on
            // the returned dictionary bypasses this setter.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _piggyBankData = value;

        }
    }



    #endregion




    #region DirtyFlag

    /// <summary>
    /// True if the base flag or any item is dirty, stopping at the first dirty item.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;

            if (piggyBankData != null)
            {
                foreach (var item in piggyBankData)
                {
                    if (item.Value.IsDirty) return true;
                }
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
            if (flag.isAutoDirty) return true;

            if (piggyBankData != null)
            {
                foreach (var item in piggyBankData)
                {
                    if (item.Value.IsAutoDirty) return true;
                }
            }


            return false;

        }
        // Propagates to every item, so one assignment on the bank sets auto-dirty for all entries.
        set
        {
            flag.isAutoDirty = value;

            if (piggyBankData != null)
            {
                foreach (var item in piggyBankData)
                {
                    item.Value.IsAutoDirty = value;
                }
            }
        }
    }

    public override void MergeDirty()
    {

        base.MergeDirty();

        if (piggyBankData != null)
        {
            foreach (var item in piggyBankData)
            {
                item.Value.MergeDirty();
            }
        }


    }

    public override void CacheAndResetDirty()
    {

        base.CacheAndResetDirty();

        if (piggyBankData != null)
        {
            foreach (var item in piggyBankData)
            {
                item.Value.CacheAndResetDirty();
            }
        }

    }

    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }

        if (piggyBankData != null)
        {
            // With key "b" and an entry keyed "gold", the item writes under
            // "b.piggyBankData.gold". Only current entries are visited, so a removed entry adds
            // nothing to N.
            foreach (KeyValuePair<string, PiggyBankItem> pair in piggyBankData)
            {
                var piggyBankDataKey = string.Format("{0}.{1}.{2}", key, "piggyBankData", pair.Key);
                pair.Value.ToJsonLite(piggyBankDataKey, N);
            }
        }

    }

    #endregion

    public JSONNode ToJson()
    {
        var N = new JSONObject();

        if (piggyBankData != null)
        {
            // An empty dictionary is written as an empty object; a null one is left out.
            N["piggyBankData"] = new JSONObject();

            foreach (var item in piggyBankData)
            {
                N["piggyBankData"][item.Key] = item.Value.ToJson();
            }
        }

        return N;
    }

    public static StoragePiggyBank Parse(JSONNode N)
    {
        StoragePiggyBank ret = new StoragePiggyBank();

        if (N["piggyBankData"] != null)
        {
            // Replaces the default dictionary only when the key is present, and bypasses the
            // setter so no flag is raised.
            ret._piggyBankData = new Dictionary<string, PiggyBankItem>();
            foreach (KeyValuePair<string, JSONNode> pair in N["piggyBankData"])
            {
                // Entries with an empty key or a null value are skipped; the rest are parsed by
                // PiggyBankItem.Parse.
                if (!string.IsNullOrEmpty(pair.Key) && pair.Value != null)
                {
                    ret.piggyBankData.Add(pair.Key, PiggyBankItem.Parse(pair.Value));
                }

            }
        }

        return ret;
    }
}
