/*
 * Drives a checkmark or open marker through an Animator. State changes requested through ShowOpen
 * (1) or ShowOpened (2) are stored and applied in the next Update. A checked flag or pending state
 * that was set before Start is applied once, when Start runs.
 */
using UnityEngine;

public class UpgradeItemCheck : MonoBehaviour
{
	void Start ()
	{
		if( m_Animator == null )
		{
			m_Animator = GetComponent<Animator>();
		}

		// SetChecked only changes the animation if it is called before Start runs. After that, the
		// flag is set but nothing reads it again.
		if( m_IsChecked)
		{
			Utils.JumpToAnimation(m_Animator, m_CheckNodeAnimation, 1f, -1);
		}

		if (m_State > 0)
		{
			m_Animator.SetInteger ("state", m_State);
		}
	}

	public void SetVisible (bool isVisible)
	{
		gameObject.SetActive (isVisible);
	}

	public void SetChecked ()
	{
		m_IsChecked = true;
	}

	public void ShowOpen ()
	{
		m_State = 1;
		m_StateChange = true;
	}

	public void ShowOpened ()
	{
		m_State = 2;
		m_StateChange = true;
	}

	void Update ()
	{
		if (m_StateChange)
		{
			m_StateChange = false;
			m_Animator.SetInteger ("state", m_State);
		}
	}

	public Animator m_Animator;

	public string m_CheckNodeAnimation;

	private bool m_IsChecked;

	private int m_State;

	private bool m_StateChange;
}
