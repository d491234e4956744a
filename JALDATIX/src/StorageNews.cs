/*
 * Keeps a list of integer news ids with one change flag and converts it to JSON. A newly created
 * record is written in full on its first ToJsonLite call; afterwards the list is written as a
 * replacement array under a dotted key, and only when newsIdsFlag is set. Parse rebuilds the list
 * from a JSON array without raising any flags.
 */
using SimpleJSON;
using System.Collections.Generic;

public class StorageNews : StorageItem
{
    protected bool isFirstCreated;




    #region DirtyFlag

    protected StorageDirtyFlag newsIdsFlag = new StorageDirtyFlag();
    /// <summary>
    /// Defaults to an empty list; Parse replaces it only when newsIds is present.
    /// </summary>
    private List<int> _newsIds = new List<int>();

    #endregion


    #region CacheDirty

    public StorageNews()
    {

    }

    public StorageNews(bool firstCreate)
    {
        this.isFirstCreated = firstCreate;
    }

    #endregion



    #region Property

    public List<int> newsIds
    {
        get { return _newsIds; }
        set
        {
            // Only assigning a new list raises newsIdsFlag; changing the returned list in place
            // goes through no setter and leaves the flag as it was.
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                newsIdsFlag.isDirty = true;
                IsDirty = true;
            }
            _newsIds = value;


        }
    }



    #endregion




    #region DirtyFlag

    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty) return true;



            if (newsIdsFlag.isDirty) return true;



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



            if (newsIdsFlag.isAutoDirty) return true;


            return false;

        }
        // Sets the single field flag as well as the base flag, unlike the IsDirty setter, which
        // writes the base flag only.
        set
        {
            flag.isAutoDirty = value;


            newsIdsFlag.isAutoDirty = value;
        }
    }

    public override void MergeDirty()
    {

        base.MergeDirty();


        newsIdsFlag.Merge();


    }

    public override void CacheAndResetDirty()
    {

        base.CacheAndResetDirty();

        newsIdsFlag.CacheAndReset();

    }

    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
            return;
        }


        if (newsIdsFlag.isDirty)
        {
            var newsIdsKey = string.Format("{0}.{1}", key, "newsIds");
            // The delta always carries the whole list. For ids 3 and 7 under key "n", the entry
            // "n.newsIds" becomes [3, 7].
            N[newsIdsKey] = new JSONArray();
            for (int i = 0; i < newsIds.Count; i++)
            {
                N[newsIdsKey][-1] = newsIds[i];
            }
        }

    }

    #endregion

    public JSONNode ToJson()
    {
        var N = new JSONObject();

        // A null list is left out of the full object; an empty one is written as an empty array.
        if (newsIds != null)
        {
            N["newsIds"] = new JSONArray();
            for (int i = 0; i < newsIds.Count; i++)
            {
                N["newsIds"][-1] = newsIds[i];
            }
        }

        return N;
    }

    public static StorageNews Parse(JSONNode N)
    {
        StorageNews ret = new StorageNews();

        // Bypasses the setter, so no flag is raised while loading.
        if (N["newsIds"] != null)
        {
            ret._newsIds = new List<int>();
            var _arr = N["newsIds"].AsArray;
            if (_arr != null)
            {
                for (int i = 0; i < _arr.Count; i++)
                {
                    // Null elements are dropped; the others are converted with AsInt.
                    if (_arr[i] == null) continue;
                    ret.newsIds.Add(_arr[i].AsInt);
                }
            }
        }

        return ret;
    }
}
