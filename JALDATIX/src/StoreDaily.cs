/*
 * Keeps the daily store's per-day state: which boxes are offered, how many times each has been
 * bought, which prop ids fill the coin and diamond prop boxes, and what they cost. The constructor
 * loads the persisted storage and the config rows, parses the two prop price lists, and runs
 * CheckAndRefresh. When a new refresh day starts, or while the store is still locked,
 * CheckAndRefresh zeroes the counters, rerolls the prop boxes and rebuilds the box list. The UI
 * reads state through GetDailyBoxsList, CanBuyCount and GetPrice, and records purchases through
 * BuyBox.
 */
using System;
using System.Collections.Generic;
using JALDATIX;

public class StoreDaily
{
    public enum StoreDailyBoxType
    {
        FreeBox = 1,
        CoinBox = 2,
        CoinPropBox = 3,
        DiamondPropBox = 4,
        FreeAdBox = 5
    }

    private StorageDailyStore m_Storage;
    private List<TableDailyStore> m_Config;
    private List<PropsCost> m_CoinPropsCost;
    private List<PropsCost> m_DiamondPropsCost;

    public int Now
    {
        get{
            return NewTimeUtils.GetLocalStableTime();
        }
    }

    /// <summary>
    /// One entry of a prop price list, parsed from the JSON args of the CoinPropBox or
    /// DiamondPropBox config row; GetPrice looks entries up by prop id.
    /// </summary>
    [Serializable]
    public class PropsCost
    {
        public int id;
        public int cost;
    }

    public StoreDaily()
    {
        m_Storage = SingletonPersistent<StorageManager>.Instance.GetStorage().dailyStore;
        m_Config = TableManager.GetDailyStoreList();
        // Both prop box config rows must exist, because their args are read directly from the Find
        // result.
        m_CoinPropsCost = JsonHelper.FromListJson<PropsCost>(GetStoreDailyBox(StoreDailyBoxType.CoinPropBox).args);
        m_DiamondPropsCost = JsonHelper.FromListJson<PropsCost>(GetStoreDailyBox(StoreDailyBoxType.DiamondPropBox).args);

        // Builds the list from the stored state first; CheckAndRefresh rebuilds it again only when
        // it resets the day.
        RefreshDailyBoxsList();

        CheckAndRefresh();
    }

    public TableDailyStore GetStoreDailyBox(StoreDailyBoxType type)
    {
        // Matches the config id against the enum's numeric value, so CoinBox finds the row with id
        // 2; returns null when no row matches.
        return m_Config.Find(obj => obj.id == (int)type);
    }

    public bool IsOpen()
    { 
        return GameUtils.IsPassLevel(Singleton<Globals>.Instance.V.dailyStoreOpenLimit);
    }
    //-----------------------打开商店操作------------
    public bool CheckAndRefresh()
    {
        // Timestamp of the current refresh point; it is stored in dt after a reset and compared by
        // day on later calls.
        int refreshTime = NewTimeUtils.UtcDateTimeToTimeStamp(NewTimeUtils.GetRefreshDataTime());

        // While the store is locked, this test fails on every call, so each call resets the state
        // and returns true.
        if (IsOpen() && Utils.IsSameDay(refreshTime, m_Storage.dt))
        {
            //同一天且已解锁
            return false;
        }
        // dp is emptied because RefreshDiamondBox appends one fresh counter per diamond box.
        m_Storage.f = 0;
        m_Storage.fd = 0;
        m_Storage.c = 0;
        m_Storage.cp = 0;
        m_Storage.dp.Clear();
        // RefreshCoinBox must run first, because RefreshDiamondBox and RefreshDailyBoxsList both
        // branch on whether cpBox is empty.
        RefreshCoinBox();
        RefreshDiamondBox();
        RefreshDailyBoxsList();

        m_Storage.dt = refreshTime;
        return true;
    }

    public int GetCountDown(out bool isRefresh)
    {
        // Seconds until the next refresh, taken before CheckAndRefresh runs; isRefresh tells the
        // caller whether the day's state was just reset.
        int countDown = (int)(NewTimeUtils.GetNextRefreshUTCTime() - NewTimeUtils.GetServerUTCDateTime()).TotalSeconds;
        isRefresh = CheckAndRefresh();
        return countDown;
    }

