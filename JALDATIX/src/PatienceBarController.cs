/*
 * Shows a patience value on a slider. It swaps the fill sprite by stage: index 2 for stages below
 * Normal, 1 for Normal, and 0 for higher stages.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALDATIX;

public class PatienceBarController : MonoBehaviour
{
    public Slider m_Slider;
    public Image m_ForeSprite;
    public Sprite[] m_Sprites;

    /// <summary>
    /// These start full and Happy, and Start pushes them to the UI, so the bar is valid before the
    /// first update arrives.
    /// </summary>
    float percent = 1;
    PatienceStage stage = PatienceStage.Happy;

    void Start()
    {
        // Index 2 is used, so at least three sprites are needed. Fewer than three will throw when
        // a low stage arrives.
        if (m_Sprites.Length != 3)
        {
            Debug.LogError("PatienceBarController do not contain 3 progress bar sprite");
        }
        OnPatienceChanged(percent, stage);
    }

    public void OnPatienceChanged(float percent, PatienceStage stage)
    {
        this.percent = percent;
        this.stage = stage;
        m_Slider.value = percent;
        if (stage < PatienceStage.Normal)
        {
            m_ForeSprite.sprite = m_Sprites[2];
        }
        else if (stage == PatienceStage.Normal)
        {
            m_ForeSprite.sprite = m_Sprites[1];
        }
        else
        {
            m_ForeSprite.sprite = m_Sprites[0];
        }
    }
}
