/*
 * Reads a reward key from the launch scheme parameters and, if one is present, sends it to the
 * server. A successful reply is wrapped as a single reward letter with localized title and message
 * and shown in a popup. The caller's callback is handed to that popup. On an empty key, a
 * non-success error code or a network error, it is invoked directly instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class FanpageRewardHelper {

    public static void GetRewardInLaunch(Action callBack) {
        string rk = Singleton<SchemeParams>.Instance.Exchange("rk", "");
        Debug.Log("rk = " + rk);
        // A missing or empty key skips the request but still invokes callBack, just like each
        // failure path below.
        if (string.IsNullOrEmpty(rk)) {
            if (callBack != null) {
                callBack.Invoke();
            }
            return;
        }
        SendRewardKey(rk, callBack);
    }

    public static void SendRewardKey(string key, Action callBack = null) {
        C2SRewardKey request = new C2SRewardKey();
        request.rewardkey = key;
        DebugUtil.Log("C2SREWARDKEY send.");
        Singleton<NetworkManager>.Instance.Send(request,
            (obj, response) => {
                // Only the SUCCESS error code builds a letter; any other code falls through to
                // invoking callBack.
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS) {
                    S2CRewardKey result = obj as S2CRewardKey;
                    LetterRewards reward = new LetterRewards();
                    reward.content = result.data;
                    reward.info = new LetterRewardInfo();
                    reward.info.title = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_fanpage_title);
                    reward.info.message = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_fanpage_msg);
                    // The sent key is kept as the letter's code.
                    reward.info.code = key;

                    List<LetterRewards> letterRewards = new List<LetterRewards>();
                    letterRewards.Add(reward);
                    RewardLetterController.RewardLetterArg arg = new RewardLetterController.RewardLetterArg();
                    arg.rewards = letterRewards;
                    arg.isFunPageRewards = true;
                    // callBack is passed to the popup here rather than invoked, so on success it
                    // runs whenever OpenPopWindow invokes it.
                    Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/thanks_letter", null, arg, callBack);
                } else {
                    if (callBack != null) {
                        callBack.Invoke();
                    }
                }
            },
            (arg1, arg2) => {
                // A network error logs the response code and error, then still invokes callBack.
                DebugUtil.Log("C2SREWARDKEY Net OnError.responseCode:{0},error:{1}", arg1, arg2);
                if (callBack != null) {
                    callBack.Invoke();
                }
            });
    }
}
