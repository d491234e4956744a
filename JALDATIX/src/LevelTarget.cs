/*
 * Shows one level-goal icon, chosen by an int: 0, 1 or 2. The value -1 hides the whole panel. An
 * optional tick or cross marks whether the goal was met.
 */
using UnityEngine;
using JALDATIX;

public class LevelTarget : MonoBehaviour
{
    public GameObject m_NoAngryObject;
    public GameObject m_NoBurntObject;
    public GameObject m_NoThrowObject;
    public GameObject m_Check;
    public GameObject m_X;

    public void ShowTarget(int target, bool checkVisible = false)
    {
        // Returns early, so the icons and tick keep their previous state while the panel is
        // hidden.
        if (target == -1)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // All icons are cleared first, so each call shows at most one. Any other value leaves the
        // panel visible with no icon and the tick unchanged.
        m_NoAngryObject.SetActive(false);
        m_NoBurntObject.SetActive(false);
        m_NoThrowObject.SetActive(false);

        switch (target)
        {
            case 0:
                m_NoAngryObject.SetActive(true);
                SetCheckVisible(checkVisible);
                break;
            case 1:
                m_NoThrowObject.SetActive(true);
                SetCheckVisible(checkVisible);
                break;
            case 2:
                m_NoBurntObject.SetActive(true);
                SetCheckVisible(checkVisible);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The tick and the cross always show opposite states. Either may be unassigned.
    /// </summary>
    void SetCheckVisible(bool isCheckVisible)
    {
        if (m_Check != null)
        {
            m_Check.SetActive(isCheckVisible);
        }
        if (m_X != null)
        {
            m_X.SetActive(!isCheckVisible);
        }
    }
}
