/*
 * Fills a dropdown of issue categories from the contact-us issue table and reports the chosen one
 * to OnSend as a fixed English code. Show builds the options once, copies the selected option's
 * text into every title label, opens the dropdown and, a frame later, scrolls its list to the top
 * or bottom. OnDestroy clears the options and listeners and marks it uninitialised again.
 */
using System.Collections.Generic;
using JALDATIX;
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;

public class ContactUsIssueCtr : MonoBehaviour
{
    public Dropdown dropDown;
    public Text[] titleTextList;
    public ContactUsIssueItem[] items;

    public ScrollRect scrollView;

    List<TableContactUsIssue> _datas;
    bool _inited;

    /// <summary>
    /// Maps the dropdown index to a code by position, so row order in the table must match this
    /// switch. Before Init, or for an index above 5, the result is "Undefined".
    /// </summary>
    public string CurrIssueType
    {
        get
        {
            if(!_inited)
            {
                return "Undefined";
            }
            switch(dropDown.value)
            {
                case 0:
                    return "Suggestions";
                case 1:
                    return "Payment";
                case 2:
                    return "Connection";
                case 3:
                    return "GameCrash";
                case 4:
                    return "Bug";
                case 5:
                    return "OtherIssues";
                default:
                    return "Undefined";
            }
        }
    }

    /// <summary>
    /// Runs once while _inited stays true. Options are cleared first so only table rows appear,
    /// each labelled with its localized uiDesc.
    /// </summary>
    void Init()
    {
        if(_inited)
        {
            return;
        }
        _inited = true;
        if(!dropDown)
        {
            dropDown = GetComponent<Dropdown>();
        }
        dropDown.ClearOptions();
        _datas = TableManager.GetContactUsIssueList();
        items = new ContactUsIssueItem[_datas.Count];
        for(int i = 0; i < _datas.Count; ++i)
        {
            string desc = Singleton<LanguageManager>.Instance.GetStringByKey(_datas[i].uiDesc);
            dropDown.options.Add(new Dropdown.OptionData(desc));
        }
        dropDown.onValueChanged.AddListener(RefreshTitle);
        dropDown.RefreshShownValue();
    }

    public void Show()
    {
        Init();
        RefreshTitle(dropDown.value);
        dropDown.Show();
        ScrollToCurr();
    }

    /// <summary>
    /// Deferred one frame so the ScrollRect lookup and position run after the dropdown list has
    /// been shown. Indexes 0 to 3 scroll to the top (1) and higher ones to the bottom (0), e.g.
    /// index 4 goes to the bottom.
    /// </summary>
    public void ScrollToCurr()
    {
        TimerUtil.Timer.StartNextFrame(()=>
        {
            if(!scrollView)
            {
                scrollView = GetComponentInChildren<ScrollRect>();
            }
            if(dropDown.value <= 3)
            {
                scrollView.verticalNormalizedPosition = 1;
            }
            else
            {
                scrollView.verticalNormalizedPosition = 0;
            }
        });
    }

    public void RefreshTitle()
    {
        RefreshTitle(dropDown.value);
    }

    /// <summary>
    /// Writes the selected option's text, read from dropDown.value, to every title label.
    /// </summary>
    void RefreshTitle(int value)
    {
        for(int i = 0; i < titleTextList.Length; ++i)
        {
            titleTextList[i].text = dropDown.options[dropDown.value].text;
        }
    }

    void Release()
    {
        _inited = false;
        if(dropDown)
        {
            dropDown.ClearOptions();
            dropDown.onValueChanged.RemoveAllListeners();
        }
    }

    void OnDestroy()
    {
        Release();
    }
}
