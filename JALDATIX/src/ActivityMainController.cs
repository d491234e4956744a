/*
 * Runs the activity window: a strip of tabs, one per showable main-table activity, and an area
 * where the selected tab's sub panel is shown. The tabs are built once, on the first open. Later
 * opens only re-select the tab that was current. A lock flag, set by ActivityControllerLockEvent
 * or by a tab while its sub panel loads, stops the window from closing until the lock is released.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class ActivityMainController : UIPopWindow, IEventHandler<ActivityControllerLockEvent>
{
	public ScrollRect TabScrollView;
	public ActivityMainTableController TabController;
	public SpriteAtlas TableAtlas;
	public GameObject SubPanel;
	public GameObject CommingSoon;

	/// <summary>
	/// Holds the tabs built on the first open. UnSelectOthers and RefreshRedPoint walk this list.
	/// </summary>
	private List<ActivityMainTableController> TagTables = new List<ActivityMainTableController>();
	private bool m_IsLock;

	private ActivityMainTableController m_CurrentSelect;
	public ActivityMainTableController CurrentSelect
	{
		set { m_CurrentSelect = value; }
	}

	/// <summary>
	/// This field is never assigned here, so it stays 0. It is compared with the activity list
	/// index, not the tab count.
	/// </summary>
	private int m_DefaultSelectIndex;

	private bool m_IsScrollViewInited;

	private void Start()
	{
		// The subscription lasts for the object's lifetime and is paired with the Unsubscribe in
		// OnDestroy.
		EventManager.Instance.Subscribe<ActivityControllerLockEvent>(this);
	}

	private void OnDestroy()
	{
		EventManager.Instance.Unsubscribe<ActivityControllerLockEvent>(this);
	}

	public bool Lock
	{
		get { return m_IsLock; }
		set { m_IsLock = value; }
	}

	protected override void OnOpened(object arg)
	{
		// Hidden on each open so a "coming soon" state left by the last selection does not carry
		// over.
		SetCommingSoonVisible(false);
		InitTables();
    }

	private void InitTables()
	{
		if(m_IsScrollViewInited)
		{
			if(m_CurrentSelect!=null)
			{
				// Later opens reuse the existing tabs and restore the current one without
				// reloading its sub panel.
				m_CurrentSelect.ReSelect();
            }
			return;
		}
		m_IsScrollViewInited = true;

		if (TableAtlas != null)
		{
			List<MainTableActivity> list = ActivityManager.Instance.GetMainTableActivities();
			for(int i=0;i< list.Count;i++)
			{
				MainTableActivity activity = list[i];
				if(activity.CanShow())
				{
					ActivityMainTableController table = CreateTabController();
					table.Refresh(activity, TableAtlas);
					// Index i counts every activity, including hidden ones. Example: if activity 0
					// cannot show, no tab matches index 0, and nothing is selected.
					if(m_DefaultSelectIndex == i)
					{
						m_CurrentSelect = table;
					}
					else
					{
						// Tabs that aren't selected start hidden, so their animator ends in the
						// hidden state.
						table.Hide();
					}						
					TagTables.Add(table);
				}
			}
			if(m_CurrentSelect!=null)
			{
				m_CurrentSelect.Select();
			}
		}
		// Scrolling on the tab strip is turned off once it is built.
		TabScrollView.enabled = false;
	}

	private ActivityMainTableController CreateTabController()
	{
		// Clones the template tab. It is activated because the template itself may be inactive in
		// the scene.
		ActivityMainTableController tab = GameObject.Instantiate(TabController) as ActivityMainTableController;
		tab.gameObject.SetActive(true);
		tab.transform.SetParent(TabScrollView.content.transform, false);
		return tab;
	}

	public void UnSelectOthers(ActivityMainTableController curr)
	{
		for(int i=0;i<TagTables.Count;i++)
		{
			ActivityMainTableController ele = TagTables[i];
			if(ele!=curr)
			{
				ele.UnSelect();
            }
        }
    }

	public void RefreshRedPoint()
    {
        for (int i = 0; i < TagTables.Count; i++)
        {
			TagTables[i].RefreshRedPoint();
        }
    }

	public void SetCommingSoonVisible(bool isVisible)
	{
		CommingSoon.SetActive(isVisible);
	}

	public void OnNotify(ActivityControllerLockEvent message)
	{
		// Only the event and the tabs change the lock. OnBtnClose checks it.
		m_IsLock = message.isLock;
	}

    #region BUTTON EVENTS
    protected override void OnBtnClose()
	{
		// While locked (for example during an async sub panel load), close requests are dropped,
		// not queued.
		if (!m_IsLock)
			base.OnBtnClose();
	}
	#endregion

	public override void OnHideBack()
	{
		base.OnHideBack();

		WorldController worldController = SingletonOnce<WorldController>.Instance;
		// Unity's bool conversion on the object skips the icon animation when no world controller
		// is alive.
		if (worldController)
		{
			worldController.TopController.m_ActivityBtn.ShowAnim();
		}
    }
}
