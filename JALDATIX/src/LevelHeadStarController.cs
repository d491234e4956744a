/*
 * Shows or hides one star through its Animator's triggers, falling back to the Animator on the
 * same object. Each ShowGetStar call adds order to the effect particle renderer's sorting order,
 * so repeated calls accumulate.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelHeadStarController : MonoBehaviour
{
    public Animator m_Animator;
    public GameObject m_Effect;

    // Use this for initialization
    void Start()
    {
        if (m_Animator == null)
            m_Animator = GetComponent<Animator>();
    }

    public void ShowGetStar(int order)
    {
        if (m_Animator != null)
            m_Animator.SetTrigger("show");
        if (m_Effect != null)
        {
            m_Effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
        }
    }
    public void HideStar()
    {
        if (m_Animator != null)
            m_Animator.SetTrigger("hide");
    }
}
