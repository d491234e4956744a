/*
 * Holds in-memory session state shared across screens: the last entered level and map, island
 * flags, pending rewards, level prop usage and the bonuses of the worn avatar. The prop and avatar
 * holders are created lazily and then reused. It also gates the rate-us and remove-ads popups by
 * keeping the last show time as a string in local storage and allowing one show per calendar day;
 * remove-ads also needs a one-shot flag set after an interstitial on level success. Consecutive
 * fail counts on one level are compared with config thresholds to decide recommendations.
 */
using System.Collections.Generic;
using System;

public class BackgroundDataManager : Singleton<BackgroundDataManager>
{
    public List<int> CurrentCompleteNewLevel = new List<int>();
    public List<LetterRewards> RewardsList;
    public int LastEnterLevelId = -1;
    public int LastEnterMapId = -1;
    public int MaxLevelId = -1;
    public bool IsInIsland = true;
    public bool IsFirstEnterIsland = true;
    public LevelResult PreLevelResult;
    public int IslandShowCount = 0;
    public int MinUpdateVersion = -1;
    public int TargetUpdateVersion = -1;
    public bool IsLevelSuccessBack = false;
    public bool m_HasUnreadMessage;
    public bool IsTestSocial;
    public bool IsBonusLevel;

    private LevelPropsInfo m_UseLevelPropsInfo;

    /// <summary>
    /// Creates the holder on first call and returns the same object afterwards, so changes made by
    /// one caller are seen by all.
    /// </summary>
    public LevelPropsInfo UseLevelPropsInfo()
    {
        if (m_UseLevelPropsInfo == null)
        {
            m_UseLevelPropsInfo = new LevelPropsInfo();
        }
        return m_UseLevelPropsInfo;
    }

    public class LevelPropsInfo
    {
        public const int Unused = 0;
        public const int Used = 1;
        public const int Unlimited = 2; // 无限使用

        /// <summary>
        /// Holds Unused, Used or Unlimited; UseSuperCooker treats both Used and Unlimited as in
        /// use.
        /// </summary>
        public int SuperCookerState = 0; // 0 是未使用， 1是已经使用，2是无限次使用
        public int DoubleCoinsState = 0;
        public int InstanceState = 0;
        public int FastFeetState = 0;

        public int InstanceValue = 0;
        public int FastFeetValue = 0;
        public int UseDiamondCookCount = 0;
        
        public bool UseSuperCooker
        {
            get
            {
                return this.SuperCookerState != 0;
            }
        }
        public bool UseDoubleCoins
        {
            get
            {
                return this.DoubleCoinsState != 0;
            }
        }

        /// <summary>
        /// Sets every state back to Unused and zeroes the counter and both values.
        /// </summary>
        public void Reset()
        {
            this.SuperCookerState = Unused;
            this.DoubleCoinsState = Unused;
            this.InstanceState = Unused;
            this.FastFeetState = Unused;
            this.UseDiamondCookCount = 0;
            this.InstanceValue = 0;
            this.FastFeetValue = 0;
        }
    }

    private AvataInfo m_UseAvataInfo;

    public AvataInfo UseAvataInfo()
    {
        if (m_UseAvataInfo == null)
        {
            m_UseAvataInfo = new AvataInfo();
        }
        return m_UseAvataInfo;
    }

    public class AvataInfo
    {
        public int SpeedAdd { get; set; }
        public int CoinsAdd { get; set; }

        /// <summary>
        /// Starts from zero each time so repeated calls don't stack bonuses, then adds the skills
        /// of the clothes, each adorn and the hair; table entries that aren't found are skipped.
        /// </summary>
        public void CalculateAvataInfo()
        {
            Reset();
            // Storage itself must exist here; only the avatar record is checked for null.
            StorageAvatar savatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
            if (savatar != null)
            {
                TableAvatar avatar = TableManager.GetAvatarByID(savatar.clothes);
                if (avatar != null)
                {
                    Calculate(avatar.skillType, avatar.skillValue);
                }
                // adorns is read without a null check, so the list must exist whenever the avatar
                // record does.
                for (int i = 0; i < savatar.adorns.Count; i++)
                {
                    TableAvatar avatar1 = TableManager.GetAvatarByID(savatar.adorns[i]);
                    if (avatar1 != null)
                    {
                        Calculate(avatar1.skillType, avatar1.skillValue);
                    }
                }
                TableAvatar avatar2 = TableManager.GetAvatarByID(savatar.hair);
                if (avatar2 != null)
                {
                    Calculate(avatar2.skillType, avatar2.skillValue);
                }
            }
        }

        private void Calculate(int skillType, int skillValue)
        {
            // Skill type 0 adds to speed, 1 adds to coins, and any other type is ignored; e.g.
            // clothes with speed 5 and hair with speed 3 give SpeedAdd 8.
            switch (skillType)
            {
                case 0:
                    SpeedAdd += skillValue;
                    break;
                case 1:
                    CoinsAdd += skillValue;
                    break;
            }
        }

        public void Reset()
        {
            SpeedAdd = 0;
            CoinsAdd = 0;
        }
    }

