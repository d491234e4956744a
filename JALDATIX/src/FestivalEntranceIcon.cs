/*
 * Entrance icon for a festival pack that shows the pack's countdown in letter-time form and the
 * start product's discount. The pack arrives through SetPack; until then the time text is blank
 * and IsOpen returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class FestivalEntranceIcon : EntranceIcon
{
    public Text TimeText;
    public Text discountLabel;
    private FestivalPackBase m_Pack;

    private void Start()
    {
        RefreshTimeText();
        TableShop cfg = Singleton<StoreManager>.Instance.getStartProduct();
        // Example: a cutback of 30 is shown as "-30%".
        discountLabel.text = string.Format("-{0}%", cfg.cutback);
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        RefreshTimeText();
    }

    public override bool IsOpen()
    {
        return m_Pack != null && m_Pack.IsOpen();
    }

    public void SetPack(FestivalPackBase pack)
    {
        m_Pack = pack;
    }

    public void OnClick()
    {
        m_Pack.OpenWindow(null);
    }

    private void RefreshTimeText()
    {
        if (m_Pack != null)
        {
            int countdown = m_Pack.GetCountDown();
            // Called from Start and on each UpdateUI, so the text follows the pack's current
            // countdown.
            TimeText.text = Utils.GetLetterTime(countdown, true);
        }
        else
        {
            TimeText.text = "";
        }
    }
}
