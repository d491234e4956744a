/*
 * Shows or hides the chef level panel by setting the Animator's integer "state" to 1 or 0, and
 * shows or hides the back button with it.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 厨师等级slider
/// </summary>
public class ChefLevelController : MonoBehaviour
{
    public Slider m_Slider;

    public Text m_ExpText;

    public Text m_LevelText;

    public Button m_BackButton;

    private Animator m_Animator;

    void Start()
    {
        // An object without an Animator still toggles the button.
        m_Animator = GetComponent<Animator>();
    }

    public void Show()
    {
        if (m_Animator != null)
        {
            m_Animator.SetInteger("state", 1);
        }
        m_BackButton.gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (m_Animator != null)
        {
            m_Animator.SetInteger("state", 0);
        }
        m_BackButton.gameObject.SetActive(false);
    }
}
