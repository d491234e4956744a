using UnityEngine;

/// <summary>
/// One world unit is one design pixel. On a screen wider than the design aspect the design height
/// fills the screen; on a narrower one the design width does, and more height shows.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ScreenAdaptiveCamera : MonoBehaviour
{
    public Vector2 m_DesignResolution = new Vector2(1136, 768);

    public void Adapt()
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null || Screen.width <= 0 || Screen.height <= 0 || m_DesignResolution.y <= 0)
        {
            return;
        }

        float screenAspect = (float)Screen.width / Screen.height;
        float designAspect = m_DesignResolution.x / m_DesignResolution.y;
        float halfHeight = m_DesignResolution.y * 0.5f;
        if (screenAspect < designAspect)
        {
            // Example: design 1136x768 on a 4:3 screen gives 1136 / 1.333 / 2 = 426.
            halfHeight = m_DesignResolution.x / screenAspect * 0.5f;
        }
        cam.orthographic = true;
        cam.orthographicSize = halfHeight;
    }
}
