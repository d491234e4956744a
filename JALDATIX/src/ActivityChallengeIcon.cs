/*
 * Entrance icon for the challenge activity: it shows the time left, plays a reward-fly effect that
 * calls back after a fixed delay, and checks the network before handling a click.
 */
using System;
using JALDATIX.Challenge;
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ActivityChallengeIcon : ActivityEntranceIcon {
    public GameObject flyObj;
    public Text progressText;
    private Action _onFlyOver;

    protected override void RefreshTimeText() {
        var activity = m_Activity as ActivityChallenge;
        if (activity != null) {
            var leftTime = activity.CalcLeftTime();
            // A negative remaining time shows a placeholder instead of a countdown.
            if (leftTime < TimeSpan.Zero) {
                TimeText.text = "--m--s";
                return;
            }

            TimeText.enabled = true;
            TimeText.text = Utils.GetTimeString2(Mathf.RoundToInt((float) leftTime.TotalSeconds));
        }
    }

    public override void FlyReward(int reward, Action callback) {
        progressText.text = "x" + reward;

        _onFlyOver = callback;
        flyObj.SetActive(true);

        // The callback runs 1.3 seconds later from a timer, not when any animation ends.
        Timer.Start(1.3f, FlyProgressOver);
    }

    void FlyProgressOver() {
        // The timer can fire after this component's object is destroyed, and Unity's overloaded
        // bool check then ends the call.
        if (!this) {
            return;
        }
        if (_onFlyOver != null) {
            _onFlyOver();
        }

        flyObj.SetActive(false);
    }

    public override void OnClick() {
        var netStatus = Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.OfflineNoNet);
        // When the network check returns true the click is dropped. Otherwise auto-popup is
        // switched off before the base click handling.
        if (netStatus) {
            return;
        }

        (m_Activity as ActivityChallenge).IsAutoPopUp = false;
        base.OnClick();
    }
}
