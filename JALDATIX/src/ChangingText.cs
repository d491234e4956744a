/*
 * Animated counter for a UI Text. Init sets the starting value, and SetNum either jumps straight
 * to a number or starts a timed count. Update then interpolates the shown number linearly each
 * frame until the timer runs out. With formatting on, "N0" groups thousands in the current
 * culture.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ChangingText : MonoBehaviour
{
    private Text _text;

    long m_currentNum;
    long m_endNum;
    float m_totalTime;
    float m_time;
    private bool m_needCurrencyFormat = true;

    void Awake()
    {
        _text = gameObject.GetComponent<Text>();
    }

    public void Init(long initNum, bool needCurrencyFormat)
    {
        m_currentNum = initNum;
        m_needCurrencyFormat = needCurrencyFormat;
        _text.text = m_needCurrencyFormat ? string.Format("{0:N0}", m_currentNum) : m_currentNum.ToString();
    }

    /// <summary>
    /// With animation, only the target and timer are stored, and Update does the counting from
    /// m_currentNum.
    /// </summary>
    public void SetNum(long endNum, float time = 2f, bool needAnimation = true)
    {
        if (needAnimation)
        {
            m_totalTime = time;
            m_time = time;
            m_endNum = endNum;
        }
        else
        {
            m_currentNum = endNum;
            _text.text = m_needCurrencyFormat ? string.Format("{0:N0}", m_currentNum) : m_currentNum.ToString();
            m_endNum = 0;
            m_time = 0;
            m_totalTime = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_time > 0f)
        {
            m_time -= Time.deltaTime;
            if (m_time > 0.0f)
            {
                // m_currentNum stays the start value during a count. For example, from 100 to 300
                // over 2s, with 0.5s elapsed: 100 + 0.5*200/2 = 150. The math runs in float and is
                // then truncated to long.
                long currentNum = m_currentNum + (long)((m_totalTime - m_time) * (m_endNum - m_currentNum) / m_totalTime);
                _text.text = m_needCurrencyFormat ? string.Format("{0:N0}", currentNum) : currentNum.ToString();
            }
            else
            {
                // m_currentNum only changes when a count ends, so a SetNum issued mid-count
                // restarts from the last settled value, not the one on screen.
                m_currentNum = m_endNum;
                _text.text = m_needCurrencyFormat ? string.Format("{0:N0}", m_endNum) : m_endNum.ToString();
                m_endNum = 0;
                m_time = 0f;
                m_totalTime = 0f;
            }
        }
    }
}
