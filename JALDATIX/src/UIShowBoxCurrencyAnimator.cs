/*
 * Plays the currency panel's show and hide triggers and reports back to UIShowBoxRewards. ShowEnd
 * calls OnCurrencyShowEnd, and WaitCurrencyChange calls OnCurrencyChangeEnd after 1.3 seconds.
 */
using UnityEngine;
using System.Collections;

public class UIShowBoxCurrencyAnimator : MonoBehaviour
{
    public Animator m_Animator;

    public UIShowBoxRewards m_Parent;

    public void Show()
    {
        m_Animator.SetTrigger("show");
    }

    public void Hide()
    {
        m_Animator.SetTrigger("hide");
    }

    public void ShowEnd()
    {
        m_Parent.OnCurrencyShowEnd();
    }

    IEnumerator WaitCurrencyChange()
    {
        yield return new WaitForSeconds(1.3f);
        m_Parent.OnCurrencyChangeEnd();
    }
}
