/*
 * Plays the show trigger for the full-star effect, using the Animator on the same object when none
 * is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelHeadSliderController : MonoBehaviour
{
    public Animator m_Animator;

    // Use this for initialization
    private void Start()
    {
        if (m_Animator == null)
            m_Animator = GetComponent<Animator>();
    }

    public void ShowFullStar()
    {
        if (m_Animator != null)
            m_Animator.SetTrigger("show");
    }
}
