/*
 * Popup for the energy buff activity. It shows the remaining time each frame and closes itself
 * when the countdown reaches zero; a null open argument leaves it inert.
 */
using UnityEngine;
using UnityEngine.UI;


public class ActivityEnergyBuffController : UIPopWindow {
    public Text m_TimeText;

    private ActivityEnergyBuff activity;

    protected override void OnOpened(object arg) {
        if (arg == null) {
            return;
        }
        activity = arg as ActivityEnergyBuff;
        m_TimeText.text = "";
    }

    public void OnOK() {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        Close();
    }

    private void Update() {
        // Nothing updates until OnOpened has stored the activity and the activity has a time
        // property.
        if (activity != null && activity.ActivityTimeProprty != null) {
            var sec = activity.ActivityTimeProprty.GetCountDown();
            m_TimeText.text = Utils.GetTimeString2(sec);
            if (sec == 0) {
                Close();
            }
        }
    }
}
