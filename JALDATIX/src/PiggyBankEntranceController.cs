/*
 * Lobby entrance for the piggy bank. It shows the stored-gem count, or a full label, along with
 * the remaining time, and hides itself while the bank is not progressing. Start fills both labels,
 * calls reachBase on the manager when the store is not full, subscribes to PiggyBankClaimed to
 * refresh the gem label, and starts a repeating timer with interval 1 that re-runs updateTime.
 * updateTime both deactivates and reactivates the object based on isOpen. OnDestroy undoes the
 * subscription, resets the manager's last stored gems and stops the timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JALDATIX.Framework.TimerUtil;

public class PiggyBankEntranceController : MonoBehaviour, IEventHandler<PiggyBankClaimed>
{
    public Text label_stored_gems;
    public Text label_time;
    private Timer update_timer;

    void Start()
    {
        updateGems();
        updateTime();

        updateStateAnim();

        EventManager.Instance.Subscribe<PiggyBankClaimed>(this);
        // The timer is kept so OnDestroy can stop it; otherwise its callback would keep firing
        // after the object is gone.
        update_timer = JALDATIX.Framework.TimerUtil.Timer.Start(1, new TimerScheduler.Callback(this.updateTime), true);
    }

    private void updateTime()
    {
        // Unity's overloaded check treats a destroyed object as null, so a late timer tick exits
        // here.
        if (this.gameObject == null)
        {
            return;
        }
        if (isOpen())
        {
            this.gameObject.SetActive(true);
            int timeLeft = Singleton<PiggyBankMan>.Instance.getProgressingTimeLeft();

            label_time.text = Utils.GetLetterTime(timeLeft, true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void updateGems()
    {
        if (label_stored_gems == null)
        {
            return;
        }
        // Example: while progressing, a full store shows the localized full text, and otherwise
        // the count, such as "120".
        if (Singleton<PiggyBankMan>.Instance.isProgressing())
        {
            if (Singleton<PiggyBankMan>.Instance.isStoredGemsFull())
            {
                label_stored_gems.text = JALDATIX.Localization.L(EnumTextKey.UI_hourlybonus_collect_button_full);
            }
            else
            {
                label_stored_gems.text = Singleton<PiggyBankMan>.Instance.getStoredGems().ToString();
            }
        }
        else
        {
            // Only the label is hidden, and nothing in this class shows it again.
            label_stored_gems.gameObject.SetActive(false);
        }
    }

    private void updateStateAnim()
    {
        if (gameObject == null)
        {
            return;
        }
        if (!Singleton<PiggyBankMan>.Instance.isStoredGemsFull())
        {
            // Called only when the store is not full.
            Singleton<PiggyBankMan>.Instance.reachBase();
        }
    }

    public void OnNotify(PiggyBankClaimed message)
    {
        updateGems();
    }

    private void updateGemsAnimated()
    {
    }

    public void onClick()
    {
        PiggyBankMainUIController.createAndPopup(() => { });
    }

    public bool isOpen()
    {
        return Singleton<PiggyBankMan>.Instance.isProgressing();
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<PiggyBankClaimed>(this);
        // Resetting the last stored gems on teardown lets the next entrance instance start from a
        // fresh baseline.
        Singleton<PiggyBankMan>.Instance.resetLastStoredGems();
        update_timer.Stop();
    }
}
