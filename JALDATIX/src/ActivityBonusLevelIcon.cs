/*
 * Drives the bonus-level activity's entrance icon, which switches between an open state that
 * counts down to the activity's end and a cooling state that counts down to the next refresh. Each
 * state is a small ControllerState object that sets the animator's "state" parameter on entry and
 * rewrites TimeText on each update. Refresh picks the state from the sub-activity, and
 * RefreshTimeText, which the base UpdateUI calls, forwards to the current state's OnUpdate. When a
 * countdown hits zero, the state asks the sub-activity to refresh and re-runs Refresh; a
 * BonusLevelRefreshedEvent also re-runs Refresh.
 */
using System;
using System.Collections;
using JALDATIX.Framework;
using UnityEngine;

public class ActivityBonusLevelIcon : ActivityEntranceIcon, IEventHandler<BonusLevelRefreshedEvent>
{
    public Animator m_IconAnimator;
    public Animator m_RewardAnimator;
    /// <summary>
    /// Seconds the reward animator object stays active in _FlyReward before it is hidden again.
    /// </summary>
    public float m_RewardDuration = 1.67f;

    protected ActivityBonusLevel m_SubActivity;

    /// <summary>
    /// The base state's hooks do nothing, so a subclass overrides only the ones it needs.
    /// </summary>
    private class ControllerState
    {
        public virtual void OnEnter(ActivityBonusLevelIcon controller)
        {
        }

        public virtual void OnExit(ActivityBonusLevelIcon controller)
        {
        }

        public virtual void OnUpdate(ActivityBonusLevelIcon controller)
        {
        }
    }

    private class ControllerOpenState : ControllerState
    {
        public override void OnEnter(ActivityBonusLevelIcon controller)
        {
            if(controller.m_IconAnimator)
            {
                // The value is kept so OnEnable can reapply it when the object is re-enabled; it
                // is set only when an animator is assigned.
                controller.iconState = 0;
                controller.m_IconAnimator.SetInteger("state", 0);
            }
        }

        public override void OnUpdate(ActivityBonusLevelIcon controller)
        {
            if(controller.m_SubActivity != null)
            {
                int countdown = controller.m_SubActivity.GetEndCountdown();
                controller.TimeText.text = Utils.GetTimeString2(countdown);
                // A zero countdown alone is not enough: while some bonus is unclaimed, the icon
                // stays open and shows zero time.
                if(countdown == 0 && controller.m_SubActivity.IsAllBonusClaimed())
                {
                    controller.m_SubActivity.TryRefreshActivity();
                    controller.Refresh();
                }
            }
        }
    }

    private class ControllerCoolingState : ControllerState
    {
        public override void OnEnter(ActivityBonusLevelIcon controller)
        {
            if(controller.m_IconAnimator)
            {
                controller.iconState = 1;
                controller.m_IconAnimator.SetInteger("state", 1);
            }
        }

        public override void OnUpdate(ActivityBonusLevelIcon controller)
        {
            if(controller.m_SubActivity != null)
            {
                int refreshCountdown = controller.m_SubActivity.GetRefreshCountdown();
                controller.TimeText.text = Utils.GetTimeString2(refreshCountdown);
                // Unlike the open state, the cooling state refreshes as soon as its countdown
                // reaches zero.
                if(refreshCountdown == 0)
                {
                    controller.m_SubActivity.TryRefreshActivity();
                    controller.Refresh();
                }
            }
        }
    }

    /// <summary>
    /// Stays null until Refresh first picks a state; until then RefreshTimeText does nothing.
    /// </summary>
    private ControllerState m_State = null;
    /// <summary>
    /// -1 means no animator state has been applied yet, so OnEnable skips it.
    /// </summary>
    private int iconState = -1;

    void Start()
    {
        gameObject.SetActive(false);
        EventManager.Instance.Subscribe<BonusLevelRefreshedEvent>(this);
        TimeText.text = "";
        m_RewardAnimator.gameObject.SetActive(false);

        if(m_Activity!=null)
        {
            isOpen = m_Activity.IsOpen();
        }

        Refresh();
        RefreshTimeText();
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<BonusLevelRefreshedEvent>(this);
    }

    /// <summary>
    /// Always reports closed, whatever the sub-activity's state.
    /// </summary>
    public override bool IsOpen()
    {
        return false;
    }

    void OnEnable()
    {
        if(m_IconAnimator && iconState >= 0)
        {
            m_IconAnimator.SetInteger("state", iconState);
        }
    }

    public void OnNotify(BonusLevelRefreshedEvent msg)
    {
        // Unity's overloaded check makes this false once the object has been destroyed.
        if(gameObject)
        {
            Refresh();
        }
    }

    public override void SetActivity (IconActivity activity)
    {
        base.SetActivity(activity);
        // The as cast gives null for any other activity type, and then Refresh and the state
        // updates do nothing.
        m_SubActivity = activity as ActivityBonusLevel;
        
        if(m_SubActivity != null)
        {
            m_SubActivity.TryRefreshActivity();
        }

        if(m_Activity!=null)
        {
            isOpen = m_Activity.IsOpen();
        }
    }

    private bool isOpen;

    public override void FlyReward(int reward, Action callback)
    {
        StartCoroutine(_FlyReward(callback));
    }

    private IEnumerator _FlyReward(Action callback)
    {
        // The previous touch-block value is saved so it can be restored afterwards instead of
        // being forced off.
        bool isBlocked = UIRoot.Instance.IsTouchBlocked();
        UIRoot.Instance.SetTouchBlock(true);

        m_RewardAnimator.gameObject.SetActive(true);
        yield return new WaitForSeconds(m_RewardDuration);
        m_RewardAnimator.gameObject.SetActive(false);

        UIRoot.Instance.SetTouchBlock(isBlocked);

        if(callback != null)
        {
            callback();
        }
    }
    
    protected override void RefreshTimeText ()
    {
        if(m_State != null)
        {
            m_State.OnUpdate(this);
        }
    }
    
    /// <summary>
    /// The old state's OnExit runs before the new state's OnEnter; a null state on either side is
    /// skipped.
    /// </summary>
    private void ChangeState(ControllerState state)
    {
        if(m_State != null)
        {
            m_State.OnExit(this);
        }

        m_State = state;

        if(m_State != null)
        {
            m_State.OnEnter(this);
        }
    }

    private void Refresh()
    {
        if(m_SubActivity == null)
            return;

        // Example: a sub-activity that is already open, or one with an unclaimed bonus, gets the
        // open state; only a closed one with every bonus claimed gets the cooling state.
        if(m_SubActivity.IsAlreadyOpen() || !m_SubActivity.IsAllBonusClaimed())
        {
            ChangeState(new ControllerOpenState());
        }
        else 
        {
            ChangeState(new ControllerCoolingState());
        }
    }
}
