/*
 * Base behaviour for stacked pop-up windows, working hand in hand with UIManager. Open stores the
 * argument and activates the object, and Show plays the open trigger and runs OnShow and OnOpened.
 * Hide plays the hide trigger, or calls OnHideBack at once when there is no animator or the object
 * is inactive. In OnHideBack a plain hide deactivates the window and lets UIManager promote the
 * next one, while a close notifies listeners, removes the window from UIManager, closes its
 * sub-windows and runs m_CallBack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIPopWindow : UIBase {

    public event Action CloseDisappearEvent;

	public Button BtnClose;
	public bool CanCloseByMask = true;
	public object m_OpenArg;
	public System.Action m_CallBack;
	/// <summary>
	/// Set by Close and never cleared in this class, so a closed window ignores any further Close
	/// calls.
	/// </summary>
	protected bool m_IsClose;
    /// <summary>
    /// True while the hide trigger plays; a second Hide is ignored until OnHideBack resets it.
    /// </summary>
    protected bool m_IsHidding;
    private bool m_IsShowOver;

    // 子窗口集合
    private List<UISubPopWindow> m_SubPopWindows = new List<UISubPopWindow>();
	
	protected override UIType GetUITpye()
	{
		return UIType.PopWindow;
	}
	
	protected void OnEnable()
	{
 		if(BtnClose != null)
		{
			// OnDisable removes this listener again, so deactivating and reactivating does not
			// stack duplicate click handlers.
			BtnClose.onClick.AddListener (this.OnBtnClose);
		}
	}

	protected virtual void OnDisable()
	{
		if(BtnClose != null)
		{
			BtnClose.onClick.RemoveAllListeners();
		}
	}
	
	protected virtual void OnBtnClose()
	{
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnClose, loop: false);
		Close();
	}
	
	public sealed override void  Open(object arg = null)
	{
        m_OpenArg = arg;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }
	
	public sealed override void  Show()
	{
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }

		if(m_Animator != null)
		{
            m_Animator.ResetTrigger("hide");
            m_Animator.SetTrigger ("open");
			// Update(0) makes the animator evaluate the open trigger now rather than on its next
			// update.
			m_Animator.Update(0);
		}

		OnShow ();
		// OnOpened receives the argument stored by Open, so Open has to run before Show.
		OnOpened (m_OpenArg);
    }
	
	protected override void OnOpened(object arg)
	{
		base.OnOpened( arg );

        if (m_SubPopWindows.Count > 0)
        {
            for (int i = 0; i < m_SubPopWindows.Count; i ++)
            {
                if (m_SubPopWindows[i].IsActivity)
                {
                    m_SubPopWindows[i].Show();
                }
            }
        }

		// Sub-windows flagged IsActivity are reshown first, then the mask moves to this window's
		// node.
		UIRoot.Instance.SetMaskToCurrentPopNode (this);
	}
	
	public sealed override void  Hide()
    {
        if (m_IsHidding)
        {
            return;
        }

		OnHide ();

        //先隐藏子窗口
        for (int i = 0; i < m_SubPopWindows.Count; i ++)
        {
            m_SubPopWindows[i].Hide();
        }  

		if(m_Animator != null && gameObject.activeSelf)
		{
            m_IsHidding = true;
            m_Animator.ResetTrigger("open");
            m_Animator.SetTrigger ("hide");
		}
		else
		{
			OnHideBack ();
		}
	}

	public sealed override void  Close()
    {
        if (m_IsClose)
        {
            return;
        }

        m_IsClose = true;

        OnClosed();
        Singleton<UIManager>.Instance.OnPopWindowBeginClose(this);

        // If a hide is already running, Hide returns early, and the OnHideBack that ends it sees
        // m_IsClose and finishes the close.
        if (gameObject.activeSelf && m_Animator != null)
        {
            Hide();
        }
        else
        {
            OnHideBack();
        }     
    }

	//Hide完成回调
	public virtual void OnHideBack()
	{
		m_IsHidding = false;

        m_IsShowOver = false;

        if (m_IsClose)
        {
            if (CloseDisappearEvent != null)
            {
                CloseDisappearEvent.Invoke();
            }

            // UIManager releases the window and, if it was the top, promotes the next one;
            // m_CallBack runs only after that and after the sub-windows are closed.
            Singleton<UIManager>.Instance.ClosePopWindow(this);

            //关闭子窗口
            for (int i = 0; i < m_SubPopWindows.Count; i++)
            {
                m_SubPopWindows[i].Close();
            }

            if (m_CallBack != null)
            {
                m_CallBack();
            }
        }
        else
        {
            if (this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(false);
            }
            Singleton<UIManager>.Instance.OnPopWindowHideEnded(this);
        }
	}

	protected override void OnShow()
	{
		base.OnShow ();

        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_PanelIn, loop: false);
    }

    //打开界面动画完成by Animator
    public virtual void OnShowOver()
    {
        m_IsShowOver = true;
    }

	protected override void OnHide()
	{
		base.OnHide ();

        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_PanelOut, loop: false);
    }

    public void AddSubWindow(UISubPopWindow window)
    {
        m_SubPopWindows.Add(window);
        window.SetParent(this);
    }

    public void RemoveSubWindow(UISubPopWindow window)
    {
        if (m_SubPopWindows.Contains(window))
        {
            m_SubPopWindows.Remove(window);
        }
    }

    public int SubWindowCount()
    {
        return m_SubPopWindows.Count;
    }

    /// <summary>
    /// Returns the window's own list, so changes made by callers affect this window.
    /// </summary>
    public List<UISubPopWindow> GetSubWinows()
    {
        return m_SubPopWindows;
    }

    public bool IsShowOver()
    {
        return m_IsShowOver;
    }
}
