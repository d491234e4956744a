/*
 * Shows a popup that asks the player to like the fan page, and keeps an Action passed as the open
 * argument to run when the flow ends. The like button logs the click, opens the configured URL
 * and, if the saved like record shows liked == 0, sends C2SLikeUs. A successful reply leads to a
 * C2SGetRewards request, which either opens a thanks letter with the rewards or closes this
 * window. Every failure path closes the window, and the decline button closes it straight away.
 * CloseWindow is the path that hands the stored Action to the base class before closing.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;
public class LikeUsController : UIPopWindow
{
    public System.Action likeUsCallBack;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);//如果有 传入的参数就添加进来表现
        if (arg != null)
        {
            // An argument that is not an Action leaves likeUsCallBack null, because the as cast
            // yields null.
            likeUsCallBack = arg as System.Action;
        }

        SingletonPersistent<AdManager>.Instance.SetAdBackground();
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LIKE_OPEN);
    }

    public void OnLikeUs()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LIKE_LIKE);
        Singleton<LogMan>.Instance.LikeUsRecord("likeus");
        Application.OpenURL(Singleton<Globals>.Instance.V.fanPageUrl);
        SendLikeUs();
    }

    public void OnNo()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LIKE_NOTHANKS);
        Singleton<LogMan>.Instance.LikeUsRecord("close");
        CloseWindow();
    }

    void CloseWindow()
    {
        // The stored Action is copied into the inherited m_CallBack just before Close. The
        // thanks-letter path in GetReward calls Close without this step.
        m_CallBack = likeUsCallBack;
        Close();
    }

    private void SendLikeUs()
    {
        var data = SingletonPersistent<StorageManager>.Instance.GetStorage().like;
        // With no like record, or liked not 0, the method returns without sending anything and
        // without closing the window.
        if (data != null && data.liked == 0)
        {
            C2SLikeUs request = new C2SLikeUs();
            
            Singleton<NetworkManager>.Instance.Send(request,
                (obj, response) => {
                    // Only a success errno moves on to the reward request. Any other errno closes
                    // the window at once.
                    if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        GetReward(() =>
                        {
                            CloseWindow();
                        });
                    }
                    else
                    {
                        CloseWindow();
                    }
                },
                (arg1, arg2) =>
                {
                    // On a transport error the warning is logged, the indicator is hidden, and
                    // then the window closes.
                    Debug.LogWarningFormat("C2SLikeUs: error. errno = {0}, msg = {1}", arg1, arg2);
                    Singleton<UIManager>.Instance.HideIndicator();
                    CloseWindow();
                });
        }

    }

    void GetReward(Action callBack)
    {
        C2SGetRewards request = new C2SGetRewards();
        DebugUtil.Log("C2SGetRewards send.");
        Singleton<NetworkManager>.Instance.Send(
            request,
            (obj, response) =>
            {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    S2CGetRewards allData = obj as S2CGetRewards;

                    if (allData != null && allData.data != null && allData.data.Count > 0)
                    {
                        // The received rewards fill this list; the thanks letter opens when it is
                        // not empty.
                        var list = new System.Collections.Generic.List<LetterRewards>();
                        list.AddRange(allData.data);

                        if (list.Count > 0)
                        {
                            RewardLetterController.RewardLetterArg param = new RewardLetterController.RewardLetterArg();
                            param.rewards = list;
                            // The thanks letter receives likeUsCallBack as its own callback. This
                            // window then closes directly, and return skips callBack.
                            Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/thanks_letter", null, param, this.likeUsCallBack);
                            Close();
                            return;
                        }
                    }

                    // A success reply with missing or empty data falls through to callBack, which
                    // closes the window.
                    callBack();
                }
                else
                {
                    callBack();
                }
            },
            (arg1, arg2) =>
            {
                // The callback runs before the error is logged, so a failed reward request still
                // closes the window.
                callBack();

                DebugUtil.Log("C2SGetRewards Net OnError.responseCode:{0},error:{1}", arg1, arg2);
            }
            );
    }
}
