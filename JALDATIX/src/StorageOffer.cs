/*
 * Groups a starter offer and a list of festival offers into one saved record. With no scalar
 * fields of its own, it tracks changes only through those children and its base flag. The dirty
 * getters, the IsAutoDirty setter, MergeDirty and CacheAndResetDirty each guard the starter
 * against null and walk the festival list. ToJsonLite writes a newly created record whole once,
 * then delegates deltas to each child under dotted keys. ToJson and Parse convert the full record
 * to and from JSON.
 */
using SimpleJSON;
using System.Collections.Generic;

public class StorageOffer : StorageItem
{
    protected bool isFirstCreated;




    #region DirtyFlag

    /// <summary>
    /// Starts as a new starter offer, so a record built by either constructor has one unless null
    /// is assigned through the setter.
    /// </summary>
    private StorageStarterOffer _starter = new StorageStarterOffer();
    private List<StorageFestivalOffer> _festivalOffers = new List<StorageFestivalOffer>();

    #endregion


    #region CacheDirty

    public StorageOffer()
    {

    }

    public StorageOffer(bool firstCreate)
    {
        this.isFirstCreated = firstCreate;
    }

    #endregion



    #region Property

    public StorageStarterOffer starter
    {
        get { return _starter; }
        set
        {
            // Replacing the starter or the festival list raises only the base flag. ToJsonLite
            // does not read that flag, so what is written for the new child comes from its own
            // ToJsonLite.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _starter = value;

        }
    }

    public List<StorageFestivalOffer> festivalOffers
    {
        get { return _festivalOffers; }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _festivalOffers = value;

        }
    }



    #endregion




    #region DirtyFlag

    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;

            // The null check lets the starter be absent without stopping the dirty scan.
            if (starter != null && starter.IsDirty) return true;

            if (festivalOffers != null)
            {
                for (int i = 0; i < festivalOffers.Count; i++)
                {
                    if (festivalOffers[i].IsDirty) return true;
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

            if (starter != null && starter.IsAutoDirty) return true;

            if (festivalOffers != null)
            {
                for (int i = 0; i < festivalOffers.Count; i++)
                {
                    if (festivalOffers[i].IsAutoDirty) return true;
                }
            }


            return false;

        }
        // Pushes the value down to the starter and every festival offer, so the whole subtree
        // shares it.
        set
        {
            flag.isAutoDirty = value;

            if (starter != null) starter.IsAutoDirty = value;

            if (festivalOffers != null)
            {
                for (int i = 0; i < festivalOffers.Count; i++)
                {
                    festivalOffers[i].IsAutoDirty = value;
                }
            }
        }
    }

    public override void MergeDirty()
    {

        base.MergeDirty();

        if (starter != null) starter.MergeDirty();

        if (festivalOffers != null)
        {
            for (int i = 0; i < festivalOffers.Count; i++)
            {
                festivalOffers[i].MergeDirty();
            }
        }


    }

    public override void CacheAndResetDirty()
    {

        base.CacheAndResetDirty();

        if (starter != null) starter.CacheAndResetDirty();

        if (festivalOffers != null)
        {
            for (int i = 0; i < festivalOffers.Count; i++)
            {
                festivalOffers[i].CacheAndResetDirty();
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

        // With key "o", the starter writes under "o.starter" and the first festival offer under
        // "o.festivalOffers.0".
        if (starter != null)
        {
            var starterKey = string.Format("{0}.{1}", key, "starter");
            starter.ToJsonLite(starterKey, N);
        }

        if (festivalOffers != null)
        {
            for (int i = 0; i < festivalOffers.Count; i++)
            {
                var festivalOffersKey = string.Format("{0}.{1}.{2}", key, "festivalOffers", i);
                festivalOffers[i].ToJsonLite(festivalOffersKey, N);
            }
        }

    }

    #endregion

    public JSONNode ToJson()
    {
        var N = new JSONObject();

        // A null starter or null list is omitted from the full object rather than written as null.
        if (starter != null)
        {
            N["starter"] = starter.ToJson();
        }

        if (festivalOffers != null)
        {
            N["festivalOffers"] = new JSONArray();
            for (int i = 0; i < festivalOffers.Count; i++)
            {
                N["festivalOffers"][-1] = festivalOffers[i].ToJson();
            }
        }

        return N;
    }

    public static StorageOffer Parse(JSONNode N)
    {
        StorageOffer ret = new StorageOffer();

        // When the starter key is missing, the starter created by the field initializer is kept.
        if (N["starter"] != null)
        {
            ret._starter = StorageStarterOffer.Parse(N["starter"]);
        }

        if (N["festivalOffers"] != null)
        {
            ret._festivalOffers = new List<StorageFestivalOffer>();
            var _arr = N["festivalOffers"].AsArray;
            if (_arr != null)
            {
                for (int i = 0; i < _arr.Count; i++)
                {
                    // Null array entries are skipped, so a later offer takes the index of the
                    // skipped one.
                    if (_arr[i] == null) continue;
                    ret.festivalOffers.Add(StorageFestivalOffer.Parse(_arr[i]));
                }
            }
        }

        return ret;
    }
}
