/*
 * Two-object on/off switch. The getter reads m_OpenObject's own active state, and setting a value
 * shows one object and hides the other.
 */
using UnityEngine;

public class SettingSwitchFlag : MonoBehaviour
{
    public GameObject m_OpenObject;
    public GameObject m_CloseObject;

    public bool IsOpen
    {
        get
        {
            return m_OpenObject.activeSelf;
        }
        set
        {
            m_OpenObject.SetActive(value);
            m_CloseObject.SetActive(!value);
        }
    }
}
