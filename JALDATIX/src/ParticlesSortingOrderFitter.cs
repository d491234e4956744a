/*
 * Once at Start, sets every ParticleSystemRenderer on or under this object to the nearest ancestor
 * canvas's sorting order plus additionalOrderNum, then removes this component.
 */
using UnityEngine;

/// <summary>
/// Fit ParticleSystemRenderers' sorting order with their parent canvas.
/// </summary>
public class ParticlesSortingOrderFitter : MonoBehaviour
{
    [Tooltip("More orders than parent canvas's order")]
    public int additionalOrderNum = 1;

    void Start()
    {
        if(transform.parent == null)
        {
            return;
        }
        var rs = GetComponentsInChildren<ParticleSystemRenderer>();
        // The search begins at the parent, so a Canvas on this object is skipped; a canvas order
        // of 5 with the default of 1 gives the renderers 6.
        Canvas c = transform.parent.GetComponentInParent<Canvas>();
        if (rs != null && rs.Length > 0 && c != null)
        {
            for(int i=0; i< rs.Length;i++)
            {
                rs[i].sortingOrder = c.sortingOrder + additionalOrderNum;
            }
        }
        Destroy(this);
    }
}
