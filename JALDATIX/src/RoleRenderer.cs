/*
 * Wraps a Spine skeleton driven by a Mecanim Animator into a role renderer that the customer and
 * waiter renderers extend. RoleEventListener receives animation-event calls by method name and
 * forwards them to assignable callbacks, ignoring any that are unset. RoleRenderer mirrors the
 * current RoleAnimState in the animator's "state" integer and also writes the "walk", "patience"
 * and "victory" parameters. Every parameter write is skipped when no animator is assigned.
 * Subclasses override sorting, movement and touch handling; the base touch handlers never report a
 * hit.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using System;
using System.Collections;

public class RoleEventListener : MonoBehaviour
{
    public Action onDineEnded;
    public Action onSitDownEnded;
    public Action onStandUpEnded;
    public Action onIdleEnded;
    public Action onCelebrateEnded;
    public Action onDisappearEnded;

    public void OnDineEnded()
    {
        Debug.Log("Customer Spine Animation Event: OnDineEnded");
        if (onDineEnded != null)
            onDineEnded();
    }

    public void OnSitDownEnded()
    {
        if (onSitDownEnded != null)
            onSitDownEnded();
    }

    public void OnStandUpEnded()
    {
        if (onStandUpEnded != null)
            onStandUpEnded();
    }

    public void OnIdleEnded()
    {
        if (onIdleEnded != null)
            onIdleEnded();
    }

    public void OnCelebrateEnded()
    {
        if (onCelebrateEnded != null)
            onCelebrateEnded();
    }

    public void OnDisappearEnded()
    {
        if (onDisappearEnded != null)
            onDisappearEnded();
    }
}

public class RoleRenderer : MonoBehaviour
{
    public SkeletonMecanim skeleton;
    public Animator animator;

    public string AssetPath { get; set; }
    public bool Cached { get; set; }

    public RoleEventListener m_EventListener;
    /// <summary>
    /// The base sorting order; subclasses offset their own renderers from this value.
    /// </summary>
    protected int m_SortedOrder = 0;
    public virtual int SortedOrder
    {
        get { return m_SortedOrder; }
        set
        {
            m_SortedOrder = value;
        }
    }

    public RoleAnimState state;

    public RoleEventListener AnimEventListener
    {
        get { return m_EventListener; }
    }

    public virtual void JumpToState(string stateName, float normalizedTime)
    {
        if (animator != null)
            Utils.JumpToAnimation(animator, stateName, normalizedTime);
    }

    public virtual void SetAnimatorInteger(string key, int value)
    {
        if (animator != null)
            animator.SetInteger(key, value);
    }

    public virtual void SetAnimatorFloat(string key, float value)
    {
        if (animator != null)
            animator.SetFloat(key, value);
    }

    public virtual void SetAnimatorBool(string key, bool value)
    {
        if (animator != null)
            animator.SetBool(key, value);
    }

    public virtual void Reset()
    {
        // Reset writes state and the parameters directly rather than going through
        // ChangeAnimState, so the animator is reset even when state already reads Stand. It also
        // restores playback speed in case the animator was paused.
        state = RoleAnimState.Stand;
        SetAnimatorInteger("state", (int)RoleAnimState.Stand);
        SetAnimatorInteger("walk", 0);
        SetAnimatorFloat("patience", 0);
        Resume();
    }

    public virtual void Stand()
    {
        SetAnimatorInteger("walk", 0);
        ChangeAnimState(RoleAnimState.Stand);
    }

    public virtual void Disappear()
    {
        ChangeAnimState(RoleAnimState.Leave);
    }

    public virtual void Walk(MapDirection direct)
    {
        SetAnimatorInteger("walk", (int)direct);
        ChangeAnimState(RoleAnimState.Walk);
    }

    public virtual void Sit()
    {
        ChangeAnimState(RoleAnimState.Sit);
        // Reassigning the same order makes subclass setters recompute their layering for the new
        // Sit state.
        SortedOrder = m_SortedOrder;
    }

    public virtual void Pause()
    {
        // A speed of zero freezes the animator in place; Resume sets it back to 1.
        if (animator != null)
            animator.speed = 0f;
    }

    public virtual void Resume()
    {
        if (animator != null)
            animator.speed = 1f;
    }

    public virtual void Celebrate(bool isVictory)
    {
        // Victory is sent to the animator as a float, 1 or 0.
        SetAnimatorFloat("victory", (isVictory) ? 1 : 0);
        ChangeAnimState(RoleAnimState.Celebrate);
    }

    protected virtual void ChangeAnimState(RoleAnimState nextState)
    {
        // Only real changes are pushed, so repeating the current state does not write to the
        // animator again.
        if (state != nextState)
        {
            state = nextState;
            SetAnimatorInteger("state", (int)state);
        }
    }

    public bool IsCurrentState(RoleAnimState state)
    {
        return this.state == state;
    }

    public virtual void UpdateHands(GameObject left, GameObject right) { }

    public virtual bool OnTouchBegan(Vector3 worldPosition)
    {
        return false;
    }

    public virtual bool OnTouchEnded(Vector3 worldPosition, bool alreadyHit)
    {
        return false;
    }
    
    public void Hide()
    {
        // Deactivating the object also stops any running DelayExecute coroutine, so pending
        // callbacks are dropped.
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Release()
    {
        Destroy(gameObject);
    }

    public void DelayExecute(float seconds, Action onExecuted)
    {
        // Runs the callback after the given number of seconds of scaled game time, using a
        // coroutine on this object. A null callback just waits and does nothing.
        StartCoroutine(DelayExecutor(seconds, onExecuted));
    }

    IEnumerator DelayExecutor(float seconds, Action onExecuted)
    {
        yield return new WaitForSeconds(seconds);

        if (onExecuted != null)
            onExecuted();
    }
}
