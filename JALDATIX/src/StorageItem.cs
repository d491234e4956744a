/*
 * Holds save-data records that track which of their fields changed, so only changed parts need to
 * be written out. Each record owns StorageDirtyFlag objects. A property setter raises a flag only
 * when both the record's own switch and the static switch on StorageDirtyFlag are on, and a raised
 * flag with isAutoDirty set calls StorageManager.SetDirty(true). ToJson writes a whole record,
 * ToJsonLite writes what the flags mark as changed under dotted keys such as "key.c1", and Parse
 * rebuilds a record by writing backing fields directly, so loading raises no flags. ToJsonLite
 * reads the live flags, so it has to run before CacheAndResetDirty clears them; MergeDirty can
 * later restore them from the cached copy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Keeps one string per numeric test id plus a "default" entry holding gv and g. All three
/// properties share the single base flag, so any change makes ToJsonLite resend the whole set.
/// </summary>
[Serializable]
public class StorageABTestData: StorageItem
{
    private Dictionary<int, string> _testGroup = new Dictionary<int, string>();
    /// <summary>
    /// Only assigning a new dictionary raises the flag; Add or Remove on the returned dictionary
    /// changes the data without marking it dirty.
    /// </summary>
    public Dictionary<int, string> testGroup
    {
        get
        {
            return _testGroup;
        }
        set
        {
            // Both switches must be on: the instance's isDirtyActive and the global
            // StorageDirtyFlag.isDirtyActive. Otherwise the value below is still stored, but
            // nothing is flagged.
            if (isDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _testGroup = value;
        }
    }

    /// <summary>
    /// gv and g have no flags of their own and are always serialized together under "default".
    /// </summary>
    private int _gv;
    public int gv
    {
        get
        {
            return _gv;
        }
        set
        {
            if (isDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _gv = value;
        }
    }

    private string _g;
    public string g
    {
        get
        {
            return _g;
        }
        set
        {
            if (isDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                IsDirty = true;
            }
            _g = value;
        }
    }

    public override bool IsDirty
    {
        get
        {
            return flag.isDirty;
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
            return flag.isAutoDirty;
        }
        set
        {
            flag.isAutoDirty = value;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }

    /// <summary>
    /// Produces an object like {"3":"b","default":{"gv":2,"g":"x"}}: each test id becomes a string
    /// key, and gv and g sit in the nested "default" object.
    /// </summary>
    public JSONNode ToJson()
    {
        var ret = new JSONObject();
        foreach(var pair in _testGroup)
        {
            ret[pair.Key.ToString()] = pair.Value;
        }
        var jsonObj = new JSONObject();
        jsonObj["gv"] = _gv;
        jsonObj["g"] = _g;
        ret["default"] = jsonObj;
        return ret;
    }

    /// <summary>
    /// Writes nothing unless the flag is set. When it is set, every test id goes to N as
    /// "key.&lt;id&gt;" and the default object goes as "key.default", because one flag can't tell
    /// which entry changed.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (flag.isDirty)
        {
            foreach (var pair in _testGroup)
            {
                N[string.Format("{0}.{1}", key, pair.Key.ToString())] = pair.Value;
            }

            var jsonObj = new JSONObject();
            jsonObj["gv"] = _gv;
            jsonObj["g"] = _g;
            N[string.Format("{0}.{1}", key, "default")] = jsonObj;
        }
    }

    /// <summary>
    /// Returns an empty record for a null N and skips empty keys. The "default" key fills gv and g,
    /// and every other key must parse as an int, so a key like "abc" is dropped. Add throws if two
    /// keys parse to the same id, such as "1" and "01". Backing fields are set directly, so no flag
    /// is raised.
    /// </summary>
    public static StorageABTestData Parse(JSONNode N)
    {
        var ret = new StorageABTestData();
        if(N != null)
        {
            foreach (var pair in N)
            {
                if(!string.IsNullOrEmpty(pair.Key) && pair.Value != null)
                {
                    if(pair.Key == "default")
                    {
                        if(pair.Value["gv"] != null)
                        {
                            ret._gv = pair.Value["gv"].AsInt;
                        }
                        if (pair.Value["g"] != null)
                        {
                            ret._g = pair.Value["g"];
                        }
                    }
                    else
                    {
                        var id = 0;
                        if(int.TryParse(pair.Key, out id))
                        {
                            ret._testGroup.Add(id, pair.Value);
                        }
                    }
                }
            }
        }
        
        return ret;
    }
}

/// <summary>
/// Base record with one flag. Subclasses that keep per-field flags override IsDirty, IsAutoDirty,
/// MergeDirty and CacheAndResetDirty so that those flags are covered too.
/// </summary>
[Serializable]
public class StorageItem
{
    protected StorageDirtyFlag flag = new StorageDirtyFlag();

    public virtual bool IsAutoDirty
    {
        get
        {
            return flag.isAutoDirty;
        }
        set
        {
            flag.isAutoDirty = value;
        }
    }

    /// <summary>
    /// Subclasses override this to OR in their own flags; here it is only the base flag.
    /// </summary>
    public virtual bool IsDirty
    {
        get
        {
            return flag.isDirty;
        }
        set
        {
            flag.isDirty = value;
        }
    }

    /// <summary>
    /// Restores the flag from its cached value when nothing has set it since the last
    /// CacheAndResetDirty.
    /// </summary>
    public virtual void MergeDirty()
    {
        flag.Merge();
    }

    /// <summary>
    /// Copies the current flag into isDirtyLast and then clears it, so a later MergeDirty can bring
    /// it back.
    /// </summary>
    public virtual void CacheAndResetDirty()
    {
        flag.CacheAndReset();
    }

    /// <summary>
    /// Per-instance switch, checked by subclass setters together with the static
    /// StorageDirtyFlag.isDirtyActive. Turning it off lets values change without raising any flag.
    /// </summary>
    protected bool isDirtyActive = true;

    public virtual bool IsDirtyActive
    {
        get
        {
            return isDirtyActive;
        }
        set
        {
            isDirtyActive = value;
        }
    }
}

/// <summary>
/// Each amount is stored as two ints whose sum is the value the property returns, and each amount
/// has its own flag so ToJsonLite can send just the changed pairs. f1 and f2 are private, unlike
/// the other halves.
/// </summary>
[Serializable]
public class StorageSubCurrency : StorageItem
{
    public int d1 = 0;
    public int d2 = 0;

    public int e1 = 0;
    public int e2 = 0;

    public int c1 = 0;
    public int c2 = 0;

    private int f1 = 0;
    private int f2 = 0;

    public int v1 = 0;
    public int v2 = 0;

    /// <summary>
    /// One flag per amount. The base flag is raised alongside each one, so IsDirty stays true while
    /// any of them is set.
    /// </summary>
    protected StorageDirtyFlag dFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag eFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag cFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag fFlag = new StorageDirtyFlag();
    protected StorageDirtyFlag couponFlag = new StorageDirtyFlag();

    public int d
    {
        get
        {
            return d1 + d2;
        }
        set
        {
            // An unchanged total returns before any flag or event, so setting the same value again
            // does nothing.
            if (value == d)
            {
                return;
            }
            
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                dFlag.isDirty = true;
                IsDirty = true;
            }
            // Zero or any negative value stores 0 in both halves, so the total never goes below 0
            // through this setter.
            if (value <= 0)
            {
                d1 = 0;
                d2 = 0;
            }
            else
            {
                // Splits the total at a random fraction between 0.1 and 0.9. For value 100 and a
                // draw of 0.37, d2 = FloorToInt(37.0) = 37 and d1 = 63, which still sum to 100.
                // For value 1, d2 is always 0 and d1 is 1.
                d2 = Mathf.FloorToInt(UnityEngine.Random.Range(0.1f, 0.9f) * value);
                d1 = value - d2;
            }

            // Raises the Diamond-typed CurrencyChangedEvent after both halves are updated, so
            // listeners that read d see the new total.
            EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Diamond).Trigger();
        }
    }

    public int e
    {
        get
        {
            return e1 + e2;
        }
        set
        {
            if (value == e)
            {
                return;
            }
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                eFlag.isDirty = true;
                IsDirty = true;
            }

            // Runs before the halves change, so e still holds the old total. Only when that total
            // was exactly energyMax and the new value is lower is currency.etc moved forward to
            // the current time, unless it already holds a later time.
            if (e == Singleton<Globals>.Instance.V.energyMax && value < e)
            {
                var timestamp = Utils.TotalSeconds();
                var baseTime = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.etc;
                if (timestamp > baseTime)
                {
                    baseTime = timestamp;
                    SingletonPersistent<StorageManager>.Instance.GetStorage().currency.etc = baseTime;
                }
            }

            if (value <= 0)
            {
                e1 = 0;
                e2 = 0;
            }
            else
            {
                e2 = Mathf.FloorToInt(UnityEngine.Random.Range(0.1f, 0.9f) * value);
                e1 = value - e2;
            }

            // The Energy-typed event is skipped while EnergyManager reports unlimited energy; the
            // value and flags are still updated.
            if (!Singleton<EnergyManager>.Instance.IsEnergyUnlimit())
            {
                EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Energy).Trigger();
            }
        }
    }

    public int c
    {
        get
        {
            return c1 + c2;
        }
        set
        {
            if (value == c)
            {
                return;
            }
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                cFlag.isDirty = true;
                IsDirty = true;
            }
            if (value <= 0)
            {
                c1 = 0;
                c2 = 0;
            }
            else
            {
                c2 = Mathf.FloorToInt(UnityEngine.Random.Range(0.1f, 0.9f) * value);
                c1 = value - c2;
            }
            EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Coin).Trigger();
        }
    }

    public int f
    {
        get
        {
            return f1 + f2;
        }
        set
        {
            if (value == f)
            {
                return;
            }
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                fFlag.isDirty = true;
                IsDirty = true;
            }
            if (value <= 0)
            {
                f1 = 0;
                f2 = 0;
            }
            else
            {
                f2 = Mathf.FloorToInt(UnityEngine.Random.Range(0.1f, 0.9f) * value);
                f1 = value - f2;
            }
            EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Medal).Trigger();
        }
    }

    /// <summary>
    /// Same split, early return and clamping as the other amounts, stored in v1/v2 and flagged by
    /// couponFlag, but no CurrencyChangedEvent is raised.
    /// </summary>
    public int coupon
    {
        get
        {
            return v1 + v2;
        }
        set
        {
            if (value == coupon)
            {
                return;
            }
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                couponFlag.isDirty = true;
                IsDirty = true;
            }
            if (value <= 0)
            {
                v1 = 0;
                v2 = 0;
            }
            else
            {
                v2 = Mathf.FloorToInt(UnityEngine.Random.Range(0.1f, 0.9f) * value);
                v1 = value - v2;
            }
        }
    }

    /// <summary>
    /// True if the base flag or any per-amount flag is set. Setting it only touches the base flag,
    /// so IsDirty = false leaves the per-amount flags set; CacheAndResetDirty is what clears them
    /// all.
    /// </summary>
    public override bool IsDirty
    {
        get { return flag.isDirty || cFlag.isDirty || dFlag.isDirty || eFlag.isDirty || fFlag.isDirty || couponFlag.isDirty; }
        set
        {
            flag.isDirty = value;
        }
    }

    /// <summary>
    /// The getter ORs every flag, and the setter writes the same value to all six so they agree
    /// about calling StorageManager.SetDirty.
    /// </summary>
    public override bool IsAutoDirty
    {
        get { return flag.isAutoDirty || cFlag.isAutoDirty || dFlag.isAutoDirty || eFlag.isAutoDirty || fFlag.isAutoDirty || couponFlag.isAutoDirty; }
        set
        {
            flag.isAutoDirty = value;
            dFlag.isAutoDirty = value;
            cFlag.isAutoDirty = value;
            eFlag.isAutoDirty = value;
            fFlag.isAutoDirty = value;
            couponFlag.isAutoDirty = value;
        }
    }

    /// <summary>
    /// Each flag is merged on its own, so amounts changed after the last cache stay set and the
    /// rest get their cached value back.
    /// </summary>
    public override void MergeDirty()
    {
        base.MergeDirty();
        dFlag.Merge();
        cFlag.Merge();
        eFlag.Merge();
        fFlag.Merge();
        couponFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        dFlag.CacheAndReset();
        cFlag.CacheAndReset();
        eFlag.CacheAndReset();
        fFlag.CacheAndReset();
        couponFlag.CacheAndReset();
    }

    /// <summary>
    /// Writes both halves of every amount, including the private f1 and f2, so Parse restores the
    /// exact split rather than only the totals.
    /// </summary>
    public JSONNode ToJson()
    {
        var ret = new JSONObject();
        ret["d1"] = d1;
        ret["d2"] = d2;

        ret["c1"] = c1;
        ret["c2"] = c2;

        ret["e1"] = e1;
        ret["e2"] = e2;

        ret["f1"] = f1;
        ret["f2"] = f2;

        ret["v1"] = v1;
        ret["v2"] = v2;
        return ret;
    }

    /// <summary>
    /// Emits only the pairs whose flag is set; after setting c alone, N gains "key.c1" and "key.c2"
    /// and nothing else. Both halves always go together, since a new total re-splits both.
    /// </summary>
    public void ToJsonLite(string key, JSONNode N)
    {
        if (dFlag.isDirty)
        {
            var newKey = string.Format("{0}.{1}", key, "d1");
            N[newKey] = d1;

            newKey = string.Format("{0}.{1}", key, "d2");
            N[newKey] = d2;
        }

        if (cFlag.isDirty)
        {
            var newKey = string.Format("{0}.{1}", key, "c1");
            N[newKey] = c1;

            newKey = string.Format("{0}.{1}", key, "c2");
            N[newKey] = c2;
        }

        if (eFlag.isDirty)
        {
            var newKey = string.Format("{0}.{1}", key, "e1");
            N[newKey] = e1;

            newKey = string.Format("{0}.{1}", key, "e2");
            N[newKey] = e2;
        }

        if (fFlag.isDirty)
        {
            var newKey = string.Format("{0}.{1}", key, "f1");
            N[newKey] = f1;

            newKey = string.Format("{0}.{1}", key, "f2");
            N[newKey] = f2;
        }

        if (couponFlag.isDirty)
        {
            var newKey = string.Format("{0}.{1}", key, "v1");
            N[newKey] = v1;

            newKey = string.Format("{0}.{1}", key, "v2");
            N[newKey] = v2;
        }
    }

    /// <summary>
    /// Copies the halves straight into the fields without re-splitting or raising flags, and a
    /// missing key leaves that half at 0. N is read without a null check.
    /// </summary>
    public static StorageSubCurrency Parse(JSONNode N)
    {
        var ret = new StorageSubCurrency();
        if (N["d1"] != null)
        {
            ret.d1 = N["d1"].AsInt;
        }
        if (N["d2"] != null)
        {
            ret.d2 = N["d2"].AsInt;
        }

        if (N["c1"] != null)
        {
            ret.c1 = N["c1"].AsInt;
        }
        if (N["c2"] != null)
        {
            ret.c2 = N["c2"].AsInt;
        }

        if (N["e1"] != null)
        {
            ret.e1 = N["e1"].AsInt;
        }
        if (N["e2"] != null)
        {
            ret.e2 = N["e2"].AsInt;
        }

        if (N["f1"] != null)
        {
            ret.f1 = N["f1"].AsInt;
        }
        if (N["f2"] != null)
        {
            ret.f2 = N["f2"].AsInt;
        }

        if (N["v1"] != null)
        {
            ret.v1 = N["v1"].AsInt;
        }
        if (N["v2"] != null)
        {
            ret.v2 = N["v2"].AsInt;
        }
        return ret;
    }
}

/// <summary>
/// Per-field dirty record. Its first ToJsonLite after construction with firstCreate true writes the
/// whole object instead of field deltas.
/// </summary>
public class StorageWorldChef : StorageItem
{
    /// <summary>
    /// Set only by the bool constructor; Parse uses the parameterless one, so loaded records start
    /// with false.
    /// </summary>
    protected bool isFirstCreated = false;

    public StorageWorldChef()
    {
    }

    public StorageWorldChef(bool firstCreate)
    {
        isFirstCreated = firstCreate;
    }

    /// <summary>
    /// These initial values are what a new record holds and what Parse keeps for missing keys: id
    /// 1, stage 1, rank -1, reward 0, lastShowRank -1.
    /// </summary>
    private int _id = 1;
    protected StorageDirtyFlag idFlag = new StorageDirtyFlag();
    public int id
    {
        get
        {
            return _id;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                idFlag.isDirty = true;
                IsDirty = true;
            }
            _id = value;
        }
    }

    private int _stage = 1;
    protected StorageDirtyFlag stageFlag = new StorageDirtyFlag();
    public int stage
    {
        get
        {
            return _stage;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                stageFlag.isDirty = true;
                IsDirty = true;
            }
            _stage = value;
        }
    }

    private int _rank = -1;
    protected StorageDirtyFlag rankFlag = new StorageDirtyFlag();
    public int rank
    {
        get
        {
            return _rank;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                rankFlag.isDirty = true;
                IsDirty = true;
            }
            _rank = value;
        }
    }

    public int c1 = 0;
    public int c2 = 0;
    protected StorageDirtyFlag countFlag = new StorageDirtyFlag();
    /// <summary>
    /// Stored as the same random c1/c2 split used for the currency amounts, with the same early
    /// return and clamping at 0, but no event is raised.
    /// </summary>
    public int count
    {
        get
        {
            return c1 + c2;
        }
        set
        {
            if (value == count)
            {
                return;
            }
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                countFlag.isDirty = true;
                IsDirty = true;
            }
            if (value <= 0)
            {
                c1 = 0;
                c2 = 0;
            }
            else
            {
                c2 = Mathf.FloorToInt(UnityEngine.Random.Range(0.1f, 0.9f) * value);
                c1 = value - c2;
            }
        }
    }

    private int _reward = 0;
    protected StorageDirtyFlag rewardFlag = new StorageDirtyFlag();
    public int reward
    {
        get
        {
            return _reward;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                rewardFlag.isDirty = true;
                IsDirty = true;
            }
            _reward = value;
        }
    }

    private int _lastShowRank = -1;
    protected StorageDirtyFlag lastShowRankFlag = new StorageDirtyFlag();
    public int lastShowRank
    {
        get
        {
            return _lastShowRank;
        }
        set
        {
            if (IsDirtyActive && StorageDirtyFlag.isDirtyActive)
            {
                lastShowRankFlag.isDirty = true;
                IsDirty = true;
            }
            _lastShowRank = value;
        }
    }

    /// <summary>
    /// Checks the base flag and then each field flag, returning on the first one that is set. The
    /// setter changes only the base flag.
    /// </summary>
    public override bool IsDirty
    {
        get 
        {
            if (flag.isDirty)
            {
                return true;
            }
            if (idFlag.isDirty)
            {
                return true;
            }
            if (stageFlag.isDirty)
            {
                return true;
            }
            if (rankFlag.isDirty)
            {
                return true;
            }
            if (countFlag.isDirty)
            {
                return true;
            }
            if (rewardFlag.isDirty)
            {
                return true;
            }
            if (lastShowRankFlag.isDirty)
            {
                return true;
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
            if (flag.isAutoDirty)
            {
                return true;
            }
            if (idFlag.isAutoDirty)
            {
                return true;
            }
            if (stageFlag.isAutoDirty)
            {
                return true;
            }
            if (rankFlag.isAutoDirty)
            {
                return true;
            }
            if (countFlag.isAutoDirty)
            {
                return true;
            }
            if (rewardFlag.isAutoDirty)
            {
                return true;
            }
            if (lastShowRankFlag.isAutoDirty)
            {
                return true;
            }


            return false;
        }
        set
        {
            flag.isAutoDirty = value;
            idFlag.isAutoDirty = value;
            stageFlag.isAutoDirty = value;
            rankFlag.isAutoDirty = value;
            countFlag.isAutoDirty = value;
            rewardFlag.isAutoDirty = value;
            lastShowRankFlag.isAutoDirty = value;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
        idFlag.Merge();
        stageFlag.Merge();
        rankFlag.Merge();
        countFlag.Merge();
        rewardFlag.Merge();
        lastShowRankFlag.Merge();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
        idFlag.CacheAndReset();
        stageFlag.CacheAndReset();
        rankFlag.CacheAndReset();
        countFlag.CacheAndReset();
        rewardFlag.CacheAndReset();
        lastShowRankFlag.CacheAndReset();
    }

    /// <summary>
    /// On a record created with firstCreate true, the first call writes ToJson() whole under key
    /// and clears isFirstCreated. Later calls send only flagged fields such as "key.rank", and a
    /// count change sends both c1 and c2.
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
            if (idFlag.isDirty)
            {
                var newKey = string.Format("{0}.{1}", key, "id");
                N[newKey] = id;
            }
            if (stageFlag.isDirty)
            {
                var newKey = string.Format("{0}.{1}", key, "stage");
                N[newKey] = stage;
            }
            if (rankFlag.isDirty)
            {
                var newKey = string.Format("{0}.{1}", key, "rank");
                N[newKey] = rank;
            }
            if (countFlag.isDirty)
            {
                var newKey = string.Format("{0}.{1}", key, "c1");
                N[newKey] = c1;

                newKey = string.Format("{0}.{1}", key, "c2");
                N[newKey] = c2;
            }
            if (rewardFlag.isDirty)
            {
                var newKey = string.Format("{0}.{1}", key, "reward");
                N[newKey] = reward;
            }
            if (lastShowRankFlag.isDirty)
            {
                var newKey = string.Format("{0}.{1}", key, "lastShowRank");
                N[newKey] = lastShowRank;
            }
        }
    }

    /// <summary>
    /// Reads through the properties, whose getters have no side effects, so the output matches the
    /// backing fields.
    /// </summary>
    public JSONNode ToJson()
    {
        var ret = new JSONObject();
        ret["id"] = id;
        ret["stage"] = stage;
        ret["rank"] = rank;
        ret["c1"] = c1;
        ret["c2"] = c2;
        ret["reward"] = reward;
        ret["lastShowRank"] = lastShowRank;
        return ret;
    }

    /// <summary>
    /// Values go straight to the backing fields and to c1/c2, so no flag is raised and the stored
    /// count split is kept as it was.
    /// </summary>
    public static StorageWorldChef Parse(JSONNode N)
    {
        var ret = new StorageWorldChef();
        if (N["id"] != null)
        {
            ret._id = N["id"].AsInt;
        }
        if (N["stage"] != null)
        {
            ret._stage = N["stage"].AsInt;
        }
        if (N["rank"] != null)
        {
            ret._rank = N["rank"].AsInt;
        }
        if (N["c1"] != null)
        {
            ret.c1 = N["c1"].AsInt;
        }
        if (N["c2"] != null)
        {
            ret.c2 = N["c2"].AsInt;
        }
        if (N["reward"] != null)
        {
            ret._reward = N["reward"].AsInt;
        }
        if (N["lastShowRank"] != null)
        {
            ret._lastShowRank = N["lastShowRank"].AsInt;
        }
        return ret;
    }
}

/// <summary>
/// A changed bit plus a cached copy: CacheAndReset moves the current state into isDirtyLast, and
/// Merge brings it back if nothing has set the bit since.
/// </summary>
public class StorageDirtyFlag
{
    /// <summary>
    /// Global switch checked by every flag-owning setter; while it is off, setters store values
    /// without raising any flag.
    /// </summary>
    public static bool isDirtyActive = true;
            
    public bool isAutoDirty = true;

    private bool _isDirty = false;

    public bool isDirty
    {
        get
        {
            return _isDirty;
        }
        set
        {
            _isDirty = value;
            // Only a true value with isAutoDirty on reaches StorageManager, so CacheAndReset and
            // Reset clear the bit without calling the manager.
            if (value && isAutoDirty)
            {
                SingletonPersistent<StorageManager>.Instance.SetDirty(true);
            }
        }
    }

    public bool isDirtyLast = false;

    public void CacheAndReset()
    {
        isDirtyLast = isDirty;
        isDirty = false;
    }

    /// <summary>
    /// Clears both the bit and the cached copy, so a following Merge has nothing to restore.
    /// </summary>
    public void Reset()
    {
        isDirty = false;
        isDirtyLast = false;
    }

    public void Cache()
    {
        isDirtyLast = isDirty;
    }

    /// <summary>
    /// Leaves a set bit alone; otherwise it copies isDirtyLast back in, which calls
    /// StorageManager.SetDirty again when that copy is true and isAutoDirty is on. For example:
    /// dirty, then CacheAndReset (isDirty false, last true), then Merge makes isDirty true again.
    /// </summary>
    public void Merge()
    {
        if (!isDirty)
        {
            isDirty = isDirtyLast;
        }
    }
}
