/*
 * Lobby entrance that plays the island reward video. m_IsPlayable mirrors
 * AdManager.CanShowRewardAds for the Island place and is recomputed on Start, on each IsOpen call
 * and on every CheckRewardAdsEvent, but only Start applies it to the object's active state. A
 * click plays a button sound, then shows a network message if CheckNetAndNotifyOffline returns
 * true, or otherwise shows the ad if it is still allowed. After the ad, a per-day counter in local
 * storage decides the reward, and the click is logged in every case.
 */
using System;
using JALDATIX;
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RewardVideoEntranceIcon : EntranceIcon, IEventHandler<CheckRewardAdsEvent>
{
    private bool m_IsPlayable = false;

    void Start ()
    {
        EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
        Debug.LogFormat("RewardVideoEntranceIcon RefreshRewardVideoButton Start");
        RefreshRewardVideoButton();
        gameObject.SetActive(m_IsPlayable);
    }

    void OnDestroy ()
    {
        EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
    }

    public override bool IsOpen()
    {
        // IsOpen refreshes the flag before returning it, so callers always get the current ad
        // availability.
        RefreshRewardVideoButton();
        return m_IsPlayable;
    }

    public void OnNotify(CheckRewardAdsEvent message)
    {
        RefreshRewardVideoButton();
    }

    private void RefreshRewardVideoButton()
    {
        // With no AdManager instance, the flag keeps its last value, which is false at first.
        if (SingletonPersistent<AdManager>.Instance != null)
        {
            m_IsPlayable = SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Island);
        }
    }

    /// <summary>
    /// island btn video
    /// </summary>
    public void OnClick()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Debug.Log("RewardVideoEntranceIcon OnRewardVideo enter");

        if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.OfflineNoNet)) 
        {
            Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.ui_energyads_offline, EnumTextKey.common_ok, EnumTextKey.UI_connection_title1, null);
        } 
        else if (SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Island))
        {
            Debug.Log("RewardVideoEntranceIcon OnRewardVideo enter show");
            SingletonPersistent<AdManager>.Instance.ShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Island, (rewardId) => 
            {

                // The first reward on a new local day resets the counter to 1 and skips the limit
                // check.
                if (!GameUtils.IsSameDayByLocalTime("rewardVideoIsland"))
                {
                    GameUtils.SetDayMarkByLocalTime("rewardVideoIsland");
                    LocalStorage.SetGlobalInt("rewardVideoIsland" + "Times", 1);
                }
                else

                {
                    // Example with a limit of 3: the views that day count 1, 2 and 3 and get the
                    // ad's reward pack; the fourth makes times 4, which is over the limit, so it
                    // gets the fixed props reward instead.
                    int times = LocalStorage.GetGlobalInt("rewardVideoIsland" + "Times", 1);
                    times++;
                    LocalStorage.SetGlobalInt("rewardVideoIsland" + "Times", times);

                    if (times > SingletonPersistent<AdManager>.Instance.GetRewrdAdsWatchLimit(AdDefine.GameRewardVideoAdsPlace.Island))
                    {
                        GameUtils.ShowRewardByPropsId(1, 1, "ads", "", null, "-1");
                        // Returning here skips ShowRewardPack, so only one reward is shown per
                        // view.
                        return;
                    }
                }
                GameUtils.ShowRewardPack(rewardId, "ads");
            });
        }

        // Runs after both branches, and also when neither ran, so every click is recorded.
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LOBBY_REWARD_VIDE);
    }
}
