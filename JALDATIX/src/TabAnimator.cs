/*
 * Drives a tab's Animator through an integer "state" parameter. InitSelected queues 1 or 0 for the
 * first setting, and SetSelected queues 2 or 3 for a later change. Update sends the queued value
 * when it differs from the last one sent.
 */
using UnityEngine;

public class TabAnimator : MonoBehaviour {
    public Animator m_Animator;
    
    private int m_State = 0;
    private int m_NextState = 1;
    private bool m_Selected = false;
    public bool Selected
    {
        get { return m_Selected; }
    }

    protected virtual void Start()
    {
        if (m_Animator == null)
        {
            m_Animator = GetComponent<Animator>();
        }
    }

    protected virtual void Update()
    {
        // 状态和目标状态不一致，刷新
        if (m_NextState != m_State)
        {
            SetAnimatiorState(m_NextState);
        }
    }

    public virtual void InitSelected(bool selected)
    {
        m_Selected = selected;
        // -1 matches neither queued value, so Update always sends the first state. Example:
        // InitSelected(true) goes from -1 to 1.
        m_State = -1;
        m_NextState = selected ? 1 : 0;
    }

    public virtual void SetSelected(bool selected)
    {
        m_Selected = selected;
        m_NextState = selected ? 2 : 3;
    }

    protected void SetAnimatiorState(int state)
    {
        if (m_Animator != null && state != m_State)
        {
            m_Animator.SetInteger("state", state);
        }
        // The state is recorded even without an Animator, so Update stops retrying once it has
        // been applied.
        m_State = state;
    }
}
