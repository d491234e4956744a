/*
 * View for one daily energy window. It shows the hours and reward, maps the window's state onto an
 * animator integer, and runs the claim flow. A claim grants energy, records it immediately and
 * locks the activity controller. It then ends after two seconds or early through OnClaimEnd, which
 * unlocks, redraws and refreshes the parent's red points.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ActivityEnergyItemController : MonoBehaviour {
    public Text TimeText;
    public Text RewardMin;
    public GameObject MisObj;
    public GameObject DiamondObj;
    public GameObject ClaimObj;
    public GameObject BuyDiamond;
    public Text BuyBtnText;
    public Text ClaimBtnText;
    public Animator Animator;

    int m_Index;
    DailyEnergyCfg m_Cfg;
    ActivityDailyEnergy m_EnergyActivity;
    DailyEnergyState m_State;
    ActivityEnergyController m_Parent;

    bool m_IsClaiming;
    
    public void Init(int index, ActivityDailyEnergy dailyActivity, ActivityEnergyController parent)
    {
        m_Index = index;
        m_EnergyActivity = dailyActivity;
        m_Parent = parent;
        m_Cfg = dailyActivity.GetCfg(index);
        // -1 matches no state, so the first RefreshState always sets the animator.
        m_AnimatorState = -1;
        Refresh();
    }

    void Refresh()
    {
        RefreshState();
        // Hours show as whole numbers; for example Begin 12 and End 14 give "12:00~14:00".
        TimeText.text = $"{m_Cfg.Begin:N0}:00~{m_Cfg.End:N0}:00";
        RewardMin.text = m_Cfg.Reward.ToString();
        RefreshUI();
    }

    int m_AnimatorState = -1;
    
    /// <summary>
    /// States map to animator values 1 for free, 4 for paid, 3 for claimed and 0 for not yet open.
    /// The animator is set only when the value changes, so polling does not restart a running
    /// animation.
    /// </summary>
    public void RefreshState()
    {
        m_State = m_EnergyActivity.GetState(m_Index);
        int animatorState = -1;
        switch (m_State)
        {
            case DailyEnergyState.FreeClaim:
                animatorState = 1;
                break;
            case DailyEnergyState.PayClaim:
                animatorState = 4;
                break;
            case DailyEnergyState.Claimed:
                animatorState = 3;
                break;
            case DailyEnergyState.DoNotClaim:
                animatorState = 0;
                break;
        }

        if (animatorState != m_AnimatorState)
        {
            m_AnimatorState = animatorState;
            Animator.SetInteger("state", m_AnimatorState);
        }
    }

    public DailyEnergyState GetState()
    {
        return m_State;
    }

    public bool IsClaiming()
    {
        return m_IsClaiming;
    }

    public void RefreshUI()
    {
        // Only the paid state shows the diamond price; every other state shows the plain claim
        // label.
        if (m_State == DailyEnergyState.PayClaim) {
            MisObj.SetActive (true);
            DiamondObj.SetActive (true);
            BuyBtnText.gameObject.SetActive (true);
            BuyBtnText.text = m_Cfg.Cost.ToString ();
            ClaimBtnText.gameObject.SetActive (false);
        } else {
            MisObj.SetActive (false);
            DiamondObj.SetActive (false);
            BuyBtnText.gameObject.SetActive (false);
            ClaimBtnText.gameObject.SetActive (true);
        }
    }

    public void OnClaim()
    {
        // Taps during a running claim are ignored.
        if (m_IsClaiming) {
            return;
        }
        if (m_State == DailyEnergyState.PayClaim) {
            var count = m_EnergyActivity.GetTotalRewrdCount ();
            // The claim proceeds only if CostDiamond succeeds. The logged count is the number of
            // windows claimed before this one.
            if (Singleton<DiamondManager>.Instance.CostDiamond (m_Cfg.Cost, "buy_dailyenergy", "", count.ToString ())) {
                BeginClaim ();
            } else {
                GameUtils.PopWindowWhenGemNotEnough ();
            }
        } else if(m_State == DailyEnergyState.FreeClaim) {
            BeginClaim ();
        }
    }

    void BeginClaim()
    {
        EventManager.Instance.Trigger<ActivityControllerLockEvent>().Data(true).Trigger();
        // Value 2 is used only while claiming. RefreshState never yields it, so the next refresh
        // always resets the animator.
        m_AnimatorState = 2;
        Animator.SetInteger("state", m_AnimatorState);
        m_IsClaiming = true;
        var count = m_EnergyActivity.GetTotalRewrdCount ();
        // Reward is multiplied by 60 before being added, so Reward 30 adds 1800. The count is read
        // before SetClaimed, so it excludes this claim.
        Singleton<EnergyManager>.Instance.AddEnergyUnlimit (m_Cfg.Reward * 60, "dailyenergy_reward", count.ToString ());
        m_EnergyActivity.SetClaimed (m_Index);
        StartCoroutine (DelayClaimed());
    }

    IEnumerator DelayClaimed () {
        yield return new WaitForSeconds (2f);
        _ClaimEnd ();
    }

    /// <summary>
    /// Ends the claim at once and cancels the two-second delay, so _ClaimEnd runs only once. It
    /// also shows a message with the same amount that was granted.
    /// </summary>
    public void OnClaimEnd()
    {
        StopAllCoroutines ();
        _ClaimEnd();
        GameUtils.ShowTextureMsgBox(5, m_Cfg.Reward * 60);
    }

    void _ClaimEnd()
    {
        // Releases the controller lock set in BeginClaim.
        EventManager.Instance.Trigger<ActivityControllerLockEvent>().Data(false).Trigger();
        m_IsClaiming = false;
        // The claimed window reads Claimed from storage now, so a further tap grants nothing.
        Refresh();
        if (m_Parent != null && m_Parent.MainController != null)
        {
            m_Parent.MainController.RefreshRedPoint();
        }
    }
}
