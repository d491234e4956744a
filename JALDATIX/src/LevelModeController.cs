/*
 * Switches the HUD between the time display and the count display by game mode and writes the
 * current value into the matching text. In time mode the warning flag swaps the normal text for
 * the red one and fires the animator's show trigger. needFormat chooses between mm:ss via
 * Utils.GetTimeString and the plain number.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelModeController : MonoBehaviour
{
    public GameObject m_TimeObject;
    public GameObject m_CountObject;

    public Text m_TimeText;
    public Text m_RedTimeText;
    public Text m_CountText;

    public Animator animator;

    private GameMode mode;
    /// <summary>
    /// Starts at -1 so the first Refresh always draws. Only a change in val redraws: a change in
    /// isWarning alone is ignored, and Init does not reset this, so re-initialising with the last
    /// shown value draws nothing.
    /// </summary>
    private int _prevVal = -1;
    /// <summary>
    /// 不同模式的初始化
    /// </summary>
    /// <param name="mode">模式</param>
    /// <param name="val">初始值</param>
    public void Init(GameMode mode, int val, bool needFormat = true)
    {
        this.mode = mode;
        if (m_TimeObject)
            m_TimeObject.SetActive(mode == GameMode.TimeLimit);
        if (m_CountObject)
            m_CountObject.SetActive(mode == GameMode.CountLimit);
        Refresh(val, false, needFormat);
    }

    /// <summary>
    /// 根据限制类型刷新UI显示
    /// </summary>
    /// <param name="val">根据系统时间计算出来的数值，时间模式是剩余时间，数量模式是剩余数量</param>
    /// <param name="isWarning"></param>
    public void Refresh(int val, bool isWarning, bool needFormat = true)
    { 
        if(_prevVal==val)
        {
            return;
        }
        if (mode == GameMode.TimeLimit)
        {
            if (m_TimeText)
            {
                if (m_RedTimeText)
                {
                    m_RedTimeText.gameObject.SetActive(isWarning);
                    m_RedTimeText.text = needFormat ? Utils.GetTimeString("%mm:%ss", val) : val.ToString();
                    if (isWarning) animator.SetTrigger("show");
                }
                if (m_TimeText)
                {
                    m_TimeText.gameObject.SetActive(!isWarning);
                    m_TimeText.text = needFormat ? Utils.GetTimeString("%mm:%ss", val) : val.ToString();
                }
            }
            
        }

        if (mode == GameMode.CountLimit)
        {
            if (m_CountText)
                m_CountText.text = val.ToString();
        }
        _prevVal = val;
    }
}
