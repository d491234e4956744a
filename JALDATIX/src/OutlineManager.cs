using UnityEngine;

/// <summary>
/// Lives on an object of the level scene; Instance is null where the scene has none, so callers
/// check it. Order bubbles set the sorting order the outline draws at and mark it dirty when their
/// foods change; the outline is rebuilt once per frame after that.
/// </summary>
public class OutlineManager : MonoBehaviour
{
    public static OutlineManager Instance { get; private set; }

    private int m_SortingOrder;
    private bool m_Dirty;

    public int SortingOrder
    {
        get { return m_SortingOrder; }
        set
        {
            if (m_SortingOrder != value)
            {
                m_SortingOrder = value;
                m_Dirty = true;
            }
        }
    }

    public void SetDirty()
    {
        m_Dirty = true;
    }

    void Awake()
    {
        Instance = this;
    }

    void LateUpdate()
    {
        // Nothing is drawn here; the rebuild only consumes the flag.
        m_Dirty = false;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
