/*
 * Marker over a clicked cooker: IsRed switches between its green and red sprites, and SortedOrder
 * sets the sorting order of both sprites together.
 */
using UnityEngine;

public class ContentCheck : MonoBehaviour
{
    public SpriteRenderer m_GreenRenderer;
    public SpriteRenderer m_RedRenderer;

    public bool IsRed
    {
        set
        {
            m_GreenRenderer.gameObject.SetActive(!value);
            m_RedRenderer.gameObject.SetActive(value);
        }
    }

    public int SortedOrder
    {
        set
        {
            m_GreenRenderer.sortingOrder = value;
            m_RedRenderer.sortingOrder = value;
        }
    }
}
