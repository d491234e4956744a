/*
 * Rate-us popup that records analytics when it opens and for each choice. An optional Action
 * passed as the open argument is stored and copied into the base window's m_CallBack before either
 * close path runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using Games.Scripts.MgSdk;

public class RateUsController : UIPopWindow
{
    public Action rateUsCallBack;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        if (arg != null)
        {
            // An argument that is not an Action becomes null through the as cast.
            rateUsCallBack = arg as Action;
        }
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_OPEN, "", "", "");
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.RateUsPop, true);

        FBUserStep.FBSetp("Panel_RateUs");
    }

    public void OnRate()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_STAR5, "", "", "");
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FiveStar, true);
        // The rate path calls base.OnBtnClose directly below, so the override's close sound and
        // close logs are not recorded when the player rates.
        m_CallBack = rateUsCallBack;

        // When RateApp calls back, storage marks the app as liked and stores the current app
        // version as the rated version.
        Singleton<MgManager>.Instance.RateApp(() => {
            var rate = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;
            rate.liked = 1;
            var version = Config.GetAppVersion();
            rate.ratedVersion = version;
        });

        base.OnBtnClose();
    }

    public void OnLater()
    {
        OnBtnClose();
    }

    protected override void OnBtnClose()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        m_CallBack = rateUsCallBack;
        base.OnBtnClose();

        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_CLOSE, "", "", "");
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.RateUsClose, true);
    }

}