    //------------------一键购买--------------

    private List<StoreDailyBoxType> m_DailyBoxsList = new List<StoreDailyBoxType>();

    /// <summary>
    /// Rebuilt on every call, but the same list instance is returned, so callers holding it see
    /// later rebuilds.
    /// </summary>
    public List<StoreDailyBoxType> GetDailyBoxsList()
    {
        RefreshDailyBoxsList();

        return m_DailyBoxsList;
    }

    /// <summary>
    /// Always yields six slots: slot 0 is the free or free-ad box and slot 1 the coin box. The rest
    /// is either four diamond prop boxes, or one coin prop box plus three diamond prop boxes. The
    /// diamond boxes, in list order, map to the dp counters and dpBox pairs.
    /// </summary>
    public void RefreshDailyBoxsList()
    { 
        m_DailyBoxsList.Clear();

        m_DailyBoxsList.Add(StoreDailyBoxType.FreeBox);

        // Example: with f equal to the free box buyCount and ad views left, slot 0 becomes
        // FreeAdBox; if both are used up, it stays FreeBox.
        if (CanBuyCount(StoreDailyBoxType.FreeBox) == 0 && CanBuyCount(StoreDailyBoxType.FreeAdBox) > 0)
        {
            m_DailyBoxsList[0] = StoreDailyBoxType.FreeAdBox;
        }

        m_DailyBoxsList.Add(StoreDailyBoxType.CoinBox);

        if (m_Storage.cpBox.Count == 0)
        {
            m_DailyBoxsList.Add(StoreDailyBoxType.DiamondPropBox);
            m_DailyBoxsList.Add(StoreDailyBoxType.DiamondPropBox);
            m_DailyBoxsList.Add(StoreDailyBoxType.DiamondPropBox);
            m_DailyBoxsList.Add(StoreDailyBoxType.DiamondPropBox);
        }
        else
        {
            m_DailyBoxsList.Add(StoreDailyBoxType.CoinPropBox);
            m_DailyBoxsList.Add(StoreDailyBoxType.DiamondPropBox);
            m_DailyBoxsList.Add(StoreDailyBoxType.DiamondPropBox);
            m_DailyBoxsList.Add(StoreDailyBoxType.DiamondPropBox);
        }
    }

    /// <summary>
    /// Chooses up to two prop ids for the coin prop box from those the player holds fewer than
    /// three of.
    /// </summary>
    private void RefreshCoinBox()
    {
        //当道具小于3个时才可以在这里购买
        //{六角星，魔法星，神奇火箭，免费旋转卡，幻影火箭}
        int[] ints = new int[] {6, 8, 9, 10, 13};

        List<int> canBuyList = new List<int>();

        foreach (var i in ints)
        {
            if (Singleton<CurrencyManager>.Instance.GetPropsCount(i) < 3)
            {
                canBuyList.Add(i);
            }
        }

        if (canBuyList.Count < 1)
        {
            // No candidates leaves cpBox empty, which removes the coin prop box from the list and
            // raises the diamond box count to four.
            m_Storage.cpBox = new List<int>();
        }
        else
        {
            m_Storage.cpBox.Clear();

            if (canBuyList.Count == 1)
            {
                // A single candidate is paired with id 3.
                m_Storage.cpBox.Add(canBuyList[0]);
                m_Storage.cpBox.Add(3);
            }
            else if (canBuyList.Count == 2)
            {
                m_Storage.cpBox.Add(canBuyList[0]);
                m_Storage.cpBox.Add(canBuyList[1]);
            }
            else
            {
                // Example: candidates {6, 8, 9} become the pool {6, 8, 9, 3}; the first pick draws
                // from four, it is removed, and the second draws from the remaining three, so the
                // two ids differ.
                canBuyList.Add(3);
                //随机抽两个道具，要排除购买的道具
                int random1 = UnityEngine.Random.Range(0, canBuyList.Count);
                m_Storage.cpBox.Add(canBuyList[random1]);
                canBuyList.Remove(canBuyList[random1]);
                int random2 = UnityEngine.Random.Range(0, canBuyList.Count);
                m_Storage.cpBox.Add(canBuyList[random2]);
            }
            m_Storage.cpBox = m_Storage.cpBox;
        }
    }

