using JALDATIX.Survey;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the two picture answers of a survey question: shows its picture, reports a tap to the
/// survey window, and shows whether it was the answer chosen.
/// </summary>
public class SurveyOptionItem : MonoBehaviour
{
    public Image m_Image;
    public Button m_Button;
    public GameObject m_SelectedObj;
    public Animator m_Animator;

    private SurveyController m_Survey;

    public void Init(Sprite sprite, SurveyController survey)
    {
        m_Survey = survey;
        if (m_Image)
            m_Image.sprite = sprite;
        if (m_SelectedObj)
            m_SelectedObj.SetActive(false);
    }

    /// <summary>
    /// Shows the answer ready to be tapped, with its entry animation.
    /// </summary>
    public void AnimShow()
    {
        if (m_Button)
        {
            m_Button.gameObject.SetActive(true);
            m_Button.interactable = true;
        }
        if (m_SelectedObj)
            m_SelectedObj.SetActive(false);
        if (m_Animator)
            m_Animator.SetTrigger("show");
    }

    /// <summary>
    /// The question is answered: the answer can no longer be tapped.
    /// </summary>
    public void HideBtn()
    {
        if (m_Button)
            m_Button.interactable = false;
    }

    public void SetSelected(bool selected)
    {
        if (m_SelectedObj)
            m_SelectedObj.SetActive(selected);
    }

    public void OnClick()
    {
        if (m_Survey != null && (m_Button == null || m_Button.interactable))
        {
            m_Survey.OnSelect(this);
        }
    }
}
