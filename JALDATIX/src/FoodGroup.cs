using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parts arrive asynchronously in icon order and draw in that order, later parts on top. A hand
/// shifts the parts by its offset (SetOffset); a warmer shows them centred on its mount. The food's
/// action (working, done, burnt) goes to each part's Animator as the "state" integer.
/// </summary>
public class FoodGroup : MonoBehaviour
{
    private readonly List<GameObject> m_Parts = new List<GameObject>();
    private Vector2 m_Offset = Vector2.zero;
    private FoodAction m_Action = FoodAction.Default;

    public void AddParts(List<GameObject> parts)
    {
        for (int i = 0; i < parts.Count; i++)
        {
            GameObject part = parts[i];
            if (part == null)
            {
                continue;
            }
            part.transform.SetParent(transform, false);
            int order = m_Parts.Count;
            Renderer[] renderers = part.GetComponentsInChildren<Renderer>(true);
            for (int j = 0; j < renderers.Length; j++)
            {
                renderers[j].sortingOrder = order;
            }
            m_Parts.Add(part);
        }
        PlaceParts();
        SetAction(m_Action);
    }

    public void SetOffset(Vector2 offset)
    {
        m_Offset = offset;
        PlaceParts();
    }

    public void SetWarmerFood()
    {
        SetOffset(Vector2.zero);
    }

    public void SetAction(FoodAction action)
    {
        m_Action = action;
        for (int i = 0; i < m_Parts.Count; i++)
        {
            if (m_Parts[i] == null)
            {
                continue;
            }
            Animator animator = m_Parts[i].GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.SetInteger("state", (int)action);
            }
        }
    }

    void PlaceParts()
    {
        for (int i = 0; i < m_Parts.Count; i++)
        {
            if (m_Parts[i] != null)
            {
                m_Parts[i].transform.localPosition = new Vector3(m_Offset.x, m_Offset.y, 0f);
            }
        }
    }
}
