/*
 * Defines the low-frame-rate event and a handler that subscribes to it on the global EventManager.
 * Each notification raises a level that is static, and so shared by all handlers, and Start resets
 * it to Lv0.
 */
using UnityEngine;


public class LowFpsEvent : Subject<LowFpsEvent>
{
    public const int LOW_FPS = 18;
    public int fps;

    /// <summary>
    /// Returns this so a caller can chain it, for example onto the copy from
    /// EventManager.Instance.Trigger&lt;LowFpsEvent&gt;(), before calling Trigger.
    /// </summary>
    public LowFpsEvent Data(int fps)
    {
        this.fps = fps;
        return this;
    }
}

public class LowFpsHandler : MonoBehaviour, IEventHandler<LowFpsEvent>
{
    public enum LowFpsLevel
    {
        Lv0,
        Lv1,
        Lv2,
        Lv3,
        Lv4,
        Lv5
    }
    private static LowFpsLevel fpsLevel;
    public static LowFpsLevel MinFpsLevel
    {
        get
        {
            return fpsLevel;
        }
    }
    public Renderer[] m_lv1;
    public Renderer[] m_lv2;
    public GameObject m_lv3;
    private void Start()
    {


        EventManager.Instance.Subscribe<LowFpsEvent>(this);

        fpsLevel = LowFpsLevel.Lv0;
    }
    private void Update()
    {

    }
    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<LowFpsEvent>(this);
    }

    public void OnNotify(LowFpsEvent msg)
    {
        // Counts notifications: three since the last reset give Lv3.
        fpsLevel++;
        Debug.LogWarning(string.Format("LowFpsMessage:  fps = {0}, level = {1}", msg.fps, fpsLevel));

        switch (fpsLevel)
        {
            case LowFpsLevel.Lv1:
                break;
            case LowFpsLevel.Lv2:
                break;
            case LowFpsLevel.Lv3:
                break;
            case LowFpsLevel.Lv4:
                break;
            case LowFpsLevel.Lv5:
                break;
            default:
                break;
        }
    }


}
