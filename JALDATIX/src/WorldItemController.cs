/*
 * Passes a pair of edge values to the level, key and upgrade roots, each together with the x
 * offset of its own layer.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldItemController : MonoBehaviour
{
    public Transform m_LevelLayer;
    public WorldLevelRoot[] m_LevelRoots;

    public Transform m_KeyLayer;
    public WorldKeyRoot[] m_KeyRoots;

    public Transform m_UpgradeLayer;
    public WorldUpgradeRoot[] m_UpgradeRoots;

    public Button restaurantBtn;

    private RectTransform _rectTrans;
    private RectTransform rectTransform
    {
        get
        {
            if (_rectTrans == null)
            {
                _rectTrans = GetComponent<RectTransform>();
            }
            return _rectTrans;
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Each offset is this item's local x plus the layer's local x, or the item's x alone when the
    /// layer is unset. For example, an item at 300 with a key layer at -40 gives ko = 260.
    /// </summary>
    public void OnEdgeChanged(float minEdge, float maxEdge)
    {
        var p = transform.localPosition.x;
        var lo = p;
        if (m_LevelLayer != null)
            lo += m_LevelLayer.localPosition.x;

        var ko = p;
        if (m_KeyLayer != null)
            ko += m_KeyLayer.localPosition.x;

        var uo = p;
        if (m_UpgradeLayer != null)
            uo += m_UpgradeLayer.localPosition.x;
        // Level roots are required here. The key and upgrade loops stop at once when their array
        // is null.
        for (var i = 0; i < m_LevelRoots.Length; i++)
        {
            m_LevelRoots[i].OnEdgeChanged(minEdge, maxEdge, lo);
        }

        for (var i = 0; m_KeyRoots != null && i < m_KeyRoots.Length; i++)
        {
            m_KeyRoots[i].OnEdgeChanged(minEdge, maxEdge, ko);
        }

        for (var i = 0; m_UpgradeRoots != null && i < m_UpgradeRoots.Length; i++)
        {
            m_UpgradeRoots[i].OnEdgeChanged(minEdge, maxEdge, uo);
        }
    }
}