    /// <summary>
    /// Sets the diamond box discount and fills dpBox with two prop ids per diamond box. Candidates
    /// held fewer than three times come first, then random ids from the full set.
    /// </summary>
    private void RefreshDiamondBox()
    {
        //钻石礼品：x个道具和x/2个道具
        int[] ints = {6, 7, 8, 9, 10, 11, 12, 13};
        List<int> list = new List<int>(ints);
        List<int> canBuyList = new List<int>();
       
        foreach (var i in list)
        {
            if (Singleton<CurrencyManager>.Instance.GetPropsCount(i) < 3)
            {
                canBuyList.Add(i);
            }
        }

        //刷新折扣
        if (canBuyList.Count <= 1)
        {
            m_Storage.dpOff = 80;
        }
        else
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            if (rnd >= 0 && rnd < 30)
            {
                m_Storage.dpOff = 50;
            }
            else
            {
                m_Storage.dpOff = 80;
            }
        }

        m_Storage.dpBox.Clear();
        // Eight ids for four diamond boxes when there is no coin prop box, otherwise six for
        // three, matching the pairs GetPrice reads.
        int count = m_Storage.cpBox.Count == 0 ? 8 : 6;

        // Because CheckAndRefresh cleared dp, this leaves three or four zero counters, one per
        // diamond box.
        for (int i = 0; i < 3; i++)
        {
            m_Storage.dp.Add(0);
        }

        if (m_Storage.cpBox.Count == 0)
        {
            m_Storage.dp.Add(0);
        }
        // Each pick is also removed from list, so the top-up pass below cannot repeat an id.
        if (canBuyList.Count > 0)
        {
            //过滤待购买列表中未购物goods
            do
            {
                int rnd = UnityEngine.Random.Range(0, canBuyList.Count);
                int a = canBuyList[rnd];
                m_Storage.dpBox.Add(a);
                canBuyList.Remove(a);
                list.Remove(a);
            }
            while (m_Storage.dpBox.Count < count && canBuyList.Count > 0);
        }

        // Example: with two candidates and count 6, two ids come from candidates and four from the
        // six ids left in list; all ids are distinct.
        if (m_Storage.dpBox.Count < count)
        {
            do
            {
                int rnd = UnityEngine.Random.Range(0, list.Count);
                int a = list[rnd];
                m_Storage.dpBox.Add(a);
                list.Remove(a);
            }
            while (m_Storage.dpBox.Count < count && list.Count > 0);
        }

