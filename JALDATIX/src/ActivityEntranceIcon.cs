/*
 * Base for entrance icons backed by an IconActivity. It keeps the activity, reports open only when
 * that activity does, opens the activity's popup on click, and writes its countdown into TimeText
 * whenever UpdateUI runs. Subclasses override RefreshTimeText and FlyReward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ActivityEntranceIcon : EntranceIcon 
{
    public Text TimeText;

    protected IconActivity m_Activity;
    
    void Start()
    {
        TimeText.text = "";
        RefreshTimeText();
    }

    public override void UpdateUI()
    {
        base.UpdateUI();
        RefreshTimeText();
    }

    public override bool IsOpen()
    {
        return m_Activity != null && m_Activity.IsOpen();
    }

    public virtual void OnClick()
    {
        if(m_Activity != null)
        {
            m_Activity.PopByClick(null);
        }
    }

    public virtual void SetActivity(IconActivity activity)
    {
        m_Activity = activity;
    }

    public virtual void FlyReward(int reward, System.Action callback)
    {
        // The base icon has no reward animation, so it runs the callback right away.
        if(callback != null)
        {
            callback();
        }
    }
    
    protected virtual void RefreshTimeText()
    {
        // Both the activity and its time property must be set; otherwise the text keeps its
        // current value, which is empty after Start.
        if(m_Activity != null && m_Activity.ActivityTimeProprty != null)
        {
            int countdown = m_Activity.ActivityTimeProprty.GetCountDown();
            TimeText.text = Utils.GetTimeString2(countdown);
        }
    }
}
