/*
 * Holds an inspector-set list of guide RectTransforms; GetNode returns null for a missing array or
 * an out-of-range index.
 */
using UnityEngine;

public class GuideNodes : MonoBehaviour
{
    public RectTransform[] m_Nodes;

    public RectTransform[] Nodes
    {
        get
        {
            return m_Nodes;
        }
    }

    public RectTransform GetNode(int idx)
    {
        if (m_Nodes != null && idx >= 0 && idx < m_Nodes.Length)
        {
            return m_Nodes[idx];
        }
        return null;
    }
}
