/*
 * Animates the chest popup's single action button: Show plays the show trigger and labels it open
 * or claim, and Hide plays the hide trigger. UIShowBoxRewards calls Show(true) when the chest
 * lands and Show(false) after the last reward.
 */
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;

public class UIShowBoxBtnAnimator : MonoBehaviour
{
    public Animator m_Animator;
    public Text m_Text;

    /// <summary>
    /// 显示按钮
    /// </summary>
    public void Show(bool isOpen)
    {
        m_Animator.SetTrigger("show");
        m_Text.text = isOpen ? Localization.L(EnumTextKey.UI_openchest_open) : Localization.L(EnumTextKey.UI_openchest_claim);
    }

    /// <summary>
    /// 隐藏按钮
    /// </summary>
    public void Hide()
    {
        m_Animator.SetTrigger("hide");
    }
}
