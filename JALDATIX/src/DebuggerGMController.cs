/*
 * Builds a scrolling list of GM debug buttons from a fixed table, and runs GM code strings through
 * GMParser. CreateScrollView builds the list only on its first call. It clones the template button
 * once per table entry, passes each clone this controller along with the entry's code and
 * description, and parents the clone under the scroll view content. OnParas is the entry point
 * that executes a code string and then shows a message box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebuggerGMController : MonoBehaviour {
    public ScrollRect           m_ScrolView;
    public DebuggerGMButtonController m_GMButtonController;
    public DebuggerController mDebuggerController;
    
    /// <summary>
    /// Guards CreateScrollView so that the buttons are built only on the first call; later calls
    /// add nothing, so reopening the panel does not duplicate the list.
    /// </summary>
    private bool m_ScrollViewIsCreated = false;

    /// <summary>
    /// One table entry: Desc is the label and Code is the GM string. CanClick and CopyCodeToPanel
    /// are passed unchanged to the button's Init.
    /// </summary>
    private struct GMButton {
        public string Desc;
        public bool CanClick;
        public string Code;
        public bool CopyCodeToPanel;

        public GMButton(string desc, bool canClick = false, string code = "", bool copyCodeToPanel = false){
            Desc = desc;
            CanClick = canClick;
            Code = code;
            CopyCodeToPanel = copyCodeToPanel;
        }
    }

    /// <summary>
    /// Passes the whole string to GMParser.Parse, which splits it on dots. The message box appears
    /// once Parse returns, whether or not the code matched a command.
    /// </summary>
    public void OnParas(string content){
        GMParser.Parse(content);
        Singleton<UIManager>.Instance.ShowMsgBox("Execute GM Code");
    }

    public void OnClose(){
        this.gameObject.SetActive(false);
    }

    public void CreateScrollView(){
        if(!m_ScrollViewIsCreated){
            m_ScrollViewIsCreated = true;

            // Codes ending in a dot, such as "ener.infi.", "link." and "box.left.", are the
            // entries that set CopyCodeToPanel. Sent unchanged, they would give GMParser an empty
            // last segment; for example, "ener.infi." splits into ener, infi and an empty value.
            List<GMButton> gmDescList = new List<GMButton>{
                new GMButton("clstable 清除stableTime", true, "clstable"),
                new GMButton("cleanname 清除名字", true, "clearname"),
                new GMButton("push 推送通知", true, "push"),
                new GMButton("ener.infi.XX 设置无限体力时长", true, "ener.infi.", true),
                new GMButton("ener.clear 清除无限体力活动领取", true, "ener.clear"),
                new GMButton("link.XXX 直接弹出deeplink获得奖励弹窗", true, "link.", true),
                new GMButton("box.left.120 120单位是s", true, "box.left.", true),
                new GMButton("box.ref 宝箱刷新", true, "box.ref"),
                new GMButton("clearStarter 清除首冲", true, "clearStarter"),
                new GMButton("test.locale 文本显示为key", true, "test.locale"),
                new GMButton("test.locale.close 关闭key显示", true, "test.locale.false"),
                new GMButton("surveycp 清除答题进度", true, "surveycp"),
                new GMButton("clearFestival清除所有礼包", true, "clearFestival"),
                new GMButton("clworldchef清除排行榜数据", true, "clworldchef"),                
                new GMButton("清除Bonus关卡数据", true, "clear.activity.bonuslevel"),
                new GMButton("设置Bonus关卡进度", true, "set.activity.bonuslevel.", true),
                new GMButton("clnews 清除News存档", true, "clnews"),
                new GMButton("clpk 清除PK存档", true, "clpk"),
                new GMButton("pkwin PK胜利", true, "pkwin"),
                new GMButton("清除每日商店数据", true, "cldailystore"),
                new GMButton("daily bonus 跳转到下一天", true, "changeToNextDay"),
            };

            // SetParent places each new child last, so reversing the list first puts the table's
            // final entry at the top of the content.
            gmDescList.Reverse();

            foreach(var item in gmDescList){
                // Each clone is activated explicitly after Init, so its visibility does not depend
                // on whether the template is active.
                DebuggerGMButtonController gmButton = Object.Instantiate(m_GMButtonController);
                gmButton.Init(this, item.CanClick, item.Code, item.Desc, item.CopyCodeToPanel);                
                gmButton.gameObject.SetActive(true);
                gmButton.gameObject.transform.SetParent(m_ScrolView.content.transform);
            }
        }
    }
}
