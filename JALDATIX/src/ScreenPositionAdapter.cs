/*
 * Keeps m_ScreenPosition equal to this object's screen position measured from the screen centre,
 * also in edit mode. It is recomputed at Start and in every frame where the position differs from
 * the one stored at Start. Verify previews a guide dialog at that point.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ScreenPositionAdapter : MonoBehaviour
{
    public Canvas m_Canvas;

    [Header("Relative to screen center")]
    public Vector2 m_ScreenPosition = Vector2.zero;

    private Vector3 worldPoint = Vector3.zero;

    void Start()
    {
        worldPoint = transform.position;

        Refresh();
    }

    void Update()
    {
        if (worldPoint != transform.position)
        {
            Refresh();
        }
    }

    void Refresh()
    {
        Vector2 canvasPos = Vector2.zero;
        if (m_Canvas != null)
        {
            // With a canvas, its camera converts the point; otherwise Camera.main does and the
            // depth is dropped.
            canvasPos = RectTransformUtility.WorldToScreenPoint(m_Canvas.worldCamera, transform.position);
        }
        else
        {
            Vector3 camToWorld = Camera.main.WorldToScreenPoint(transform.position);

            canvasPos.x = camToWorld.x;
            canvasPos.y = camToWorld.y;
        }

        float halfX = Screen.width / 2f;
        float halfY = Screen.height / 2f;

        // Subtracting half the screen size makes the centre 0,0, so on a 1920 by 1080 screen the
        // point 960,540 becomes 0,0.
        canvasPos.x = canvasPos.x - halfX;
        canvasPos.y = canvasPos.y - halfY;

        m_ScreenPosition = canvasPos;
    }

    [ContextMenu("Verify")]
    void Verify()
    {
        GuideDialogController dialog = GetComponent<GuideDialogController>();
        dialog.ShowDialog("", m_ScreenPosition);
    }
}
