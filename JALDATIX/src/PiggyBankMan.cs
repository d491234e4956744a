/*
 * Tracks a time-limited piggy bank that collects a share of level-win gems up to a limit and can
 * be bought out once it holds a base amount. init must run first: it picks the config whose unlock
 * window contains the current time and loads that config's saved progress. After that, level hooks
 * add gems, and each change is written back to storage through flush. Buying goes through the
 * store, or in debug mode records a fake purchase and claims at once. Claiming grants the gems,
 * resets the count and raises PiggyBankClaimed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PiggyBankMan : Singleton<PiggyBankMan>
{
    /// <summary>
    /// -1 means not unlocked; isUnlock treats any value of 0 or more as unlocked, and tryToUnlock
    /// sets it to 0.
    /// </summary>
    private int storedGems = -1;

    private PiggyBankCfg _config;
    private int buyTimes;
    private int lastStoredGems;
    private int gemsGotThisLevel;
    private long unlockTimstamp;
    private bool isUnlockInThisSession;
    private bool buyStateChanged;

    public void init()
    {
        // 1. get config
        S2CLogin loginData = Singleton<LoginManager>.Instance.LoginProtocol;
        if (loginData != null && loginData.data.config != null
            && loginData.data.config.piggybank.Count > 0)
        {
            int now = NewTimeUtils.GetLocalStableTime();
            foreach (PiggyBankCfg cfg in loginData.data.config.piggybank)
            {
                // The first config whose window includes now is used; both bounds are inclusive.
                if (now >= cfg.unlockStartTime && now <= cfg.unlockEndTime)
                {
                    // valid config.
                    _config = cfg;
                    break;
                }
            }
        }

        // Without a matching config nothing is loaded, and the methods that check _config report
        // the bank as unavailable.
        if (_config == null)
        {
            return;
        }

        // 2. get storage data.
        string id = getInstanceId();

        PiggyBankItem item;
        if (SingletonPersistent<StorageManager>.Instance.GetStorage().piggybank.piggyBankData.TryGetValue(id, out item))
        {
            storedGems = item.storedGems;
            buyTimes = item.buyTimes;
            unlockTimstamp = item.unlockTimstamp;
            lastStoredGems = storedGems;
        }

        // 3. clear expired storage data
        if (!StringExtension.IsEmptyString(id))
        {
            clearExpiredStorageData(id);
        }
    }

    public string getInstanceId()
    {
        // if config not found, instance id is null
        if (_config == null)
        {
            return null;
        }

        // storage 中的id就是piggybank的配置id拼接的一个字符串.
        return "piggy-bank-" + _config.id;
    }

    private void clearExpiredStorageData(string instanceId)
    {
        Dictionary<string, PiggyBankItem> all = SingletonPersistent<StorageManager>.Instance.GetStorage().piggybank.piggyBankData;
        List<string> keys = new List<string>(all.Keys);
        foreach (string key in keys)
        {
            if (key != instanceId)
            {
                all.Remove(key);
            }
        }
    }

    public void onLevelStart()
    {
        // reset is got gems in level.
        gemsGotThisLevel = 0;
        // Records the count at level start so later calls can compare against it.
        lastStoredGems = storedGems;
    }

    public void onLevelSuccess(int bonusDiamond)
    {
        // 1. if piy-bank is not opened, no gems to add.
        if (!isProgressing())
        {
            return;
        }

        // 2. try get diamon
        int gems = tryGetGems(bonusDiamond);
        if (gems > 0)
        {
            Debug.Log("piggy-bank: add: " + gems + " to bank");
            // 3. add gems
            addGems(gems);

            Debug.Log("piggy-bank: after add, total in bank = " + storedGems);
        }
        else
        {
            Debug.Log("piggy-bank: no gems been added.");
        }
    }

    /// <summary>
    /// Returns 0 when no config is loaded; otherwise returns storedGems of the last entry
    /// enumerated in storage.
    /// </summary>
    public int getLastPhaseStoredGems()
    {
        int got = 0;

        if (_config != null)
        {
            foreach (KeyValuePair<string, PiggyBankItem> pair in SingletonPersistent<StorageManager>.Instance.GetStorage().piggybank.piggyBankData)
            {
                got = pair.Value.storedGems;
            }
        }

        return got;
    }

    /// <summary>
    /// Grants the whole amount as one reward with prop id 1, then zeroes the count, adds one
    /// purchase toward maxBuyCount, saves, and announces the claim, which closes the main popup.
    /// </summary>
    public void claimGems()
    {
        int totalInBank = storedGems;
        if (_config == null)
        {
            totalInBank = getLastPhaseStoredGems();
        }

        Props reward = new Props()
        {
            id = 1,
            amount = totalInBank,
        };

        List<Props> rewardsList = new List<Props>();
        rewardsList.Add(reward);

        GameUtils.ShowReward(rewardsList, "buy_piggy_bank");

        // 2. reset gems
        storedGems = 0;
        lastStoredGems = 0;
        buyTimes++;
        flush();
        EventManager.Instance.Trigger<PiggyBankClaimed>().Data().Trigger();
    }

    public bool isOpen()
    {
        return false;
    }

    public bool haveTimesLeft()
    {
        // if no config, not valid.
        if (_config == null)
        {
            return false;
        }

        // -1 means endless.
        if (_config.maxBuyCount == -1)
        {
            return true;
        }

        // otherwise, check buy times.
        return buyTimes < _config.maxBuyCount;
    }

    public bool reachBase()
    {
        // if no config, not valid.
        if (_config == null)
        {
            return false;
        }

        return storedGems >= _config.buyBase;
    }

    public bool canCrushPiggyBank()
    {
        if (_config == null)
        {
            return false;
        }

        bool con2 = isProgressing(); // between open duration
        bool con3 = storedGems >= _config.buyBase; //reach base ? 
        return con2 && con3;
    }

    /// <summary>
    /// Converts level-win gems into bank gems in two tiers. Below buyBase each gem is worth
    /// baseFactor, and the result is capped so the bank stops exactly at buyBase; any excess in
    /// that step is not carried into the next tier. From buyBase on, limitFactor applies and the
    /// cap is limit. For example, with buyBase 100, 90 stored, a win of 5 and baseFactor 3: 90+15
    /// passes 100, so 10 is returned. A bank already at limit gets 0.
    /// </summary>
    public int tryGetGems(int winGems)
    {
        if (_config == null)
        {
            Debug.Log("piggy-bank: invalid win gems.");
            return 0;
        }

        int _buyBase = _config.buyBase;
        int _limit = _config.limit;
        int base_factor = _config.baseFactor;
        int limit_factor = _config.limitFactor;
        int transform = winGems * base_factor + storedGems;
        if (storedGems < _buyBase)
        {
            if (transform < _buyBase)
                return winGems * base_factor;
            else
                return _buyBase - storedGems;
        }
        else
        {
            if (storedGems + winGems * limit_factor < _limit)
                return winGems * limit_factor;
            else
                return _limit - storedGems;
        }
    }

    public void addGems(int delta)
    {
        if (!isProgressing())
        {
            Debug.Log("piggy-bank: failed to add gems due to not unlock");
            return;
        }

        if (delta <= 0)
        {
            Debug.Log("piggy-bank: invalid delta added.");
            return;
        }

        // 2. add storedGems
        lastStoredGems = storedGems;
        int total = storedGems + delta;
        // Clamped to limit; tryGetGems normally keeps the total within it already.
        if (total >= _config.limit)
        {
            total = _config.limit;
        }

        storedGems = total;
        // Overwritten rather than accumulated, so it holds only the latest add.
        gemsGotThisLevel = delta;
        flush();

        // 3. update buy state
        updateBuyState();
    }

    /// <summary>
    /// Sets the flag only when the latest change crosses buyBase, or moves from between buyBase and
    /// limit up to limit; any other call clears it. For example, with base 100 and limit 300, going
    /// from 90 to 120 sets it and going from 120 to 150 clears it. The flag otherwise stays until
    /// resetBuyStateChanged.
    /// </summary>
    public void updateBuyState()
    {
        if (_config == null)
        {
            return;
        }

        if (lastStoredGems < _config.buyBase
            && storedGems >= _config.buyBase)
        {
            Debug.Log("piggy-bank: update buy state, from can-not-buy to can-buy");
            // can-not-buy --> can-buy
            buyStateChanged = true;
        }
        else if (lastStoredGems >= _config.buyBase
            && lastStoredGems < _config.limit
            && storedGems >= _config.limit)
        {
            Debug.Log("piggy-bank: update buy state, from can-buy to full");
            // can-buy --> full
            buyStateChanged = true;
        }
        else
        {
            buyStateChanged = false;
        }
    }

    public bool getIsBuyStateChanged()
    {
        return buyStateChanged;
    }

    public void resetBuyStateChanged()
    {
        Debug.Log("piggy-bank: reset buy state");
        buyStateChanged = false;
    }

    public int getStoredGems()
    {
        return storedGems;
    }

    public int getLastStoredGems()
    {
        return lastStoredGems;
    }

    public int getGemsGotInLevel()
    {
        return gemsGotThisLevel;
    }

    public void resetGemsGotInLevel()
    {
        gemsGotThisLevel = 0;
    }

    public bool getIsUnlockInThisSession()
    {
        return isUnlockInThisSession;
    }

    public void resetIsUnlockInThisSession()
    {
        Debug.Log("piggy-bank: reset is unlock in session state. :)");
        isUnlockInThisSession = false;
    }

    /// <summary>
    /// Reads _config.unlockLevel directly, so a config must already be loaded.
    /// </summary>
    public bool canUnlock()
    {
        // 1. if level pass
        bool lp = Singleton<MainDataManager>.Instance.isLevelPass(_config.unlockLevel);

        // 2. if is open by config
        bool open = isOpen();

        // 3. if have backup times left
        bool left = haveTimesLeft();

        return lp && open && left;
    }

    public bool isUnlock()
    {
        // 1. already unlocked once, (always unlock)
        if (storedGems >= 0)
        {
            return true;
        }

        return false;
    }

    public void resetLastStoredGems()
    {
        lastStoredGems = storedGems;
    }

    public bool isStoredGemsFull()
    {
        return false;
    }

    public string getCrushStateString()
    {
        // 1. if full
        if (isStoredGemsFull())
        {
            return "full";
        }

        // 2. if can be crushed
        if (canCrushPiggyBank())
        {
            return "canbuy";
        }

        // 3. else
        return "cantbuy";
    }

    public int getProgressingTimeLeft()
    {
        // if no config, not valid.
        if (_config == null)
        {
            return 0;
        }

        // Time left until the config's unlockEndTime by server time, floored at 0. isProgressing
        // needs this to be positive and the bank to be unlocked.
        return Math.Max(_config.unlockEndTime - NewTimeUtils.GetServerTime(), 0);
    }

    public bool isProgressing()
    {
        // if no config, not valid.
        if (_config == null)
        {
            return false;
        }

        return getProgressingTimeLeft() > 0 && isUnlock();
    }

    public void crushPiggyBank()
    {
        // Does nothing unless the bank is progressing and holds at least buyBase gems.
        if (!canCrushPiggyBank())
        {
            Debug.Log("piggy-bank: cannot crush piggy bank.!");
            return;
        }

        // 1. check purchase right
        TableShop shopData = TableManager.GetShopByID(_config.shopItemId);

        // On the store path only the purchase is started; claimGems is not called here.
        if (!Singleton<StoreManager>.Instance.useDebugMode())
        {
            // 1.1 not dev, do buy
            Singleton<StoreManager>.Instance.BuyProduct(shopData);
        }
        else
        {
            // debug version
            // 1.2 is dev, add to fake state
            StorageAd ad = SingletonPersistent<StorageManager>.Instance.GetStorage().ad;
            if (ad.rm != 1)
            {
                ad.rm = 1;
            }
            StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            currency.tp += shopData.price;
            currency.tc += 1;
            SingletonPersistent<StorageManager>.Instance.SetUploadImmediately();
            claimGems();
        }
    }

    public PiggyBankCfg getConfig()
    {
        return _config;
    }

    /// <summary>
    /// Unlocks only when this instance has no saved entry and canUnlock passes. The fresh state is
    /// saved at once, and isUnlockInThisSession stays raised until resetIsUnlockInThisSession
    /// clears it.
    /// </summary>
    public void tryToUnlock()
    {
        if (_config == null)
        {
            return;
        }

        // get id from config
        string instanceId = getInstanceId();

        PiggyBankItem item = null;
        bool existInStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().piggybank.piggyBankData.TryGetValue(instanceId, out item);

        if (existInStorage == false
            && canUnlock())
        {
            storedGems = 0;
            buyTimes = 0;
            unlockTimstamp = NewTimeUtils.GetServerTime();
            lastStoredGems = 0;
            isUnlockInThisSession = true;
            flush();
            Debug.Log("piggy-bank: unlock the piggybank feature. :)");
        }
    }

    /// <summary>
    /// Needs a loaded config; the price is written with a dollar sign and fixed-point formatting,
    /// so 4.99 becomes "$4.99".
    /// </summary>
    public string getPrice()
    {
        // 1. get product cfg: TableShop
        TableShop shopData = TableManager.GetShopByID(_config.shopItemId);

        // 2. assemble -- currency-type + price
        return string.Format("{0}{1:F}", "$", shopData.price);
    }

    /// <summary>
    /// Writes a new item under the instance id, replacing any earlier entry. It is skipped when no
    /// config supplies an id.
    /// </summary>
    public void flush()
    {
        string id = getInstanceId();

        if (StringExtension.IsEmptyString(id))
        {
            return;
        }

        PiggyBankItem item = new PiggyBankItem()
        {
            storedGems = storedGems,
            buyTimes = buyTimes,
            unlockTimstamp = unlockTimstamp,
            instanceId = id,
        };
        SingletonPersistent<StorageManager>.Instance.GetStorage().piggybank.piggyBankData[id] = item;
    }
}
