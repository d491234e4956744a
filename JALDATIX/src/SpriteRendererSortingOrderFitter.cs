/*
 * Once at Start, sets this SpriteRenderer's sorting order to the nearest ancestor canvas's order
 * plus additionalOrderNum, then removes this component.
 */
using UnityEngine;

/// <summary>
/// Fit SpriteRenderer's sorting order with it parent canvas.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererSortingOrderFitter : MonoBehaviour
{
    [Tooltip("More orders than parent canvas's order")]
    public int additionalOrderNum = 1;

    SpriteRenderer _renderer;

    void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        // Without a parent, Start returns early and the component is not removed.
        if(transform.parent == null)
        {
            return;
        }
        var parentCanvas = transform.parent.GetComponentInParent<Canvas>();
        if (_renderer != null && parentCanvas != null)
        {
            _renderer.sortingOrder = parentCanvas.sortingOrder + additionalOrderNum;
        }
        Destroy(this);
    }
}
