/*
 * Draws one tier marker on the accumulated track. setDay stores the accumulated count and this
 * tier's day. It then picks a look from the stored claimAccumulated and the manager's next bonus
 * day: opened when claimed up to this tier, highlighted through an animator trigger when this is
 * the next tier and has been reached, otherwise normal. onClick repeats the test: a reached next
 * tier asks the parent to claim, and any other unclaimed tier opens a tip with its rewards.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusGrandTotal : MonoBehaviour
{
    public Text dayLabel;
    public Button normalButton;
    public Image openImg;  // 该成领取的时候
    
    private int _accumulatedDay; // 当前累计积分的天数
    private int _day;         // 该对象为第几天的积分
    
    private DailyBonusController m_Parent;
    
    public void setDay(int accumulatedDay, int day,DailyBonusController parent)
    {
        this._accumulatedDay = accumulatedDay;
        this._day = day;
        dayLabel.text = day.ToString();
        m_Parent = parent;
        
        int claimDay =  SingletonPersistent<StorageManager>.Instance.GetStorage().bonus.claimAccumulated;
        int nextBonusDay = Singleton<DailyBonusManager>.Instance.getNextBonusDay();
        // With tiers 7/14/28, claimAccumulated 7, next bonus day 14 and 15 accumulated days, tier
        // 7 is opened, 14 is highlighted and 28 is normal.
        if (claimDay >= day)
        {
            showOpened();
        }else if (accumulatedDay >= nextBonusDay && nextBonusDay == day)
        {
            showToday();
        }else
        {
            showNormal();
        }
    }

    public void showToday()
    {
        Animator animator = this.GetComponent<Animator>();
        if ((bool) animator)
        {
            animator.SetTrigger(Animator.StringToHash("Pressed"));
        }
    }
    
    public void showOpened()
    {
        openImg.gameObject.SetActive(true);
        normalButton.gameObject.SetActive(false);
        normalButton.enabled = false;
    }

    public void showNormal()
    {
        openImg.gameObject.SetActive(false);
        normalButton.gameObject.SetActive(true);
    }

    public void onClick()
    {
        int claimDay =  SingletonPersistent<StorageManager>.Instance.GetStorage().bonus.claimAccumulated;
        int nextBonusDay = Singleton<DailyBonusManager>.Instance.getNextBonusDay();
        // Uses the accumulated days and tier day cached by setDay, but reads claimDay and
        // nextBonusDay fresh.
        if (_accumulatedDay >= nextBonusDay && nextBonusDay == _day)
        {
            m_Parent.onClaimAccumulated(_day);
        }
        else if(claimDay < _day)
        {
            DailyBonusTipController.createAndPopup(_day,this.transform.position);
        }
    }
}
