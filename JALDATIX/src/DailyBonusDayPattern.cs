/*
 * One slot of the daily bonus row. The controller calls SetCurrentDay on each slot to store its
 * day state, switch the today, received and day-7 nodes, fire the Ready or Normal animator trigger
 * and show the day's reward. OnCollect passes a tap on to the parent's collect effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using static JALDATIX.Localization;

public class DailyBonusDayPattern : MonoBehaviour
{
    public Animator m_Animator;
    public Text m_DayText;
    public Transform receivedNode;
    public Transform receivedMask;
    public Transform todayNode;
    public Transform day7Node; // 7D 的文字
    
    public Image todayImg;
    public Image otherImg;

    public Image rewardImg;
    public Text bonusLabel;
    public SpriteAtlas atlas;

    private int m_Day;
    private int m_RewardDay;
    private int m_CurrentDay;

    private string m_ShowAnimationName;

    private DailyBonusController m_Parent;
    private TableDailyBonus m_itemBonus;
    
    void Start()
    {
        JumpToAnimation();
    }

    void JumpToAnimation()
    {
        if (!string.IsNullOrEmpty(m_ShowAnimationName))
        {
            Utils.JumpToAnimation(m_Animator,m_ShowAnimationName,0,-1);
        }
    }

    public void SetCurrentDay(int rewardDay, int currentDay, int day, TableDailyBonus itemBonus, DailyBonusController parent)
    {
        // day is one-based, since the controller passes slot index plus one.
        m_Day = day;
        // Clamped so days past the last slot still mark the final slot as the reward day.
        m_RewardDay = Mathf.Min(rewardDay, Singleton<DailyBonusManager>.Instance.MaxDailyBonusDay);
        m_CurrentDay = currentDay;
        m_Parent = parent;
        m_itemBonus = itemBonus; 
         // 默认都关闭
          receivedNode.gameObject.SetActive(false);
          
        // Today is compared with the current day, not the reward day, so the two highlights can
        // sit on different slots.
        var isToday=  day == currentDay;
        todayImg.gameObject.SetActive(isToday);
        otherImg.gameObject.SetActive(!isToday);
        todayNode.gameObject.SetActive(isToday);
        receivedMask.gameObject.SetActive(true);
        // The day-7 text depends only on the slot number, not on claim state.
        day7Node.gameObject.SetActive(day == 7);
        // 当天领取则是ready 
        Animator animator = this.GetComponent<Animator>();
        // True only for the reward-day slot while today's bonus is still claimable; this is the
        // one slot put into Ready.
        bool isNormal = day == m_RewardDay && Singleton<DailyBonusManager>.Instance.CanShowDailyBonus();
        if (isNormal)
        {
            // The animator comes from GetComponent and may be missing; the bool cast is Unity's
            // null test.
            if ((bool) animator)
            {
                animator.SetTrigger(Animator.StringToHash("Ready"));
            }
           
        }
        else if((bool) animator){
            // 动画已经进入Ready  之后不会自动想Normal 播动画了  这里强制做处理
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Ready"))
            {
                animator.SetTrigger(Animator.StringToHash("Normal"));
            }
        }

        // Past days always show as received; today shows received without the mask only after it
        // has been claimed.
        if (m_CurrentDay > m_Day)
        {
            receivedNode.gameObject.SetActive(true);
        }
        else if(isToday && !isNormal)
        {
            receivedNode.gameObject.SetActive(true);
            receivedMask.gameObject.SetActive(false);
        }
        
        string title = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_dailyBonus_title), day);
        if (m_DayText != null)
        {
            m_DayText.text = title;
        }

        // Only the first reward and icon of each day are displayed.
        var reward = m_itemBonus.reward[0];
        var icon = m_itemBonus.icon[0];
        // The amount is shown with an x prefix, e.g. reward 50 gives "x50".
        bonusLabel.text = "x" + reward.ToString();
        rewardImg.sprite = atlas.GetSprite(icon);
    }

    public void OnCollect()
    {
        // If MaxDailyBonusDay is 7 and rewardDay is 9, m_RewardDay becomes 7, so only the day-7
        // slot responds. A tap before SetCurrentDay has set the parent does nothing.
        if (m_RewardDay == m_Day && m_Parent != null)
        {
            m_Parent.ShowCollectEffect();
        }
    }
}
