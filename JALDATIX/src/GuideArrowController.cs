/*
 * Places the guide arrow at a world position and shows it first if it is inactive; under a Canvas
 * the point is converted to canvas-local coordinates, otherwise it is set directly as the world
 * position.
 */
using UnityEngine;

public class GuideArrowController : UIGuideWindow
{
    void Start()
    {

    }

    public void GuideTo(Vector3 pos, float radius)
    {
        if (!gameObject.activeSelf)
        {
            Show();
        }
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            Vector2 donePos = canvas.transform.InverseTransformPoint(pos);
            transform.localPosition = donePos;
        }
        else
        {
            transform.position = pos;
        }
    }
}
