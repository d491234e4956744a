/*
 * Plays a one-shot upgrade effect. ShowEffect turns the effect object on and drives the animator's
 * "state" to 1. OnShowEffectEnd hides the effect, tells the parent UpgradeController that the
 * effect has ended and puts the state back to 0.
 */
using DG.Tweening;
using UnityEngine;

public class UpgradeEffect : MonoBehaviour
{
	void Start ()
	{
		m_Effect.SetActive (false);
	}

	public void ShowEffect ()
	{
		m_Effect.SetActive (true);

		if (null != m_Animator)
		{
			m_Animator.SetInteger ("state", 0);
			m_Animator.SetInteger ("state", 1);
		}
	}

	public void OnRefresh ()
	{

	}

	public void OnShowEffectEnd ()
	{
		m_Effect.SetActive (false);

		if (null != m_Parent)
		{
			m_Parent.ShowUpgradeEffectEnd ();
		}

		if (null != m_Animator)
		{
			m_Animator.SetInteger ("state", 0);
		}
	}

    public void SetOrder(int order)
    {
        // Adds to the current sorting order rather than setting it, so repeated calls accumulate.
        m_Effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;

    }

    public Animator m_Animator;

	public UpgradeController m_Parent;

	public GameObject m_Effect;
}
