using System;
using UnityEngine;

/// <summary>
/// 动画 状态机
/// </summary>
[RequireComponent(typeof(Animator))]
public class StateAnimatorController : MonoBehaviour
{
    // States of a shown effect: it plays in state 0, and close plays it out.
    public enum humsType
    {
        close = 1,
    }

    public int m_State;

    protected Animator m_Animator;
    protected int stateId;
    protected Action<int> onAnimationEnded;

    virtual protected void Start()
    {
        m_Animator = GetComponent<Animator>();
        // The Animator must have an integer parameter named "state".
        stateId = Animator.StringToHash("state");
        ChangeState(m_State);
    }


    /// <summary>
    /// just change state.
    /// </summary>
    /// <param name="state"></param>
    virtual public void ChangeState(int state)
    {
        m_State = state;
        if (m_Animator != null)
        {
            m_Animator.SetInteger(stateId, m_State);
        }
    }

    /// <summary>
    /// change state and give a callback on animation ended.
    /// </summary>
    /// <param name="state"></param>
    /// <param name="onAnimationEnded"></param>
    public void ChangeState(int state, Action<int> onAnimationEnded)
    {
        // On an inactive object the animation never plays, so the callback fires at once instead
        // of never.
        if (gameObject.activeInHierarchy)
        {
            // A pending callback is replaced and will not fire.
            this.onAnimationEnded = onAnimationEnded;
            ChangeState(state);
        }
        else
        {
            ChangeState(state);
            if (onAnimationEnded != null)
            {
                onAnimationEnded(state);
            }
        }
    }

    /// <summary>
    /// 动画播放结束事件回调
    /// </summary>
    /// <param name="state"></param>
    public void OnAnimationEnded(int state)
    {
        Debug.Log("LevelTargetAnimation: ended.");
        if (onAnimationEnded != null)
        {
            // The callback is cleared before it is invoked so each one fires at most once.
            Action<int> callback = onAnimationEnded;
            onAnimationEnded = null;
            callback(state);
        }
    }

    virtual public void DestroySelf()
    {
        if (gameObject != null)
            GameObject.Destroy(gameObject);
    }
}
