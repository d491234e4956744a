/*
 * Base entrance icon that holds a visibility flag and a TableEntrance config row, which GetWeight
 * and IsLeft read. By default it counts as open and UpdateUI does nothing.
 */
using UnityEngine;

public class EntranceIcon : MonoBehaviour
{
    public bool IsVisible
    {
        get
        {
            return m_IsVisible;
        }

        set
        {
            m_IsVisible = value;
        }
    }

    private bool m_IsVisible = true;
    private TableEntrance m_EntranceCfg;

    public void SetEntranceCfg(TableEntrance cfg)
    {
        m_EntranceCfg = cfg;
    }

    public int GetWeight()
    {
        return m_EntranceCfg.weight;
    }

    public bool IsLeft()
    {
        // Only pos 0 counts as left; every other value counts as not left.
        return m_EntranceCfg.pos == 0;
    }

    public virtual void UpdateUI()
    {
    }

    public virtual bool IsOpen()
    {
        return true;
    }
}
