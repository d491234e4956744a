/*
 * Shows a reward amount as text and shows or hides its own GameObject; IsActive reads the object's
 * own active flag, not its state in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour
{
    public Text m_RewardText;

    public int Reward
    {
        set
        {
            this.m_RewardText.text = value.ToString();
        }
    }

    public bool IsActive
    {
        set
        {
            this.gameObject.SetActive(value);
        }
        get
        {
            return this.gameObject.activeSelf;
        }
    }
}
