/*
 * Animator-driven form of the level-goal icon: 0, 1 and 2 each show one icon, and any other value
 * hides the object.
 */
using UnityEngine;
using JALDATIX;

public class LevelTargetAnimator : StateAnimatorController
{
    public GameObject m_NoAngryObject;
    public GameObject m_NoBurntObject;
    public GameObject m_NoThrowObject;

    public void ShowTarget(int target)
    {
        m_NoAngryObject.SetActive(false);
        m_NoBurntObject.SetActive(false);
        m_NoThrowObject.SetActive(false);
        switch (target)
        {
            case 0:
                m_NoAngryObject.SetActive(true);
                break;
            case 1:
                m_NoThrowObject.SetActive(true);
                break;
            case 2:
                m_NoBurntObject.SetActive(true);
                break;
            default:
                // This class never reactivates its own object, so once an unknown value hides it,
                // later valid calls leave it hidden unless something else enables it.
                gameObject.SetActive(false);
                break;
        }
    }
}
