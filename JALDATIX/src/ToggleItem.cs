using UnityEngine;

public class ToggleItem : MonoBehaviour
{
    public Animator m_Animator;
    public GameObject m_SelectedObject;
    public string m_OpenState = "achievement_star_open";

    private bool m_Selected;
    private bool m_HasAnimation;

    void Start()
    {
        // Start replaces any Animator assigned in the inspector with the one on this object, then
        // applies a selection that was requested before the animator existed.
        m_Animator = GetComponent<Animator>();
        SetSelected(m_Selected, m_HasAnimation);
    }

    public void SetSelected(bool selected, bool hasAnimation)
    {
        // The requested state is stored so that Start applies it again; before Start the animator
        // can be null, and it is only applied there.
        m_Selected = selected;
        m_HasAnimation = hasAnimation;
        if (m_Animator == null)
        {
            return;
        }
        if (selected)
        {
            m_Animator.SetBool("playing", true);

            //the item is already open, jump to the end of the state
            if (!hasAnimation)
                Utils.JumpToAnimation(m_Animator, m_OpenState, 1, -1);
        }
        else
        {
            m_Animator.SetBool("playing", false);
        }
    }
}
