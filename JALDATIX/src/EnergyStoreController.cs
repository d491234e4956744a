/*
 * Runs the energy shop popup. On open it works out today's diamond price for a refill from a
 * stored purchase record. While energy is not full, it shows a live countdown until the next
 * point. It offers a refill either for diamonds or by watching a rewarded ad. The purchase record
 * is read in Start and written back after each diamond refill, so the price tier advances with
 * every refill made on the same day. Ad-availability events are subscribed in Start and
 * unsubscribed in OnDestroy, and each one refreshes the video button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using static JALDATIX.Localization;

/// <summary>
/// Stored as JSON. count is the 1-based number of the next refill today and picks the price tier;
/// time is the TotalSeconds stamp of the last refill, used for the same-day check.
/// </summary>
[Serializable]
public class EnergyBuy
{
    public int count;
    public long time;
}

public class EnergyStoreController : UIPopWindow, IEventHandler<CheckRewardAdsEvent>
{
    private string m_EnergyBuyKey = "EnergyBuy";
    public Text m_RecoverText;
    public Text m_PriceText;

    public GameObject m_DiamondBuy;
    public GameObject m_WatchVideo;

    private bool isEnergyFull;
    private float countdown = 0;
    private bool canWatchVideo = false;

    private EnergyBuy m_EnergyBuyStorage;
    private int m_CurrentPrice;

    /// <summary>
    /// Localized label cached in Start and put before the countdown on every frame.
    /// </summary>
    private string _countdownDesc;

    // 初始化
    void Start ()
    {
        // Must run before the price text is set, since it is what fills m_CurrentPrice.
        LoadEnergyBuyStorage();
        m_PriceText.text = m_CurrentPrice.ToString();

        OnEnergyChanged ();
        RefreshVideoButton ();

        m_DiamondBuy.SetActive(true);
		_countdownDesc = L(EnumTextKey.UI_buyenergy_countdown);
        LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_ENERGY_STORE_POP);
		
        EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
    }

    private void OnDestroy()
    {
        
        EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
    }

    // 刷新倒计时
    void Update ()
    {
        if (!isEnergyFull)
        {
            // Once the countdown runs out, fresh values come from EnergyManager, which may now
            // report full and stop the countdown.
            if (countdown <= 0)
            { 
                OnEnergyChanged();
            }

            countdown -= Time.deltaTime;
            // Clamped so the shown time never goes negative and the next frame reloads from
            // EnergyManager.
            if (countdown < 0)
            {
                countdown = 0;
            }

            // RoundToInt turns, for example, 125.6 seconds into 126, shown as 02:06.
            m_RecoverText.text = string.Format("{0} <color=#F12020>{1}</color>", _countdownDesc, Utils.GetTimeString("%mm:%ss", Mathf.RoundToInt(countdown)));
        }
	}

    /// <summary>
    /// 刷新看视频按钮
    /// </summary>
    private void RefreshVideoButton()
    {
        canWatchVideo = !SingletonPersistent<AdManager>.Instance.IsRewardAdsWatchTimesLimit((int)AdDefine.GameRewardVideoAdsPlace.Energy_reward);
        if (m_WatchVideo)
        {
            m_WatchVideo.SetActive(canWatchVideo);
        }
    }

    private void OnEnergyChanged()
    {
        // Refreshes isEnergyFull and countdown, which Update depends on; called from Start, from
        // Update when the countdown ends, and after each refill.
        var eman = Singleton<EnergyManager>.Instance;
        eman.FitEnergy();
        eman.IsEnergyUnlimit();
        isEnergyFull = eman.IsEnergyFull();
        countdown = eman.GetRecoverEnergyTime();
    }

    private void LoadEnergyBuyStorage()
    {
        string jsonData = LocalStorage.GetGlobalString(m_EnergyBuyKey);
        if(!string.IsNullOrEmpty(jsonData))
        {
            m_EnergyBuyStorage = JsonUtility.FromJson<EnergyBuy>(jsonData);
        }
        else
        {
            m_EnergyBuyStorage = new EnergyBuy() { count = 1, time = 0 };
        }
        int currentTime = Utils.TotalSeconds();
        UnityEngine.Debug.LogFormat("QA-DEBUG: Energy store currentTime:{0}, last buy time:{1}, buy count:{2}", currentTime, m_EnergyBuyStorage.time, m_EnergyBuyStorage.count);
        // A record from an earlier day starts the tiers over at the first price.
        if(!Utils.IsSameDay(currentTime, m_EnergyBuyStorage.time))
        {
            m_EnergyBuyStorage.count = 1;
            UnityEngine.Debug.LogFormat("QA-DEBUG: Energy store reset buy count");
        }

        // Counts past the end of energyPrice stay on its last entry: with three prices, count 5
        // uses index 2, while count 2 uses index 1.
        if(m_EnergyBuyStorage.count >= Singleton<Globals>.Instance.V.energyPrice.Length)
        {
            m_CurrentPrice = Singleton<Globals>.Instance.V.energyPrice[Singleton<Globals>.Instance.V.energyPrice.Length-1];
        }
        else
        {
            m_CurrentPrice = Singleton<Globals>.Instance.V.energyPrice[m_EnergyBuyStorage.count-1];
        }
    }

    private void SaveEnergyBuy()
    {
        // Bumping the count before saving makes the next open on the same day charge the next
        // tier.
        m_EnergyBuyStorage.count++;
        m_EnergyBuyStorage.time = Utils.TotalSeconds();
        LocalStorage.SetGlobalString(m_EnergyBuyKey, JsonUtility.ToJson(m_EnergyBuyStorage));
    }


    public void OnBuy()
    {
        // A full bar needs no refill, so the tap does nothing and no diamonds are spent.
        if(isEnergyFull)
        {
            // continue timer
            return;
        }

        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

		StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage ().currency;

        // False means the charge was not made; the not-enough-gems window opens and nothing is
        // granted or saved.
        bool isSub = Singleton<DiamondManager>.Instance.CostDiamond(m_CurrentPrice, "buy_energy", ((int)DiamondChangedEvent.Source.EnergyStore).ToString());
        if(!isSub)
        {
            GameUtils.PopWindowWhenGemNotEnough();
            return;
        }

        // Tops energy up exactly to energyMax: with a max of 5 and 2 in stock, 3 are added.
        Singleton<EnergyManager>.Instance.AddEnergy(Singleton<Globals>.Instance.V.energyMax - Singleton<EnergyManager>.Instance.GetEnergy(), "buy_energy");

        OnEnergyChanged();

        SaveEnergyBuy();
        Close();
    }

    public void OnWatch()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        if (LoginManager.Instance.CheckNetAndNotifyOffline(LoginStatus.OfflineNoNet))
        {
            Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.ui_energyads_offline, EnumTextKey.common_ok, EnumTextKey.UI_connection_title1);
            return;
        }
        if(!SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Energy_reward))
        {
            Singleton<UIManager>.Instance.ShowMsgBox(L(EnumTextKey.ui_energyadsprepare), L(EnumTextKey.common_ok));
            return;
        }

        Debug.Log("EnergyStoreController OnBuy enter");

        // The callback runs once the ad finishes and grants energyAd points even if the popup is
        // gone by then.
        SingletonPersistent<AdManager>.Instance.ShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Energy_reward, (rewardId) =>
       {

           // 视频播完之后发放奖励，并调用其他方法
           Singleton<EnergyManager>.Instance.AddEnergy(Singleton<Globals>.Instance.V.energyAd, "watch_video_energy");



           // Unity reports a destroyed component as false here, so the popup is only touched if it
           // was not closed while the ad played.
           if (this )
           {
               OnEnergyChanged();
               OnBtnClose();
               RefreshVideoButton();
           }
        });

    }

    /// <summary>
    /// Keeps the video button in step with the ad watch limit whenever the event fires after Start
    /// subscribes.
    /// </summary>
    public void OnNotify(CheckRewardAdsEvent message)
    {
        RefreshVideoButton();
    }
}
