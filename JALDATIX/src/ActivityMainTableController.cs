/*
 * Handles one tab in the activity window: its images, label, red point and animator state. It also
 * loads the activity's sub panel the first time the tab is selected and caches it after that.
 * Refresh must run before any other call, because every other method uses the stored activity.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class ActivityMainTableController : MonoBehaviour
{
	public Image DarkImg;
	public Image LightImg;
	public Text DarkText;
	public Text LightText;
	public RedPointController redPointController;

	public Animator Animator;

	public ActivityMainController MainController;

	private ActivityMainSubController SubPanel;
	private MainTableActivity m_Activity;

	/// <summary>
	/// -1 means no state is set yet, so the next SetAnimatiorState always writes.
	/// </summary>
	private int m_AnimatorState = -1;

	private bool m_IsSelected;


	public void Refresh(MainTableActivity activity, SpriteAtlas atlas)
	{
		TableActivity data = activity.GetActivityData();

        m_Activity = activity;
		DarkImg.sprite = atlas.GetSprite(data.darkImg);
		LightImg.sprite = atlas.GetSprite(data.lightImg);

		string name = JALDATIX.Localization.L(data.name);
		DarkText.text = name;
		LightText.text = name;

		RefreshRedPoint();
	}

	public void Select()
	{
        if (m_IsSelected)
            return;

        // Set first so that if the window reopens, ReSelect restores this tab.
        MainController.CurrentSelect = this;

		m_IsSelected = true;
        MainController.UnSelectOthers(this);
		// A closed activity shows the shared "coming soon" view instead of a sub panel. Hide
		// clears that view again.
		if (!m_Activity.IsOpen())
		{
			MainController.SetCommingSoonVisible(true);
		}
		else if (SubPanel != null)
		{
			SubPanel.OnShow();
		}
		else
		{
            // Locks the window during the async load. The lock is released in the callback even if
            // the load returns null.
            MainController.Lock = true;
            m_Activity.LoadSubController((ActivityMainSubController obj)=> {
                SubPanel = obj;
                if (SubPanel != null)
                {
                    SubPanel.MainController = MainController;
					// The tab may have been unselected while loading. In that case the panel is
					// cached but not attached or shown.
					if (m_IsSelected)
					{
                        SubPanel.transform.SetParent(MainController.SubPanel.transform, false);
                        SubPanel.OnShow();
					}
				}
                MainController.Lock = false;
            });
		}
		m_Activity.TableSelect();
		RefreshRedPoint();

		SetAnimatiorState(1);
    }

	public void ReSelect()
    {
		// Writes the animator directly, without the change check, because the animator may have
		// been reset while the window was hidden. It does not call UnSelectOthers or TableSelect
		// again.
		m_IsSelected = true;
		m_AnimatorState = 1;
		Animator.SetInteger("state", m_AnimatorState);

		if(SubPanel!=null)
		{
			SubPanel.OnShow();
		}
    }

	public void UnSelect()
	{
        if (m_IsSelected)
        {
            // Hide sets 4 and then resets the state to -1, so state 2 is always written next and
            // an unselected tab ends at 2. A tab hidden directly ends at 4.
            Hide();

            SetAnimatiorState(2);
        }
           
	}

	public void Hide()
    {
		if (!m_Activity.IsOpen())
		{
			MainController.SetCommingSoonVisible(false);
		}
		else if (SubPanel != null)
		{
			SubPanel.OnHide();
		}
        m_IsSelected = false;
        SetAnimatiorState(4);
		m_AnimatorState = -1;
	}

	public void RefreshRedPoint()
    {
        if (redPointController != null)
        {
			redPointController.Show(m_Activity.GetRedPointData());
		}
    }

	private void SetAnimatiorState(int state)
	{
		// Skips writing when the state hasn't changed.
		if (state != m_AnimatorState)
		{
			m_AnimatorState = state;
			Animator.SetInteger("state", m_AnimatorState);
		}
	}

	public void OnClick()
	{
		// Clicks are ignored while a sub panel is loading.
		if (MainController.Lock)
			return;

		Select();
	}
}