        m_Storage.dpBox = m_Storage.dpBox;
        m_Storage.dp = m_Storage.dp;
    }

    /// <summary>
    /// Logs the name and held count of each of the eight diamond box prop ids.
    /// </summary>
    private void DebugOutPut()
    { 
        //{6, 7, 8, 9, 10, 11, 12, 13}
        List<int> dlist = new List<int>();
        dlist.Add(6);
        dlist.Add(7);
        dlist.Add(8);
        dlist.Add(9);
        dlist.Add(10);
        dlist.Add(11);
        dlist.Add(12);
        dlist.Add(13);
        
        foreach (int i in dlist)
        {
            int propCount = Singleton<CurrencyManager>.Instance.GetPropsCount(i);
            string name = TableManager.GetPropsByID(i).note;
            UnityEngine.Debug.LogFormat("QA-DEBUG: 道具名称:{0} 道具数量:{1}", name, propCount);
        }
    }

    /// <summary>
    /// Remaining purchases are the config buyCount minus that type's counter, for example buyCount
    /// 1 with f at 1 gives 0. A missing config row gives 0, and index selects the dp counter for a
    /// diamond box.
    /// </summary>
    public int CanBuyCount(StoreDailyBoxType type, int index = 0)
    {
        TableDailyStore config = GetStoreDailyBox(type);
        if (config == null)
        {
            return 0;
        }

        int count = 0;
        switch (type)
        {
            case StoreDailyBoxType.FreeBox:
                count = config.buyCount - m_Storage.f;
                break;
            case StoreDailyBoxType.FreeAdBox:
                count = config.buyCount - m_Storage.fd;
                break;
            case StoreDailyBoxType.CoinBox:
                count = config.buyCount - m_Storage.c;
                break;
            case StoreDailyBoxType.CoinPropBox:
                count = config.buyCount - m_Storage.cp;
                break;
            case StoreDailyBoxType.DiamondPropBox:
                count = config.buyCount - m_Storage.dp[index];
                break;
        }
        return count;
    }

    /// <summary>
    /// Only increments a counter, and only while CanBuyCount is positive; charging and granting
    /// rewards are left to the caller.
    /// </summary>
    public void BuyBox(StoreDailyBoxType type, int index = 0)
    {
        if (CanBuyCount(type, index) > 0)
        {
            switch (type)
            {
                case StoreDailyBoxType.FreeBox:
                    m_Storage.f += 1;
                    break;
                case StoreDailyBoxType.FreeAdBox:
                    m_Storage.fd += 1;
                    break;
                case StoreDailyBoxType.CoinBox:
                    m_Storage.c += 1;
                    break;
                case StoreDailyBoxType.CoinPropBox:
                    m_Storage.cp += 1;
                    break;
                case StoreDailyBoxType.DiamondPropBox:
                    var count = m_Storage.dp[index];
                    m_Storage.dp[index] = count + 1;
                    m_Storage.dp = m_Storage.dp;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// FreeAdBox and any other type not listed return an empty string.
    /// </summary>
    public string GetBoxName(StoreDailyBoxType type)
    {
        string name = "";
        switch (type)
        {
            case StoreDailyBoxType.FreeBox:
                name = Localization.L(EnumTextKey.UI_dailydeals_content1);
                break;
            case StoreDailyBoxType.CoinBox:
                name = Localization.L(EnumTextKey.UI_dailydeals_content2);
                break;
            case StoreDailyBoxType.CoinPropBox:
            case StoreDailyBoxType.DiamondPropBox:
                name = Localization.L(EnumTextKey.UI_dailydeals_content4);
                break;
            default:
                break;
        }
        return name;
    }

    public string GetBoxTip(StoreDailyBoxType type)
    {
        string tip = "";
        switch (type)
        {
            case StoreDailyBoxType.FreeBox:
            case StoreDailyBoxType.FreeAdBox:
                tip = Localization.L(EnumTextKey.UI_dailydeals_tips1);
                break;
            case StoreDailyBoxType.CoinBox:
                tip = Localization.L(EnumTextKey.UI_dailydeals_tips2);
                break;
            case StoreDailyBoxType.CoinPropBox:
            case StoreDailyBoxType.DiamondPropBox:
                tip = Localization.L(EnumTextKey.UI_dailydeals_tips4);
                break;
            default:
                break;
        }
        return tip;
    }

    /// <summary>
    /// CoinBox uses the config's costDiamond, and the free boxes return 0. CoinPropBox sums the
    /// coin price list entry of each id in cpBox. DiamondPropBox sums the pair at dpBox[2*index]
    /// and dpBox[2*index+1], so index 1 reads positions 2 and 3. Every id must have a price entry.
    /// </summary>
    public int GetPrice(StoreDailyBoxType type, int index = 0)
    {
        int totalCost = 0;
        switch (type)
        {
            case StoreDailyBoxType.CoinBox:
                totalCost = GetStoreDailyBox(type).costDiamond;
                break;
            case StoreDailyBoxType.CoinPropBox:
                foreach (int id in m_Storage.cpBox)
                {
                    var single = m_CoinPropsCost.Find(obj => obj.id == id);
                    totalCost += single.cost;
                }
                break;
            case StoreDailyBoxType.DiamondPropBox:
                for (int i = index * 2; i <= (index * 2 + 1); i++)
                {
                    int id = m_Storage.dpBox[i];
                    var single = m_DiamondPropsCost.Find(obj => obj.id == id);
                    totalCost += single.cost;
                }
                break;
            default:
                break;
        }
        return totalCost;
    }

    public void Clear()
    {
        //do nothing
    }
}
