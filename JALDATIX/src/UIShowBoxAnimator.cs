using UnityEngine;

/// <summary>
/// Wraps the chest Animator. The On* methods are animation event callbacks that report back to the
/// rewards window.
/// </summary>
public class UIShowBoxAnimator : MonoBehaviour
{
    public Animator m_Animator;

    public UIShowBoxRewards m_Parent;

    /// <summary>
    /// 箱子出现
    /// </summary>
    public void Appear()
    {
        m_Animator.SetTrigger("appear");
    }

    /// <summary>
    /// 箱子出现动画结束
    /// </summary>
    public void OnAppearEnd()
    {
        m_Parent.OnBoxAppearEnd();
    }

    /// <summary>
    /// 箱子开始开启
    /// </summary>
    public void Open(bool isReopen)
    {
        // "reopen" is used for every reward after the first.
        m_Animator.SetTrigger(isReopen ? "reopen" : "open");
    }

    /// <summary>
    /// 箱子开启动画结束
    /// </summary>
    public void OnShowEnd()
    {
        m_Animator.SetTrigger("end");
    }

    /// <summary>
    /// 箱子开启完成
    /// </summary>
    public void OnOpened()
    {
        // Each finished opening makes the rewards window spawn the next flying item.
        m_Parent.ShowAppear();
    }
}
