using UnityEngine;

/// <summary>
/// One level dot of an upgrade row: shows the item's level as reached, not reached, or locked.
/// </summary>
public class UpgradeButtonPoint : MonoBehaviour
{
    public GameObject m_Upgraded;
    public GameObject m_NotUpgraded;
    public GameObject m_Locked;

    public void SetUpgrade()
    {
        Show(m_Upgraded);
    }

    public void SetNotUpgrade()
    {
        Show(m_NotUpgraded);
    }

    public void SetLock()
    {
        Show(m_Locked);
    }

    private void Show(GameObject state)
    {
        if (m_Upgraded)
            m_Upgraded.SetActive(state == m_Upgraded);
        if (m_NotUpgraded)
            m_NotUpgraded.SetActive(state == m_NotUpgraded);
        if (m_Locked)
            m_Locked.SetActive(state == m_Locked);
    }
}
