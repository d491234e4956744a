/*
 * Once at Start, overrides this canvas's sorting order so it sits above the nearest ancestor
 * canvas, then removes this component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas), typeof(GraphicRaycaster))]
public class CanvasSortingOrderFitter : MonoBehaviour
{
    [Tooltip("More orders than parent canvas's order")]
    public int additionalOrderNum = 1;

    private Canvas _canvas;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _canvas.referencePixelsPerUnit = 1;
    }

    private void Start()
    {
        if (transform.parent == null)
        {
            return;
        }

        // Searching from the parent skips this object's own Canvas; with a parent order of 5 and
        // additionalOrderNum 1, this canvas gets 6.
        Canvas parentCanvas = transform.parent.GetComponentInParent<Canvas>();
        if (_canvas != null && parentCanvas != null)
        {
            _canvas.overrideSorting = true;
            _canvas.sortingOrder = parentCanvas.sortingOrder + additionalOrderNum;
        }

        Destroy(this);
    }
}