    /// <summary>
    /// Only a player whose liked value is 0 can be prompted. The special level and any hard level
    /// past map 1 show at once; levels up to the special one never show; the rest show at most once
    /// a day.
    /// </summary>
    public bool CanPopRateUs(TableLevel levelData)
    {
        var rate = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;
        if (rate != null && rate.liked == 0)
        {
            if (levelData.id == Singleton<Globals>.Instance.V.openRateUsSpecialLevel)
            {
                // Stamping the time here means the daily check below blocks another prompt later
                // the same day.
                LocalStorage.SetString(LastShowRateTimeKey, DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                return true;
            }
            if (levelData.mapId > 1 && levelData.flagHard == 1)
            {
                LocalStorage.SetString(LastShowRateTimeKey, DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                return true;
            }
            // e.g. with special level 20, level 20 shows, level 15 does not, and level 25 falls
            // through to the daily check.
            if (levelData.id <= Singleton<Globals>.Instance.V.openRateUsSpecialLevel)
            {
                return false;
            }
            var lastShowTimeStr = LocalStorage.GetString(LastShowRateTimeKey);
            // No stored time means the prompt has never been shown, so it shows now.
            if (string.IsNullOrEmpty(lastShowTimeStr))
            {
                LocalStorage.SetString(LastShowRateTimeKey, DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                return true;
            }
            DateTime lastShowTime;
            try
            {
                lastShowTime = DateTime.Parse(lastShowTimeStr);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogFormat("RateShowTime convert failed. exception = {0}", e.ToString());
                // A value that fails to parse falls back to a 1970 time, which passes the daily
                // check and gets overwritten.
                lastShowTime = NewTimeUtils.local1970;
            }
            // Only the calendar dates are compared, so a show late in the evening still allows
            // another one after midnight.
            if (lastShowTime.Date < DateTime.Now.Date)
            {
                LocalStorage.SetString(LastShowRateTimeKey, DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                return true;
            }
        }

        return false;
    }

    public void ClearNewUpgradeData()
    {
        // Clears the list of read upgrades by storing an empty string.
        SingletonPersistent<StorageManager>.Instance.GetStorage().newUpgrade.readNewUpgrades = "";
    }
    
    /// <summary>
    /// Write-only; CanPopRemoveAds reads the flag and clears it.
    /// </summary>
    public bool InternitialAdsShownInLevelSuccess
    {
        set { this._internitialAdsShownInLevelSuccess = value; }
    }
    
    private bool _internitialAdsShownInLevelSuccess;

    public int WaitingRemoveAdsIdx
    {
        get => _waitingRemoveAdsIdx;
        set => _waitingRemoveAdsIdx = value;
    }
    
    /// <summary>
    /// -1 means no index is waiting.
    /// </summary>
    private int _waitingRemoveAdsIdx = -1;
    private readonly string LastShowRateTimeKey = "__LastShowRateTime__";
    private readonly string StorageKeyRemoveAds = "__RemoveAdsShownTime__";
    public bool CanPopRemoveAds()
    {
        // With no interstitial shown on level success, nothing is shown and the stored time is
        // left as it is.
        if (!_internitialAdsShownInLevelSuccess)
        {
            return false;
        }

        // 初始化广告状态
        _internitialAdsShownInLevelSuccess = false;
        
        // The flag is already cleared, so each interstitial allows one check; after that the same
        // once-a-day rule as rate-us applies.
        var lastShowTimeStr = LocalStorage.GetString(StorageKeyRemoveAds);
        if (string.IsNullOrEmpty(lastShowTimeStr))
        {
            LocalStorage.SetString(StorageKeyRemoveAds, DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
            return true;
        }
        DateTime lastShowTime;
        try
        {
            lastShowTime = DateTime.Parse(lastShowTimeStr);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogFormat("RemoveAds time convert failed. exception = {0}", e.ToString());
            lastShowTime = NewTimeUtils.local1970;
        }

        if (lastShowTime.Date < DateTime.Now.Date)
        {
            LocalStorage.SetString(StorageKeyRemoveAds, DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Holds whatever the last SetServerSwitchFlag call passed, and is null until then.
    /// </summary>
    private SwitchFlag serverSwitchFlag;
    public void SetServerSwitchFlag(SwitchFlag flag)
    {
        this.serverSwitchFlag = flag;
    }

    public SwitchFlag GetServerSwitchFlag()
    {
        return this.serverSwitchFlag;
    }

    // 关卡挑战失败次数记录
    private int failLevelId = 0;
    /// <summary>
    /// Starts at 1 so the first failure on a newly tracked level counts as one.
    /// </summary>
    private int failCount = 1;

    /// <summary>
    /// A different level restarts the count at 1, while the same level again adds one; e.g. failing
    /// level 7 three times in a row gives 3.
    /// </summary>
    public void AddLevelFailCount(int levelId)
    {
        if (this.failLevelId != levelId)
        {
            this.failLevelId = levelId;
            this.failCount = 1;
            return;
        }

        this.failCount++;
    }

    public void ResetLevelFailCount()
    {
        this.failLevelId = 0;
        this.failCount = 1;
    }
    
    /// <summary>
    /// Only the level being tracked can be recommended; e.g. with hardLevelRecommend 2, a hard
    /// level returns true after its second straight failure.
    /// </summary>
    public bool IsLevelFailRecommend(int levelId, bool isHard)
    {
        if (this.failLevelId == levelId)
        {
            if (isHard)
            {
                return this.failCount >= Singleton<Globals>.Instance.V.hardLevelRecommend;
            }
            return this.failCount >= Singleton<Globals>.Instance.V.normalLevelRecommend;
        }
        return false;
    }
}
