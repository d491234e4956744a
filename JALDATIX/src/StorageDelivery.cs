/*
 * Persists two save-data records: a daily-store record, and a delivery record that holds a list of
 * per-item records. Each keeps its values in private fields, with one dirty flag per field.
 * Setters store the value and, only when both the instance's IsDirtyActive and the static
 * StorageDirtyFlag.isDirtyActive are on, mark that field's flag and the object's own flag. Parse
 * writes backing fields directly, so loading marks nothing dirty. ToJson emits every field, while
 * ToJsonLite emits only dirty fields under flat dotted keys, or the whole object once if it was
 * constructed with firstCreate true. StorageDelivery forwards dirty queries, merges, resets and
 * lite output to each of its items.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using SuperScrollView;

/// <summary>
/// 每日促销礼盒
/// </summary>
public class StorageDailyStore : StorageItem
{
    /// <summary>
    /// Each value has a backing field and its own StorageDirtyFlag, so ToJsonLite can tell exactly
    /// which values changed; a new stored value needs both members plus matching lines in IsDirty,
    /// IsAutoDirty, MergeDirty, CacheAndResetDirty, ToJsonLite, ToJson and Parse.
    /// </summary>
    private int _dt;
    protected StorageDirtyFlag dtFlag = new StorageDirtyFlag();
    private int _f;
    protected StorageDirtyFlag fFlag = new StorageDirtyFlag();
    private int _fd;
    protected StorageDirtyFlag fdFlag = new StorageDirtyFlag();
    private int _c;
    protected StorageDirtyFlag cFlag = new StorageDirtyFlag();
    private int _cp;
    protected StorageDirtyFlag cpFlag = new StorageDirtyFlag();
    private List<int> _dp = new List<int>();
    protected StorageDirtyFlag dpFlag = new StorageDirtyFlag();
    private List<int> _cpBox = new List<int>();
    protected StorageDirtyFlag cpBoxFlag = new StorageDirtyFlag();
    private List<int> _dpBox = new List<int>();
    protected StorageDirtyFlag dpBoxFlag = new StorageDirtyFlag();
    private int _dpOff;
    protected StorageDirtyFlag dpOffFlag = new StorageDirtyFlag();
    /// <summary>
    /// Set only through the bool constructor; ToJsonLite checks it to emit the full object on its
    /// first call, then clears it.
    /// </summary>
    protected bool isFirstCreated = false;

    /// <summary>
    /// Used by Parse, so a loaded record is never treated as first-created and its first lite
    /// output carries only dirty fields.
    /// </summary>
    public StorageDailyStore() { }

    public StorageDailyStore(bool firstCreate) { this.isFirstCreated = firstCreate; }

    /// <summary>
    /// The value is always stored, but the field flag and the object flag are set only while both
    /// switches are on; with either off, the change is kept in memory yet not reported as dirty.
    /// </summary>
    public int dt { get { return _dt; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { dtFlag.isDirty = true; IsDirty = true; } _dt = value; } }
    public int f { get { return _f; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { fFlag.isDirty = true; IsDirty = true; } _f = value; } }
    public int fd { get { return _fd; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { fdFlag.isDirty = true; IsDirty = true; } _fd = value; } }
    public int c { get { return _c; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { cFlag.isDirty = true; IsDirty = true; } _c = value; } }
    public int cp { get { return _cp; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { cpFlag.isDirty = true; IsDirty = true; } _cp = value; } }
    /// <summary>
    /// Only assigning a new list marks dpFlag; Add or Remove through the getter changes the same
    /// list without touching any flag, so such edits reach lite output only if something else marks
    /// dp dirty.
    /// </summary>
    public List<int> dp { get { return _dp; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { dpFlag.isDirty = true; IsDirty = true; } _dp = value; } }
    public List<int> cpBox { get { return _cpBox; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { cpBoxFlag.isDirty = true; IsDirty = true; } _cpBox = value; } }
    public List<int> dpBox { get { return _dpBox; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { dpBoxFlag.isDirty = true; IsDirty = true; } _dpBox = value; } }
    public int dpOff { get { return _dpOff; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { dpOffFlag.isDirty = true; IsDirty = true; } _dpOff = value; } }

    /// <summary>
    /// Reports true if the object flag or any field flag is dirty, so a field-level change also
    /// makes the whole record dirty.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
                return true;
            if (dtFlag.isDirty) return true;
            if (fFlag.isDirty) return true;
            if (fdFlag.isDirty) return true;
            if (cFlag.isDirty) return true;
            if (cpFlag.isDirty) return true;
            if (dpFlag.isDirty) return true;
            if (cpBoxFlag.isDirty) return true;
            if (dpBoxFlag.isDirty) return true;
            if (dpOffFlag.isDirty) return true;
            return false;
        }

        // Writes only the object-level flag; setting false leaves the per-field flags as they are,
        // so the getter can still return true afterwards.
        set { flag.isDirty = value; }
    }

    /// <summary>
    /// Same OR-scan as IsDirty, but over the auto-dirty bits of the object flag and every field
    /// flag.
    /// </summary>
    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty)
                return true;
            if (dtFlag.isAutoDirty) return true;
            if (fFlag.isAutoDirty) return true;
            if (fdFlag.isAutoDirty) return true;
            if (cFlag.isAutoDirty) return true;
            if (cpFlag.isAutoDirty) return true;
            if (dpFlag.isAutoDirty) return true;
            if (cpBoxFlag.isAutoDirty) return true;
            if (dpBoxFlag.isAutoDirty) return true;
            if (dpOffFlag.isAutoDirty) return true;
            return false;
        }

        // Unlike IsDirty, this setter spreads the value to every field flag, so one assignment
        // switches auto-dirty on or off for the whole record.
        set
        {
            flag.isAutoDirty = value;
            dtFlag.isAutoDirty = value;
            fFlag.isAutoDirty = value;
            fdFlag.isAutoDirty = value;
            cFlag.isAutoDirty = value;
            cpFlag.isAutoDirty = value;
            dpFlag.isAutoDirty = value;
            cpBoxFlag.isAutoDirty = value;
            dpBoxFlag.isAutoDirty = value;
            dpOffFlag.isAutoDirty = value;
        }
    }

    /// <summary>
    /// Calls the base merge first, then each field flag's Merge, so every flag of the record goes
    /// through the same step in one call.
    /// </summary>
    public override void MergeDirty()
    {
        base.MergeDirty();
        dtFlag.Merge();
        fFlag.Merge();
        fdFlag.Merge();
        cFlag.Merge();
        cpFlag.Merge();
        dpFlag.Merge();
        cpBoxFlag.Merge();
        dpBoxFlag.Merge();
        dpOffFlag.Merge();
    }

    /// <summary>
    /// Runs the base step, then CacheAndReset on every field flag; ToJsonLite reads isDirty, so it
    /// must run before this reset to see the current changes.
    /// </summary>
    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        dtFlag.CacheAndReset();
        fFlag.CacheAndReset();
        fdFlag.CacheAndReset();
        cFlag.CacheAndReset();
        cpFlag.CacheAndReset();
        dpFlag.CacheAndReset();
        cpBoxFlag.CacheAndReset();
        dpBoxFlag.CacheAndReset();
        dpOffFlag.CacheAndReset();

    }

    /// <summary>
    /// Writes into the caller's node N rather than returning one, so several records can add their
    /// changes to the same node. For key "store" with only c dirty, it adds one entry, N["store.c"]
    /// = c.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        // The first lite write of a newly created record sends everything under its own key, since
        // the receiver has no earlier copy to patch.
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
        }
        else
        {
            // The dotted name is a single literal key of N, not a nested path; with key "store"
            // this writes N["store.dt"].
            if (dtFlag.isDirty) { var keyForKey = $"{key}.{"dt"}"; N[keyForKey] = dt; }
            if (fFlag.isDirty) { var keyForKey = $"{key}.{"f"}"; N[keyForKey] = f; }
            if (fdFlag.isDirty) { var keyForKey = $"{key}.{"fd"}"; N[keyForKey] = fd; }
            if (cFlag.isDirty) { var keyForKey = $"{key}.{"c"}"; N[keyForKey] = c; }
            if (cpFlag.isDirty) { var keyForKey = $"{key}.{"cp"}"; N[keyForKey] = cp; }
            // A dirty list is sent whole: a fresh JSONArray replaces the entry, and indexing with
            // -1 appends each element in order, so dp = [4, 7] gives "store.dp": [4,7].
            if (dpFlag.isDirty)
            {
                var keyForKey = $"{key}.{"dp"}";
                N[keyForKey] = new JSONArray();
                for (int i = 0; i < dp.Count; i++)
                {
                    N[keyForKey][-1] = dp[i];
                }
            }

            // Same whole-array rewrite as dp, driven only by cpBoxFlag.
            if (cpBoxFlag.isDirty)
            {
                var keyForKey = $"{key}.{"cpBox"}";
                N[keyForKey] = new JSONArray();
                for (int i = 0; i < cpBox.Count; i++)
                {
                    N[keyForKey][-1] = cpBox[i];
                }
            }

            // Same whole-array rewrite, driven only by dpBoxFlag.
            if (dpBoxFlag.isDirty)
            {
                var keyForKey = $"{key}.{"dpBox"}";
                N[keyForKey] = new JSONArray();
                for (int i = 0; i < dpBox.Count; i++)
                {
                    N[keyForKey][-1] = dpBox[i];
                }
            }

            // Written last, after the lists, matching the field order used in ToJson and Parse.
            if (dpOffFlag.isDirty) { var keyForKey = $"{key}.{"dpOff"}"; N[keyForKey] = dpOff; }
        }
    }

    /// <summary>
    /// Builds a fresh object holding every value whatever the flags say; ToJsonLite uses it for a
    /// first-created record.
    /// </summary>
    public JSONNode ToJson()
    {
        var N = new JSONObject();
        N["dt"] = dt;
        N["f"] = f;
        N["fd"] = fd;
        N["c"] = c;
        N["cp"] = cp;
        {
            // A null list is left out of the output entirely instead of being written as an empty
            // array, while an empty list gives [].
            if (dp != null)
            {
                N["dp"] = new JSONArray();
                for (int i = 0; i < dp.Count; i++)
                {
                    N["dp"][-1] = dp[i];
                }
            }
        }
        {
            if (cpBox != null)
            {
                N["cpBox"] = new JSONArray();
                for (int i = 0; i < cpBox.Count; i++)
                {
                    N["cpBox"][-1] = cpBox[i];
                }
            }
        }
        {
            if (dpBox != null)
            {
                N["dpBox"] = new JSONArray();
                for (int i = 0; i < dpBox.Count; i++)
                {
                    N["dpBox"][-1] = dpBox[i];
                }
            }
        }
        // Plain numbers are always written, even when they still hold their defaults.
        N["dpOff"] = dpOff;
        return N;
    }

    /// <summary>
    /// Starts from a default instance, so any key missing from N keeps the field's initial value,
    /// such as 0 or an empty list.
    /// </summary>
    public static StorageDailyStore Parse(JSONNode N)
    {
        var storage = new StorageDailyStore();
        // Assigns the backing field rather than the property, so loading sets no dirty flag
        // regardless of the global switch.
        if (N["dt"] != null) { storage._dt = N["dt"].AsInt; }
        if (N["f"] != null) { storage._f = N["f"].AsInt; }
        if (N["fd"] != null) { storage._fd = N["fd"].AsInt; }
        if (N["c"] != null) { storage._c = N["c"].AsInt; }
        if (N["cp"] != null) { storage._cp = N["cp"].AsInt; }
        {
            // A present key replaces the initial empty list; if the value is not an array, AsArray
            // yields null and the list stays empty.
            if (N["dp"] != null)
            {
                storage._dp = new List<int>();
                var arr = N["dp"].AsArray;
                if (arr != null)
                {
                    for (int i = 0; i < arr.Count; i++)
                    {
                        // Elements that compare equal to null are dropped, so [3, null, 5] loads
                        // as [3, 5] and later values move down one index.
                        if (arr[i] == null)
                            continue;
                        storage.dp.Add(arr[i].AsInt);
                    }
                }
            }
        }
        {
            if (N["cpBox"] != null)
            {
                storage._cpBox = new List<int>();
                var arr = N["cpBox"].AsArray;
                if (arr != null)
                {
                    for (int i = 0; i < arr.Count; i++)
                    {
                        if (arr[i] == null)
                            continue;
                        storage.cpBox.Add(arr[i].AsInt);
                    }
                }
            }
        }
        {
            if (N["dpBox"] != null)
            {
                storage._dpBox = new List<int>();
                var arr = N["dpBox"].AsArray;
                if (arr != null)
                {
                    for (int i = 0; i < arr.Count; i++)
                    {
                        if (arr[i] == null)
                            continue;
                        storage.dpBox.Add(arr[i].AsInt);
                    }
                }
            }

        }
        // Read last; like the other numbers, it keeps 0 when the key is absent.
        if (N["dpOff"] != null) { storage._dpOff = N["dpOff"].AsInt; }
        return storage;
    }
}

/// <summary>
/// 快送服务
/// </summary>
public class StorageDelivery : StorageItem
{
    /// <summary>
    /// Starts at -1, so a new record and a loaded one lacking "ct" both read -1 instead of 0.
    /// </summary>
    private long _ct = -1;
    protected StorageDirtyFlag ctFlag = new StorageDirtyFlag();
    /// <summary>
    /// Also starts at -1, which Parse keeps when the key is absent.
    /// </summary>
    private int _currItemIdx = -1;
    protected StorageDirtyFlag currItemIdxFlag = new StorageDirtyFlag();
    private long _currGT = -1;
    protected StorageDirtyFlag currGTFlag = new StorageDirtyFlag();
    /// <summary>
    /// The list has no StorageDirtyFlag of its own; its items carry their own flags, and the record
    /// checks them one by one.
    /// </summary>
    private List<StorageDeliveryItem> _items = new List<StorageDeliveryItem>();
    private int _rf;
    protected StorageDirtyFlag rfFlag = new StorageDirtyFlag();
    protected bool isFirstCreated = false;

    public StorageDelivery() { }

    public StorageDelivery(bool firstCreate) { this.isFirstCreated = firstCreate; }

    /// <summary>
    /// Same guarded setter pattern as the daily store; ct and currGT are long and are read back
    /// with AsLong.
    /// </summary>
    public long ct { get { return _ct; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { ctFlag.isDirty = true; IsDirty = true; } _ct = value; } }
    public int currItemIdx { get { return _currItemIdx; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { currItemIdxFlag.isDirty = true; IsDirty = true; } _currItemIdx = value; } }
    public long currGT { get { return _currGT; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { currGTFlag.isDirty = true; IsDirty = true; } _currGT = value; } }
    /// <summary>
    /// Assigning a new list marks only the object flag, as no field flag exists for items; item
    /// changes are tracked inside each StorageDeliveryItem.
    /// </summary>
    public List<StorageDeliveryItem> items { get { return _items; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { IsDirty = true; } _items = value; } }
    public int rf { get { return _rf; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { rfFlag.isDirty = true; IsDirty = true; } _rf = value; } }

    /// <summary>
    /// Beyond its own flags, scans every item and returns true as soon as one reports IsDirty, so
    /// an item edit makes the delivery record dirty too.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
                return true;
            if (ctFlag.isDirty) return true;
            if (currItemIdxFlag.isDirty) return true;
            if (currGTFlag.isDirty) return true;
            // A null list is allowed and simply skipped here and in the other per-item loops.
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].IsDirty) return true;
                }
            }
            if (rfFlag.isDirty) return true;
            return false;
        }

        set { flag.isDirty = value; }
    }

    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty)
                return true;
            if (ctFlag.isAutoDirty) return true;
            if (currItemIdxFlag.isAutoDirty) return true;
            if (currGTFlag.isAutoDirty) return true;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].IsAutoDirty) return true;
                }
            }
            if (rfFlag.isAutoDirty) return true;
            return false;
        }

        // Pushes the value down to every item's IsAutoDirty as well as the record's own flags.
        set
        {
            flag.isAutoDirty = value;
            ctFlag.isAutoDirty = value;
            currItemIdxFlag.isAutoDirty = value;
            currGTFlag.isAutoDirty = value;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].IsAutoDirty = value;
                }
            }

            rfFlag.isAutoDirty = value;
        }
    }

    /// <summary>
    /// Merges the record's own flags, then each item's flags through its MergeDirty, then rfFlag,
    /// keeping the same field order as the other methods.
    /// </summary>
    public override void MergeDirty()
    {
        base.MergeDirty();
        ctFlag.Merge();
        currItemIdxFlag.Merge();
        currGTFlag.Merge();
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].MergeDirty();
            }
        }
        rfFlag.Merge();
    }

    /// <summary>
    /// Resets items through their own CacheAndResetDirty, so one call on the delivery record clears
    /// the whole tree.
    /// </summary>
    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        ctFlag.CacheAndReset();
        currItemIdxFlag.CacheAndReset();
        currGTFlag.CacheAndReset();
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].CacheAndResetDirty();
            }
        }
        rfFlag.CacheAndReset();

    }

    /// <summary>
    /// Scalars are written only when dirty, but each item is always visited and decides for itself
    /// what to write.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
        }
        else
        {
            if (ctFlag.isDirty) { var keyForKey = $"{key}.{"ct"}"; N[keyForKey] = ct; }
            if (currItemIdxFlag.isDirty) { var keyForKey = $"{key}.{"currItemIdx"}"; N[keyForKey] = currItemIdx; }
            if (currGTFlag.isDirty) { var keyForKey = $"{key}.{"currGT"}"; N[keyForKey] = currGT; }
            // Each item gets a key made of its list position; with key "delivery", item 2 with
            // vCnt dirty writes N["delivery.items.2.vCnt"], and a first-created item writes its
            // whole object at "delivery.items.2".
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var keyForItem = $"{key}.{"items"}.{i}";
                    items[i].ToJsonLite(keyForItem, N);
                }
            }
            if (rfFlag.isDirty) { var keyForKey = $"{key}.{"rf"}"; N[keyForKey] = rf; }
        }
    }

    /// <summary>
    /// Nests each item's full ToJson output in an "items" array in list order; a null list omits
    /// the key.
    /// </summary>
    public JSONNode ToJson()
    {
        var N = new JSONObject();
        N["ct"] = ct;
        N["currItemIdx"] = currItemIdx;
        N["currGT"] = currGT;
        {
            if (items != null)
            {
                N["items"] = new JSONArray();
                for (int i = 0; i < items.Count; i++)
                {
                    N["items"][-1] = items[i].ToJson();
                }
            }
        }
        N["rf"] = rf;
        return N;
    }

    /// <summary>
    /// Builds a default instance and fills backing fields directly, so nothing loaded is marked
    /// dirty and absent keys keep their -1 or 0 defaults.
    /// </summary>
    public static StorageDelivery Parse(JSONNode N)
    {
        var storage = new StorageDelivery();
        if (N["ct"] != null) { storage._ct = N["ct"].AsLong; }
        if (N["currItemIdx"] != null) { storage._currItemIdx = N["currItemIdx"].AsInt; }
        if (N["currGT"] != null) { storage._currGT = N["currGT"].AsLong; }
        {
            if (N["items"] != null)
            {
                // A present "items" key replaces the initial list; a non-array value leaves it
                // empty.
                storage._items = new List<StorageDeliveryItem>();
                var arr = N["items"].AsArray;
                if (arr != null)
                {
                    for (int i = 0; i < arr.Count; i++)
                    {
                        // Null entries are skipped, so items after them move down one index; since
                        // ToJsonLite keys items by position, indices in later lite output follow
                        // the loaded list, not the source array.
                        if (arr[i] == null)
                            continue;
                        storage.items.Add(StorageDeliveryItem.Parse(arr[i]));
                    }
                }
            }
        }
        // rf defaults to 0 when the key is absent.
        if (N["rf"] != null) { storage._rf = N["rf"].AsInt; }
        return storage;
    }
}

/// <summary>
/// One entry in the delivery list, holding two sets of values with the prefixes p0 and p1 plus
/// shared values; its flags are checked, merged and reset by the owning StorageDelivery.
/// </summary>
public class StorageDeliveryItem : StorageItem
{
    private int _soldFlag;
    protected StorageDirtyFlag soldFlagFlag = new StorageDirtyFlag();
    /// <summary>
    /// The p0/p1 Id and ShowIdx values and selectedIdx start at -1, while the counts start at 0;
    /// Parse keeps these defaults for missing keys.
    /// </summary>
    private int _p0Id = -1;
    protected StorageDirtyFlag p0IdFlag = new StorageDirtyFlag();
    private int _p0Num;
    protected StorageDirtyFlag p0NumFlag = new StorageDirtyFlag();
    private int _p0ShowIdx = -1;
    protected StorageDirtyFlag p0ShowIdxFlag = new StorageDirtyFlag();
    private int _p1Id = -1;
    protected StorageDirtyFlag p1IdFlag = new StorageDirtyFlag();
    private int _p1Num;
    protected StorageDirtyFlag p1NumFlag = new StorageDirtyFlag();
    private int _p1ShowIdx = -1;
    protected StorageDirtyFlag p1ShowIdxFlag = new StorageDirtyFlag();
    private int _vCnt;
    protected StorageDirtyFlag vCntFlag = new StorageDirtyFlag();
    /// <summary>
    /// The only float value in this file, written as a JSON number and read back with AsFloat.
    /// </summary>
    private float _waitHour;
    protected StorageDirtyFlag waitHourFlag = new StorageDirtyFlag();
    private int _selectedIdx = -1;
    protected StorageDirtyFlag selectedIdxFlag = new StorageDirtyFlag();
    protected bool isFirstCreated = false;

    public StorageDeliveryItem() { }

    public StorageDeliveryItem(bool firstCreate) { this.isFirstCreated = firstCreate; }

    public int soldFlag { get { return _soldFlag; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { soldFlagFlag.isDirty = true; IsDirty = true; } _soldFlag = value; } }
    public int p0Id { get { return _p0Id; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { p0IdFlag.isDirty = true; IsDirty = true; } _p0Id = value; } }
    public int p0Num { get { return _p0Num; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { p0NumFlag.isDirty = true; IsDirty = true; } _p0Num = value; } }
    public int p0ShowIdx { get { return _p0ShowIdx; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { p0ShowIdxFlag.isDirty = true; IsDirty = true; } _p0ShowIdx = value; } }
    public int p1Id { get { return _p1Id; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { p1IdFlag.isDirty = true; IsDirty = true; } _p1Id = value; } }
    public int p1Num { get { return _p1Num; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { p1NumFlag.isDirty = true; IsDirty = true; } _p1Num = value; } }
    public int p1ShowIdx { get { return _p1ShowIdx; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { p1ShowIdxFlag.isDirty = true; IsDirty = true; } _p1ShowIdx = value; } }
    public int vCnt { get { return _vCnt; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { vCntFlag.isDirty = true; IsDirty = true; } _vCnt = value; } }
    public float waitHour { get { return _waitHour; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { waitHourFlag.isDirty = true; IsDirty = true; } _waitHour = value; } }
    public int selectedIdx { get { return _selectedIdx; } set { if (IsDirtyActive && StorageDirtyFlag.isDirtyActive) { selectedIdxFlag.isDirty = true; IsDirty = true; } _selectedIdx = value; } }

    /// <summary>
    /// Covers only this item's own fields, since it holds no nested records.
    /// </summary>
    public override bool IsDirty
    {
        get
        {
            if (flag.isDirty)
                return true;
            if (soldFlagFlag.isDirty) return true;
            if (p0IdFlag.isDirty) return true;
            if (p0NumFlag.isDirty) return true;
            if (p0ShowIdxFlag.isDirty) return true;
            if (p1IdFlag.isDirty) return true;
            if (p1NumFlag.isDirty) return true;
            if (p1ShowIdxFlag.isDirty) return true;
            if (vCntFlag.isDirty) return true;
            if (waitHourFlag.isDirty) return true;
            if (selectedIdxFlag.isDirty) return true;
            return false;
        }

        set { flag.isDirty = value; }
    }

    public override bool IsAutoDirty
    {
        get
        {
            if (flag.isAutoDirty)
                return true;
            if (soldFlagFlag.isAutoDirty) return true;
            if (p0IdFlag.isAutoDirty) return true;
            if (p0NumFlag.isAutoDirty) return true;
            if (p0ShowIdxFlag.isAutoDirty) return true;
            if (p1IdFlag.isAutoDirty) return true;
            if (p1NumFlag.isAutoDirty) return true;
            if (p1ShowIdxFlag.isAutoDirty) return true;
            if (vCntFlag.isAutoDirty) return true;
            if (waitHourFlag.isAutoDirty) return true;
            if (selectedIdxFlag.isAutoDirty) return true;
            return false;
        }

        set
        {
            flag.isAutoDirty = value;
            soldFlagFlag.isAutoDirty = value;
            p0IdFlag.isAutoDirty = value;
            p0NumFlag.isAutoDirty = value;
            p0ShowIdxFlag.isAutoDirty = value;
            p1IdFlag.isAutoDirty = value;
            p1NumFlag.isAutoDirty = value;
            p1ShowIdxFlag.isAutoDirty = value;
            vCntFlag.isAutoDirty = value;
            waitHourFlag.isAutoDirty = value;
            selectedIdxFlag.isAutoDirty = value;

        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
        soldFlagFlag.Merge();
        p0IdFlag.Merge();
        p0NumFlag.Merge();
        p0ShowIdxFlag.Merge();
        p1IdFlag.Merge();
        p1NumFlag.Merge();
        p1ShowIdxFlag.Merge();
        vCntFlag.Merge();
        waitHourFlag.Merge();
        selectedIdxFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        soldFlagFlag.CacheAndReset();
        p0IdFlag.CacheAndReset();
        p0NumFlag.CacheAndReset();
        p0ShowIdxFlag.CacheAndReset();
        p1IdFlag.CacheAndReset();
        p1NumFlag.CacheAndReset();
        p1ShowIdxFlag.CacheAndReset();
        vCntFlag.CacheAndReset();
        waitHourFlag.CacheAndReset();
        selectedIdxFlag.CacheAndReset();

    }

    /// <summary>
    /// Called by StorageDelivery with a key such as "delivery.items.0"; it appends field names to
    /// that key, so a dirty p1Num becomes "delivery.items.0.p1Num".
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (isFirstCreated)
        {
            isFirstCreated = false;
            N[key] = ToJson();
        }
        else
        {
            if (soldFlagFlag.isDirty) { var keyForKey = $"{key}.{"soldFlag"}"; N[keyForKey] = soldFlag; }
            if (p0IdFlag.isDirty) { var keyForKey = $"{key}.{"p0Id"}"; N[keyForKey] = p0Id; }
            if (p0NumFlag.isDirty) { var keyForKey = $"{key}.{"p0Num"}"; N[keyForKey] = p0Num; }
            if (p0ShowIdxFlag.isDirty) { var keyForKey = $"{key}.{"p0ShowIdx"}"; N[keyForKey] = p0ShowIdx; }
            if (p1IdFlag.isDirty) { var keyForKey = $"{key}.{"p1Id"}"; N[keyForKey] = p1Id; }
            if (p1NumFlag.isDirty) { var keyForKey = $"{key}.{"p1Num"}"; N[keyForKey] = p1Num; }
            if (p1ShowIdxFlag.isDirty) { var keyForKey = $"{key}.{"p1ShowIdx"}"; N[keyForKey] = p1ShowIdx; }
            if (vCntFlag.isDirty) { var keyForKey = $"{key}.{"vCnt"}"; N[keyForKey] = vCnt; }
            if (waitHourFlag.isDirty) { var keyForKey = $"{key}.{"waitHour"}"; N[keyForKey] = waitHour; }
            if (selectedIdxFlag.isDirty) { var keyForKey = $"{key}.{"selectedIdx"}"; N[keyForKey] = selectedIdx; }
        }
    }

    /// <summary>
    /// Always emits all ten fields, whatever the flags say.
    /// </summary>
    public JSONNode ToJson()
    {
        return new JSONObject
        {
            ["soldFlag"] = soldFlag,
            ["p0Id"] = p0Id,
            ["p0Num"] = p0Num,
            ["p0ShowIdx"] = p0ShowIdx,
            ["p1Id"] = p1Id,
            ["p1Num"] = p1Num,
            ["p1ShowIdx"] = p1ShowIdx,
            ["vCnt"] = vCnt,
            ["waitHour"] = waitHour,
            ["selectedIdx"] = selectedIdx,
        };
    }

    /// <summary>
    /// Like the other Parse methods, it starts from defaults and assigns backing fields directly.
    /// </summary>
    public static StorageDeliveryItem Parse(JSONNode N)
    {
        var storage = new StorageDeliveryItem();
        if (N["soldFlag"] != null) { storage._soldFlag = N["soldFlag"].AsInt; }
        if (N["p0Id"] != null) { storage._p0Id = N["p0Id"].AsInt; }
        if (N["p0Num"] != null) { storage._p0Num = N["p0Num"].AsInt; }
        if (N["p0ShowIdx"] != null) { storage._p0ShowIdx = N["p0ShowIdx"].AsInt; }
        if (N["p1Id"] != null) { storage._p1Id = N["p1Id"].AsInt; }
        if (N["p1Num"] != null) { storage._p1Num = N["p1Num"].AsInt; }
        if (N["p1ShowIdx"] != null) { storage._p1ShowIdx = N["p1ShowIdx"].AsInt; }
        if (N["vCnt"] != null) { storage._vCnt = N["vCnt"].AsInt; }
        // AsFloat reads waitHour back as a float, matching how ToJson wrote it.
        if (N["waitHour"] != null) { storage._waitHour = N["waitHour"].AsFloat; }
        if (N["selectedIdx"] != null) { storage._selectedIdx = N["selectedIdx"].AsInt; }
        return storage;
    }
}
