/*
 * Base component for UI windows. It provides virtual Open, Show, Hide and Close hooks for
 * subclasses and finds an Animator on the same object if none is assigned. Timers started through
 * startTimer are tracked and stopped when the window reopens, is released or is destroyed.
 * OnClosed removes the window from UIRoot using the type from GetUITpye.
 */
using System.Linq;
using System.Collections.Generic;
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;

public class UIBase : MonoBehaviour
{
    public enum UIType
    {
        PopWindow,
        TopWindow,
        MsgBox,
        Guide,
        SubPopWindow,
        TipWindow,
    }

    public Animator m_Animator;
    List<Timer> _timerList;

    public virtual void Awake()
    {
        if (m_Animator == null)
        {
            m_Animator = GetComponent<Animator>();
        }

        _timerList = new List<Timer>();
    }

    public virtual void Open(object arg)
    {
    }

    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
    }

    public virtual void Close()
    {
    }
    protected virtual void OnOpened(object arg)
    {
        // Reopening stops timers left from the previous opening.
        releaseAllTimer();
    }
    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }

    protected virtual void OnClosed()
    {
        // Removal is keyed by window type, so subclasses override GetUITpye to be removed
        // correctly.
        UIRoot.Instance.RemoveChiled(GetUITpye());
    }

    protected virtual UIType GetUITpye()
    {
        return UIType.PopWindow;
    }

    #region Timer

    protected virtual Timer startTimer(float timeSeconds, TimerScheduler.Callback callback, bool loop = false)
    {
        var timer = Timer.Start(timeSeconds, callback, loop);
        _timerList.Add(timer);
        return timer;
    }

    #endregion
    
    public virtual void Release()
    {
        if (gameObject != null)
        {
            GameObject.Destroy(gameObject);
        }
        // Destroy takes effect at frame end, so timers are stopped here at once; OnDestroy later
        // runs this again on an empty list.
        releaseAllTimer();
    }

    private void OnDestroy()
    {
        releaseAllTimer();
    }

    private void releaseAllTimer()
    {
        // Where is lazy, so activity is checked as each timer is reached; only active timers get
        // Stop.
        var list = _timerList.Where(timer => timer.IsActive);
        foreach (var timer in list)
        {
            timer.Stop();
        }
        // Inactive timers are dropped from the list as well.
        _timerList.Clear();
    }
}
