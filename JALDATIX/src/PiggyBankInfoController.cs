/*
 * Popup that shows the time left on the piggy bank and refreshes that label every second. It
 * ignores close requests during its first second on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using JALDATIX.Framework.TimerUtil;

public class PiggyBankInfoController : UIPopWindow
{
    public Text timeLabel;
    private bool canClose = false;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        Timer.Start(1f, () =>
        {
            this.canClose = true;
        }, false);

        // Filled once right away so the label is not blank before the first timer tick.
        this.updateTimeLabel();
        startTimer(1f, this.updateTimeLabel, true);
    }

    private void updateTimeLabel()
    {
        string time_str = Utils.GetLetterTime(PiggyBankMan.Instance.getProgressingTimeLeft(), true);
        timeLabel.text = JALDATIX.Localization.L(EnumTextKey.UI_christmas_end_time) + time_str;
    }

    public void onClose()
    {
        // Close taps are dropped until the one-second Timer sets canClose.
        if (!this.canClose)
        {
            return;
        }
        Close();
    }

    public static void createAndPopup()
    {
        Singleton<UIManager>.Instance.OpenPopWindow("sale/Prefabs/piggy_help");
    }
}
