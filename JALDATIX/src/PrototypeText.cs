/*
 * Keeps a UI Text label over a world-space target each frame. Camera mode projects the target
 * through the canvas camera onto the canvas rectangle, while Overlay uses the main camera's screen
 * point. Update relies on Start having cached the transform.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PrototypeText : MonoBehaviour
{
    public Canvas m_Canvas;
    public Transform m_Target;

    public CanvasMode canvasMode = CanvasMode.Camera;

    Text m_Text;
    public Text ProtoText
    {
        get
        {
            // Lazily fetches the required Text, so callers can use ProtoText before Start runs.
            if (m_Text == null)
            {
                m_Text = GetComponent<Text>();

            }
            return m_Text;
        }
    }

    Transform trans;

    Vector3 vPos = Vector3.zero;

    void Start()
    {
        trans = transform;
    }

    void Update()
    {
        // With no target assigned, the label is never moved.
        if (m_Target != null)
        {
            switch (canvasMode)
            {
                case CanvasMode.Camera:
                    // Camera mode needs both m_Canvas and its worldCamera assigned.
                    var wp = m_Canvas.worldCamera.WorldToScreenPoint(m_Target.position);
                    // If the screen point misses the canvas plane the label keeps its last
                    // position.
                    if (!RectTransformUtility.ScreenPointToWorldPointInRectangle((m_Canvas.transform as RectTransform), wp, m_Canvas.worldCamera, out vPos))
                    {
                        return;
                    }
                    break;
                // Overlay places the label at the target's screen point.
                case CanvasMode.Overlay:
                    vPos = Camera.main.WorldToScreenPoint(m_Target.position);
                    break;
                // World mode never moves the label.
                case CanvasMode.World:
                default:
                    return;
            }

            trans.position = vPos;
        }
    }
}
