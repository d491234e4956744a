/*
 * Turns pointer down and up into a short press or a long press: holding longer than Delay seconds
 * fires OnLongPress once, and the release then fires OnLongPressEnd instead of OnPress.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonLongPressed : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    // 长按的时间
    public float Delay = 0.5f;
    public UnityEvent OnLongPress = new UnityEvent();
    public UnityEvent OnPress = new UnityEvent();
    public UnityEvent OnLongPressEnd = new UnityEvent();

    private bool m_IsDown;

    // 标记是否已触发长按
    private bool m_IsLongPress;

    private float mLastIsDownTime;

    void Update()
    {
        // Checked each frame, and clearing m_IsDown makes it fire only once per hold. With Delay
        // 0.5 and a press at 10.0s, it fires on the first frame after 10.5s.
        if (m_IsDown && Time.time - mLastIsDownTime > Delay)
        {
            Debug.Log("长按");
            mLastIsDownTime = Time.time;
            m_IsDown = false;
            m_IsLongPress = true;
            OnLongPress.Invoke();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_IsDown = true;
        m_IsLongPress = false;
        mLastIsDownTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_IsDown = false;

        if (m_IsLongPress == false)
            OnPress.Invoke();
        else
        {
            OnLongPressEnd.Invoke();
        }
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        m_IsDown = false;
    }

    private void OnEnable()
    {
        m_IsDown = false;
    }
}
