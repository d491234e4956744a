/*
 * Popup that offers a rewarded video ad for the placement passed to OnOpened. It listens for
 * CheckAdsFinishEvent and CheckRewardAdsEvent from Start until OnDestroy. It closes itself when
 * ads finish or when the placement can no longer show an ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardVideoController : UIPopWindow, IEventHandler<CheckRewardAdsEvent>, IEventHandler<CheckAdsFinishEvent>
{
    private AdDefine.GameRewardVideoAdsPlace m_AdsPlace;

    private void Start()
    {
        EventManager.Instance.Subscribe<CheckAdsFinishEvent>(this);
        EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<CheckAdsFinishEvent>(this);
        EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        if (arg != null)
        {
            // A null argument keeps the placement already stored.
            m_AdsPlace = (AdDefine.GameRewardVideoAdsPlace)arg;
        }
    }

    /// <summary>
    /// On click play ad.
    /// </summary>
    public void OnWatch()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Debug.Log("RewardVideoController OnWatch enter");
        if (SingletonPersistent<AdManager>.Instance.CanShowRewardAds(m_AdsPlace))
        {
            Debug.Log("RewardVideoController OnWatch enter show");
            // The ad callback can arrive after the popup has been destroyed. The Unity object
            // check on this skips Close in that case, while a positive reward id is shown
            // regardless.
            SingletonPersistent<AdManager>.Instance.ShowRewardAds(m_AdsPlace, (int rewardId) => {
                Debug.Log("RewardVideoController OnPlayAdsEnd enter");
                if (rewardId > 0) {
                    GameUtils.ShowRewardPack(rewardId, "ads");
                }
                if (this) {
                    Close();
                }
            });
            // Logged as soon as the ad is requested, not when it completes.
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_STORE_AD_SHOW);
        }
    }

    /// <summary>
    /// Raises the check ad finished event.
    /// </summary>
    /// <param name="message">Message.</param>
    public void OnNotify(CheckAdsFinishEvent message)
    {
        Close();
    }

    /// <summary>
    /// Raises the check reward ads event.
    /// </summary>
    /// <param name="message">Message.</param>
    public void OnNotify(CheckRewardAdsEvent message)
    {
        // Re-checks availability each time the event arrives, so the popup stays open only while
        // the placement still has an ad.
        if (!SingletonPersistent<AdManager>.Instance.CanShowRewardAds(m_AdsPlace))
        {
            Close();
        }
    }

    protected override void OnBtnClose()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CLOSE_REWARD_VIDEO);
        base.OnBtnClose();
    }
}
