/*
 * A row of product cells with a count and a bounds-checked lookup.
 */
using UnityEngine;

public class DressupProductLine : MonoBehaviour 
{
    public DressupProduct[] m_Products;

    public int Count
    {
        get
        {
            if (m_Products == null)
            {
                return 0;
            }
            return m_Products.Length;
        }
    }

    public DressupProduct GetProduct(int index)
    {
        // Returns null for a null array or an index outside it, instead of throwing.
        if (m_Products != null && index >= 0 && index < m_Products.Length)
        {
            return m_Products[index];
        }
        return null;
    }

}
