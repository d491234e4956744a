/*
 * A popup that shows the piggy bank's stored gems, a two-segment progress bar, the price and a
 * countdown, all read from PiggyBankMan when it opens. A timer refreshes the countdown and the buy
 * button's enabled state while the popup is open. A PiggyBankClaimed event closes the window.
 * Subscriptions made on open are removed in OnDestroy. Buying crushes the bank only once the base
 * amount is reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class PiggyBankMainUIController : UIPopWindow, IEventHandler<PiggyBankClaimed>, IEventHandler<PiggyBankClaimIng>, IEventHandler<ProductUpdate>
{
    public Text label_current_diamond;
    public Text label_tip;
    public Button buy_button;
    public Text buy_label;
    public Text label_count_down;
    public Transform diamond1;
    public Transform diamond2;
    public Text diamond1Label;
    public Text diamond2Label;
    public Image progress;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        string progressState = PiggyBankMan.Instance.getCrushStateString();
        int storedGems = PiggyBankMan.Instance.getStoredGems();
        bool noInstanceId = StringExtension.IsEmptyString(PiggyBankMan.Instance.getInstanceId());
        PiggyBankCfg cfg = PiggyBankMan.Instance.getConfig();

        label_current_diamond.text = storedGems.ToString();

        if (PiggyBankMan.Instance.isStoredGemsFull())
        {
            label_tip.text = JALDATIX.Localization.L(EnumTextKey.UI_piggy_bank_desc2);
        }
        else
        {
            label_tip.text = string.Format(JALDATIX.Localization.L(EnumTextKey.UI_piggy_bank_desc1), cfg.buyBase);
        }

        bool canCrush = PiggyBankMan.Instance.canCrushPiggyBank();
        buy_button.enabled = canCrush;
        // A button that cannot be used at open time is grayed as well as disabled.
        if (!canCrush)
        {
            UIUtils.SetGray(buy_button.GetComponent<Image>());
        }

        diamond1Label.text = cfg.buyBase.ToString();
        diamond2Label.text = cfg.limit.ToString();

        float percent;

        // The bar puts the base amount at 60% of its length: gems up to buyBase fill 0 to 0.6, and
        // gems from buyBase to limit fill 0.6 to 1. For example, with buyBase 100, limit 300 and
        // 200 gems, (200-100)*0.4/200+0.6 gives 0.8.
        float pivot = 0.6f;
        if (storedGems <= cfg.buyBase)
        {
            percent = storedGems * pivot / cfg.buyBase;
        }
        else
        {
            percent = (storedGems - cfg.buyBase) * (1 - pivot) / (cfg.limit - cfg.buyBase) + pivot;
        }

        progress.fillAmount = percent;

        _refreshPrice();
        updateTimeLabel();

        // Schedules updateTimeLabel on a timer so the countdown and buy availability keep updating
        // after the first call above.
        startTimer(1, updateTimeLabel, true);

        EventManager.Instance.Subscribe<PiggyBankClaimed>(this);
        EventManager.Instance.Subscribe<PiggyBankClaimIng>(this);
        EventManager.Instance.Subscribe<ProductUpdate>(this);
    }

    public void OnNotify(PiggyBankClaimed message)
    {
        onClose();
    }

    public void OnNotify(PiggyBankClaimIng message)
    {
    }

    public void OnNotify(ProductUpdate message)
    {
    }

    private void _refreshPrice()
    {
        string price = PiggyBankMan.Instance.getPrice();
        buy_label.text = price;
    }

    private void updateTimeLabel()
    {
        string time = Utils.GetLetterTime(PiggyBankMan.Instance.getProgressingTimeLeft(), true);
        label_count_down.text = time;

        // Only the enabled flag is refreshed here; the gray tint is set in OnOpened.
        buy_button.enabled = PiggyBankMan.Instance.canCrushPiggyBank();
    }

    public void onClickPiggyBankInfo()
    {
        PiggyBankInfoController.createAndPopup();
    }

    public void onClose()
    {
        Close();
    }

    public void onBuy()
    {
        // Crushing needs at least buyBase gems; below that, a message box is shown instead.
        // crushPiggyBank repeats its own crushability check.
        if (PiggyBankMan.Instance.reachBase())
        {
            PiggyBankMan.Instance.crushPiggyBank();
        }
        else
        {
            Singleton<UIManager>.Instance.ShowMsgBox("piggy bank is not full", "OK", null, true, true, null);
        }
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<PiggyBankClaimed>(this);
        EventManager.Instance.Unsubscribe<PiggyBankClaimIng>(this);
        EventManager.Instance.Unsubscribe<ProductUpdate>(this);
    }

    /// <summary>
    /// Opens the piggy bank popup prefab through UIManager and forwards the callback.
    /// </summary>
    public static void createAndPopup(System.Action callback)
    {
        Singleton<UIManager>.Instance.OpenPopWindow("sale/Prefabs/piggy_bank", null, null, callback, false);
    }
}
