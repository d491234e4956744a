/*
 * Once at Start, adds the nearest ancestor canvas's sorting order to this canvas's own, so order 3
 * under a parent at 10 becomes 13, then removes this component.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class SubCanvasSortOrderFitter : MonoBehaviour {

    Canvas canvas;
    void Start()
    {
        canvas = GetComponent<Canvas>();
        if (canvas != null && transform.parent != null)
        {
            var parentCanvas = transform.parent.GetComponentInParent<Canvas>();
            if (parentCanvas != null)
            {
                canvas.sortingOrder += parentCanvas.sortingOrder;
            }
        }
        Destroy(this);
    }
}
