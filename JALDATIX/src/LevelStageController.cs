/*
 * Sets a level stage's markers: passed, reward and diamond. IsPassed has no getter, and the
 * diamond count text is written only when the diamond is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelStageController : MonoBehaviour
{
    public GameObject m_RewardObject;
    public GameObject m_PassedObject;
    public GameObject m_DiamondObject;
    public Text diamondNumText;

    public bool IsPassed
    {
        set { m_PassedObject.SetActive(value); }
    }

    public void SetRewardFlag(bool hasReward)
    {
        this.m_RewardObject.SetActive(hasReward);
    }

    public void SetDiamondFlag(bool hasDiamond, int num)
    {
        this.m_DiamondObject.SetActive(hasDiamond);
        if (hasDiamond)
        {
            diamondNumText.text = num.ToString();
        }
    }
}
