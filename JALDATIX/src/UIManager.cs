/*
 * Loads UI prefabs through ResourceManager, parents them to layers under UIRoot, and keeps the
 * bookkeeping for pop-up windows. A pop-up loaded by name is opened, parked inactive in a pending
 * list, and then the current top window is hidden. Once that hide ends, OnPopWindowHideEnded moves
 * the pending windows onto the shown list and shows the one StackPeek returns, so a single top
 * pop-up is tracked at a time. Names in m_OpenWindows refuse duplicate opens, and their count
 * decides when CheckTopUIAnimation fires TopUIAnimationEvent. Message boxes, tips, guides, level
 * and top windows skip the stack and are only parented to their layer, while the busy indicator is
 * reference counted across ShowIndicator and HideIndicator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALDATIX;
public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// The constructor only creates the empty lists; the indicator reference starts null and its
    /// count at zero.
    /// </summary>
    public UIManager()
    {
        m_PopUpWindows = new List<UIPopWindow>();
        m_ToPopWindows = new List<UIPopWindow>();
        m_TipWindows = new List<UITipsBase>();
        m_OpenWindows = new List<string>();
    }

    /// <summary>
    /// Pop-ups that have finished the handover; m_TopPopWindow is always picked from here with
    /// StackPeek.
    /// </summary>
    private List<UIPopWindow> m_PopUpWindows;
    /// <summary>
    /// Pop-ups already loaded and opened but kept inactive until the current top has finished
    /// hiding; OnPopWindowHideEnded drains this list into m_PopUpWindows.
    /// </summary>
    private List<UIPopWindow> m_ToPopWindows;
    private List<UITipsBase> m_TipWindows;
    /// <summary>
    /// The pop-up currently shown, or null when nothing is on the shown list or a handover has just
    /// cleared it.
    /// </summary>
    private UIPopWindow m_TopPopWindow;
    /// <summary>
    /// Names of pop-ups opened by name, recorded before their load starts. With forceOpen the same
    /// name can appear more than once.
    /// </summary>
    private List<string>m_OpenWindows;
    private ProgressIndicatorController m_Indicatorwindow;
    /// <summary>
    /// ShowIndicator calls not yet matched by HideIndicator; HideIndicator clamps it so it never
    /// goes below zero.
    /// </summary>
    private int m_IndicatorShowCount;

    //清理弹窗
    public void ClearPopUpWindows()
    {
        //清理遮罩层
        UIRoot.Instance.ResetMask();

        //清理弹出层
        for (int i = 0; i < m_PopUpWindows.Count; i ++)
        {
            // Every window in both lists is released before the lists are emptied, so no pop-up
            // stays referenced after the reset.
            m_PopUpWindows[i].Release();
        }
        m_PopUpWindows.Clear();

        //清理准备弹出层
        for (int i = 0; i < m_ToPopWindows.Count; i++)
        {
            m_ToPopWindows[i].Release();
        }
        //清理顶层弹出
        m_TopPopWindow = null;
        // m_TopPopWindow comes from m_PopUpWindows, so the loop above already released it; nulling
        // it makes the next OpenPopWindow take the immediate branch of HideTopWindow.
        m_ToPopWindows.Clear();

        //清理上层UI
        m_OpenWindows.Clear();
        // With the names cleared, any pop-up can be opened again by name; the level and top layers
        // are emptied as well.
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Level.gameObject);
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Top.gameObject);

        GameManager.Instance.TryToQuit = false;
    }

    public void ClearAllWindows()
    {
        // Runs the full pop-up reset first, then empties the guide, indicator and effect layers.
        ClearPopUpWindows();
        m_OpenWindows.Clear();
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Guide.gameObject);
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Indicator.gameObject);
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Effect.gameObject);
        //清理MsgBox
        foreach (Transform child in UIRoot.Instance.m_MsgBox.transform)
        {
            // Boxes shown with destroyOnLoad false have DontAutoDestroy set and survive; children
            // without a UIMsgBox are destroyed. Unity defers Destroy to the end of the frame, so
            // destroying children while iterating the transform does not disturb the loop.
            UIMsgBox msgBox = child.GetComponent<UIMsgBox>();
            if (msgBox == null || !msgBox.DontAutoDestroy)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }            
        }
    }

    public bool IsOnlyTopUI()
    {
        // One pop-up plus one message box still gives true; a second pop-up, or any child under
        // the tip, loading or indicator layer, gives false.
        return UIRoot.Instance.m_Pop.childCount <= 1
            && UIRoot.Instance.m_Tip.childCount == 0
            && UIRoot.Instance.m_Loading.childCount == 0
            && UIRoot.Instance.m_MsgBox.childCount <= 1
            && UIRoot.Instance.m_Indicator.childCount == 0;
    }

    /// <summary>
    /// 打开弹窗
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onLoaded"></param>
    /// <param name="args"></param>
    /// <param name="callBack"></param>
    /// <param name="forceOpen"></param>
    public void OpenPopWindow(string name, Action<UIPopWindow> onLoaded = null, object args = null, Action callBack = null, bool forceOpen = false)
    {
        // The name is recorded before the asynchronous load, so a second call made while the first
        // is still loading is refused too, unless forceOpen is set.
        if(!forceOpen && IsPopWindowOpening(name))
        {
            Debug.LogFormat("!!!!!!!!!{0} window is opened", name);
            return;
        }

        m_OpenWindows.Add(name);

        LoadWindow(name, (obj) =>
        {
            if (obj != null)
            {
                UIPopWindow popWindow = obj.GetComponent<UIPopWindow>();
                if(popWindow != null)
                {

                    // The window is renamed to the requested name so that ClosePopWindow and
                    // OnPopWindowBeginClose can match it against m_OpenWindows.
                    popWindow.name = name;
                    popWindow.m_CallBack = callBack;
                    popWindow.Open(args);

                    // The second argument is true when no pop-up is visible, that is, when there
                    // is no top or the top is inactive.
                    UIRoot.Instance.AddChildToPopNode(popWindow.transform, m_TopPopWindow == null || !m_TopPopWindow.gameObject.activeSelf);

                    // Open activated the object; it is switched off again so the new window stays
                    // hidden in the pending list until the current top has finished hiding.
                    obj.SetActive(false);
                    m_ToPopWindows.Push(popWindow);

                    if (onLoaded != null)
                    {
                        // onLoaded runs before HideTopWindow starts the handover, so whatever it
                        // sets on the window is already in place when Show is called on it.
                        onLoaded.Invoke(popWindow);
                    }

                    HideTopWindow();
                }
                else
                {
                    Debug.LogErrorFormat("Error: UIPopWindow component NOT found! [{0}]",name);
                    GameObject.Destroy(obj);
                }
            }
        });
    }

    /// <summary>
    /// Same as OpenPopWindow, handing the loaded window to onLoaded as T.
    /// </summary>
    public void OpenPopWindow<T>(string name, Action<T> onLoaded = null, object args = null, Action callBack = null, bool forceOpen = false) where T : UIPopWindow
    {
        // If the loaded window is not a T, the as cast hands null to onLoaded; a null onLoaded
        // stays null, so the inner method skips the call.
        OpenPopWindow(name, onLoaded == null ? (Action<UIPopWindow>)null : (window) => onLoaded(window as T), args, callBack, forceOpen);
    }

    /// <summary>
    /// 打开弹窗使用已存在的对象
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="args"></param>
    /// <param name="callBack"></param>
    public void OpenPopWindow(GameObject obj, object args = null, System.Action callBack = null)
    {
        // For an existing object: its name is not added to m_OpenWindows, so no duplicate check is
        // made and IsPopWindowOpening will not report it. Otherwise it follows the same
        // pending-then-handover path as the named overload, and nothing happens if the object has
        // no UIPopWindow.
        UIPopWindow popWindow = obj.GetComponent<UIPopWindow>();
        if (popWindow != null)
        {
            popWindow.m_CallBack = callBack;
            popWindow.Open(args);

            UIRoot.Instance.AddChildToPopNode(popWindow.transform, m_TopPopWindow == null || !m_TopPopWindow.gameObject.activeSelf);

            obj.SetActive(false);
            m_ToPopWindows.Push(popWindow);

            HideTopWindow();
        }

    }

    /// <summary>
    /// 打开引导层
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onLoaded"></param>
    /// <param name="args"></param>
    public void OpenGuideWindow(string name, Action<UIGuideWindow> onLoaded = null, object args = null)
    {      
        LoadWindow(name, (obj) =>
        {
            // onLoaded is still invoked with null when the load fails or the prefab has no
            // UIGuideWindow; guide windows are not tracked by this class.
            UIGuideWindow window = null;
            if (obj != null)
            {
                window = obj.GetComponent<UIGuideWindow>();
                if (window != null)
                {
                    window.name = name;
                    window.Open(args);
                    window.transform.SetParent(UIRoot.Instance.m_Guide, false);
                }
                else
                {
                    Debug.LogErrorFormat("Error: UIPopWindow component NOT found! [{0}]", name);
                }
            }
            if (onLoaded != null)
            {
                onLoaded.Invoke(window);
            }
        });
    }

    /// <summary>
    /// 打开提示浮窗
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onLoaded"></param>
    /// <param name="args"></param>
    public void OpenTipWindow(string name, Action<UITipsBase> onLoaded = null, object args = null)
    {
        LoadWindow(name, (obj) =>
        {
            // As with guides, onLoaded can receive null; a valid tip stays in m_TipWindows until
            // CloseTipWindow removes it.
            UITipsBase window = null;
            if (obj != null)
            {
                window = obj.GetComponent<UITipsBase>();
                if (window != null)
                {
                    window.name = name;
                    window.Open(args);
                    window.transform.SetParent(UIRoot.Instance.m_Tip, false);

                    m_TipWindows.Add(window);
                }
                else
                {
                    Debug.LogErrorFormat("Error: UITipWindow component NOT found! [{0}]",name);
                }
            }

            if (onLoaded != null)
            {
                onLoaded.Invoke(window);
            }

        });
    }

    private void HideTopWindow()
    {
        // With no visible top there is nothing to animate out, so the handover runs at once.
        // OnPopWindowHideEnded is passed m_TopPopWindow itself (null or the inactive top), which
        // passes its equality check. Otherwise the top's Hide runs, and its OnHideBack later calls
        // OnPopWindowHideEnded.
        if (m_TopPopWindow == null || !m_TopPopWindow.gameObject.activeSelf)
        {
            // The opening event fires before the pending windows are moved, so GetFirstPopWindow
            // still tells whether the shown list was empty before this open.
            CheckTopUIAnimation(true);
            OnPopWindowHideEnded(m_TopPopWindow);
        }
        else
        {
            m_TopPopWindow.Hide();
        }
    }

    /// <summary>
    /// With open true, the event fires with true only when the shown list is empty; the implicit
    /// Unity bool conversion also treats a destroyed first window as absent. With open false it
    /// fires when at most one name is tracked, because closing callers run before that name is
    /// removed.
    /// </summary>
    private void CheckTopUIAnimation(bool open)
    {
        if (open)
        {
            // top animation
            if (!GetFirstPopWindow())
            {
                EventManager.Instance.Trigger<TopUIAnimationEvent>().Data(true).Trigger();
            }               
        }
        else
        {
            // close last one 
            if (m_OpenWindows.Count <= 1)
            {
                EventManager.Instance.Trigger<TopUIAnimationEvent>().Data(false).Trigger();
            }
        }         
    }

    public void OnPopWindowHideEnded(UIPopWindow window)
    {
        // Only the hide of the current top, or a call with the same reference, triggers the
        // handover; hides of other windows are ignored.
        if (window == m_TopPopWindow)
        {
            m_TopPopWindow = null;

            for (int i = 0; i < m_ToPopWindows.Count; i++)
            {
                // Pending windows are pushed in the order they were opened, and the next top is
                // whatever StackPeek returns after all of them are in.
                m_PopUpWindows.Push(m_ToPopWindows[i]);
            }
            m_ToPopWindows.Clear();

            if (m_PopUpWindows.Count > 0)
            {
                m_TopPopWindow = m_PopUpWindows.StackPeek();
                m_TopPopWindow.Show();
            }
            else
            {
                // No pop-up remains to call SetMaskToCurrentPopNode from its OnOpened, so the mask
                // is handed back through SetMaskAtFirst.
                UIRoot.Instance.SetMaskAtFirst();
            }
        }
    }
    public bool isTipWindowExist(string windowName)
    {
        for (int i = 0; i < m_TipWindows.Count; i++)
        {
            // Tips destroyed without CloseTipWindow compare equal to null under Unity's equality
            // and are skipped. Names must match exactly the name passed to OpenTipWindow.
            if (m_TipWindows[i] != null)
            {
                if (m_TipWindows[i].name == windowName)
                {
                    return true;
                }
            }
            
        }
        return false;
    }

    /// <summary>
    /// Called from UIPopWindow.Close while the window's name is still tracked, so a count of one
    /// means this is the last pop-up opened by name. A window without a tracked name fires the
    /// closing event only when nothing is tracked at all.
    /// </summary>
    public void OnPopWindowBeginClose(UIPopWindow window)
    {
        if(m_OpenWindows.Contains(window.name))
        {
            CheckTopUIAnimation(false);
        }
        else
        {
            if(m_OpenWindows.Count == 0)
            {
                CheckTopUIAnimation(false);
            }
        }
    }

    /// <summary>
    /// Reached from OnHideBack once a closing window has finished hiding. List.Remove drops only
    /// the first match, so a name added twice with forceOpen needs two closes to clear.
    /// </summary>
    public void ClosePopWindow(UIPopWindow window)
    {
        if (m_OpenWindows.Contains(window.name))
        {
            m_OpenWindows.Remove(window.name);
        }

        if (m_PopUpWindows.Contains(window))
        {
            m_PopUpWindows.Remove(window);
            // Release is called only for windows found on the shown list.
            window.Release();
        }
        if (window == m_TopPopWindow)
        {
            // If the closing window was the top, the handover promotes the pending windows and
            // shows the next one.
            OnPopWindowHideEnded(window);
        }
    }

    /// <summary>
    /// Only forgets the tip; it does not hide or destroy it.
    /// </summary>
    public void CloseTipWindow(UITipsBase window)
    {
        if (m_TipWindows.Contains(window))
        {
            m_TipWindows.Remove(window);
        }
    }

    /// <summary>
    /// Releases the current top directly, without UIPopWindow.Close, and shows whatever StackPeek
    /// returns next; pending windows in m_ToPopWindows are not moved here.
    /// </summary>
    public void CloseTopWindow()
    {
        if (m_TopPopWindow != null)
        {
            m_OpenWindows.Remove(m_TopPopWindow.name);
            m_TopPopWindow.Release();
            
            m_PopUpWindows.Remove(m_TopPopWindow);
            m_TopPopWindow = null;
        }

        if (m_PopUpWindows.Count > 0)
        {
            m_TopPopWindow = m_PopUpWindows.StackPeek();
            m_TopPopWindow.Show();
        }
    }

    public UIPopWindow GetTopPopWindow()
    {
        return m_TopPopWindow;
    }

    public UIPopWindow GetFirstPopWindow()
    {
        // CheckTopUIAnimation uses this only as an emptiness test of the shown list.
        if(m_PopUpWindows.Count > 0)
        {
            return m_PopUpWindows[0];
        }

        return null;
    }

    public bool IsPopWindowOpening(string name)
    {
        return m_OpenWindows.Contains(name);
    }

    /// <summary>
    /// The callback can receive null, and every caller in this class checks for null before
    /// touching the object.
    /// </summary>
    private void LoadWindow(string name, Action<GameObject> onLoaded)
    {
        ResourceManager.LoadUI(name, (obj) =>
        {
            onLoaded.Invoke(obj);
        });
    }

    /// <summary>
    /// 打开界面层
    /// </summary>
    public void OpenLevelWindow(string name, Action<UITopWindow> onLoaded = null, object args = null)
    {
        UITopWindow window = null;
        LoadWindow(name, (obj) =>
        {
            if (obj != null )
            {
                // The object is parented to the level layer even when it has no UITopWindow, and
                // onLoaded then receives null. Level windows are not tracked; ClearPopUpWindows
                // removes them by emptying the layer.
                window = obj.GetComponent<UITopWindow>();
                if(window != null)
                {
                    window.Open(args);
                    window.Show();
                }

                obj.transform.SetParent(UIRoot.Instance.m_Level, false);
            }
            if (onLoaded != null)
            {
                onLoaded.Invoke(window);
            }
        });
    }

    /// <summary>
    /// 打开已存在的界面层对象
    /// </summary>
    public void OpenLevelWindow(GameObject obj, object args = null)
    {
        UITopWindow window = obj.GetComponent<UITopWindow>();
        if(window != null)
        {
            window.Open(args);
            window.Show();
        }
        obj.transform.SetParent(UIRoot.Instance.m_Level, false);
    }

    /// <summary>
    /// 打开Top层
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onLoaded"></param>
    /// <param name="args"></param>
    public void OpenTopWindow(string name, Action<GameObject> onLoaded = null, object args = null)
    {
        UITopWindow window = null;
        LoadWindow(name, (obj) =>
        {
            if (obj != null)
            {
                // Same as the level variant but on the top layer, and onLoaded receives the
                // GameObject itself, which is null only when the load failed.
                window = obj.GetComponent<UITopWindow>();
                if (window != null)
                {
                    window.Open(args);
                    window.Show();
                }

                obj.transform.SetParent(UIRoot.Instance.m_Top, false);
            }
            if (onLoaded != null)
            {
                onLoaded.Invoke(obj);
            }
        });
    }

    public void OpenTopWindow(GameObject obj, object args = null)
    {
        // Existing-object variant; the object is parented to the top layer whether or not it has a
        // UITopWindow.
        UITopWindow window = obj.GetComponent<UITopWindow>();
        if (window != null)
        {
            window.Open(args);
            window.Show();
        }
        obj.transform.SetParent(UIRoot.Instance.m_Top, false);
    }

    /// <summary>
    /// contentKey和btnKey分别对应配置的缺省值
    /// </summary>
    /// <param name="contentKey"></param>
    /// <param name="buttonKey"></param>
    /// <param name="onCloseEvent"></param>
    /// <param name="autoClose"></param>
    /// <param name="destroyOnLoad"></param>
    public void ShowMsgBoxByKey(EnumTextKey contentKey, EnumTextKey buttonKey = EnumTextKey.common_ok,UIMsgBox.CloseEvent onCloseEvent = null, bool autoClose = true, bool destroyOnLoad = true)
    {
        // Both keys go through LanguageManager; the button text falls back to the common_ok entry.
        string content = Singleton<LanguageManager>.instance.GetStringByKey(contentKey);
        string btnText = Singleton<LanguageManager>.instance.GetStringByKey(buttonKey);
        ShowMsgBox(content, btnText, onCloseEvent, autoClose, destroyOnLoad);
    }

    public void ShowMsgBoxByKey(EnumTextKey titleKey, EnumTextKey contentKey, EnumTextKey okButtonKey, EnumTextKey cancelButtonKey,UIMsgBox.CloseEvent onCloseEvent = null, bool autoClose = true, bool destroyOnLoad = true)
    {
        string title = Singleton<LanguageManager>.instance.GetStringByKey(titleKey);
        string content = Singleton<LanguageManager>.instance.GetStringByKey(contentKey);
        // The two labels are joined into one btnText with a '|' between them, for example OK and
        // Cancel give "OK|Cancel".
        string btnText = string.Format("{0}|{1}", Singleton<LanguageManager>.instance.GetStringByKey(okButtonKey), Singleton<LanguageManager>.instance.GetStringByKey(cancelButtonKey));
        ShowMsgBox(content, btnText, onCloseEvent, autoClose, destroyOnLoad, title:title);
    }

    /// <summary>
    /// 显示对话信息框
    /// </summary>
    /// <param name="content"></param>
    /// <param name="btnText"></param>
    /// <param name="onCloseEvent"></param>
    public void ShowMsgBox(string content, string btnText = null, UIMsgBox.CloseEvent onCloseEvent = null, bool autoClose = true, bool destroyOnLoad = true, string title = null)
    {
        UIMsgBox window = null;
        LoadWindow("Common/Prefabs/common_notice", (obj) =>
        {
            if (obj != null)
            {
                window = obj.GetComponent<UIMsgBox>();
                if (window != null)
                {
                    // ClearAllWindows keeps boxes whose DontAutoDestroy is set, so destroyOnLoad
                    // false lets a box survive that reset.
                    window.DontAutoDestroy = !destroyOnLoad;
                    UIMsgBox.UIMsgBoxArg arg = new UIMsgBox.UIMsgBoxArg();
                    arg.title = title;
                    arg.content = content;
                    arg.btnText = btnText;
                    arg.autoClose = autoClose;
                    window.Open(arg);
                    window.Show();
                    if(onCloseEvent != null)
                    {
                        window.OnCloseEvent += onCloseEvent;
                    }
                    UIRoot.Instance.AddChildToMsgNode(window.transform);
                    // A message box counts as an opening for TopUIAnimationEvent, which fires only
                    // if the shown pop-up list is empty.
                    CheckTopUIAnimation(true);
                }
            }
        });
    }

    public void ShowTextureMsgBox(List<Props> rewardList, string content, Action callBack = null)
    {
        UITextureMsgBox window = null;
        LoadWindow("Common/Prefabs/Get_common", (obj) =>
        {
            if (obj != null)
            {
                window = obj.GetComponent<UITextureMsgBox>();
                if (window != null)
                {
                    UITextureMsgBox.UITextureMsgBoxArg arg = new UITextureMsgBox.UITextureMsgBoxArg();
                    arg.content = content;
                    // The button label is fixed to one localized key; callers cannot choose it.
                    arg.btnText = Localization.L(EnumTextKey.UI_worldchef_leaguehelptap);
                    arg.rewardList = rewardList;
                    window.m_CallBack = callBack;
                    window.Open(arg);
                    window.Show();
                    UIRoot.Instance.AddChildToMsgNode(window.transform);
                }
            }
        });
    }
    /// <summary>
    /// 显示对话信息框with texture
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="num"></param>
    /// <param name="content"></param>
    /// <param name="btnText"></param>
    /// <param name="title"></param>
    /// <param name="callBack"></param>
    public void ShowMsgBoxWithTexture(Sprite sprite, int num, string content, string btnText, string title = null, Action callBack = null)
    {
        // Like ShowTextureMsgBox and ShowNetworkMsgBox, this box goes on the message layer without
        // firing TopUIAnimationEvent.
        UIMsgBoxWithTexture window = null;
        LoadWindow("Common/Prefabs/common_notice_image", (obj) =>
        {
            if (obj != null)
            {
                window = obj.GetComponent<UIMsgBoxWithTexture>();
                if (window != null)
                {
                    UIRoot.Instance.AddChildToMsgNode(window.transform);
                    UIMsgBoxWithTexture.UIMsgBoxWithTextureArg arg = new UIMsgBoxWithTexture.UIMsgBoxWithTextureArg();
                    arg.title = title;
                    arg.content = content;
                    arg.btnText = btnText;
                    arg.sprite = sprite;
                    arg.num = num;
                    window.m_CallBack = callBack;
                    window.Open(arg);
                    window.Show();
                }
            }
        });
    }

    /// <summary>
    /// 显示网络异常框
    /// </summary>
    /// <param name="content"></param>
    /// <param name="btnText"></param>
    /// <param name="title"></param>
    public void ShowNetworkMsgBox(EnumTextKey content, EnumTextKey btnText,EnumTextKey title,Action callback = null)
    {
        // Resolves all three keys with Localization.L and forwards to the string overload.
        ShowNetworkMsgBox(Localization.L(content), Localization.L(btnText), Localization.L(title), callback);
    }
    /// <summary>
    /// 显示网络异常框
    /// </summary>
    /// <param name="content"></param>
    /// <param name="btnText"></param>
    public void ShowNetworkMsgBox(string content, string btnText,string title = null,Action callback = null)
    {
        UINetworkMsgBox window = null;
        LoadWindow("Common/Prefabs/common_offline", (obj) =>
        {
            if (obj != null)
            {
                window = obj.GetComponent<UINetworkMsgBox>();
                if (window != null)
                {
                    UIRoot.Instance.AddChildToMsgNode(window.transform);
                    // The offline box reuses UIMsgBox.UIMsgBoxArg and leaves autoClose at its
                    // default.
                    UIMsgBox.UIMsgBoxArg arg = new UIMsgBox.UIMsgBoxArg();
                    arg.title = title;
                    arg.content = content;
                    arg.btnText = btnText;
                    window.m_CallBack = callback;
                    window.Open(arg);
                    window.Show();
                 }
            }
        });
    }

    public void ShowBoxRewardMsgBox(List<Props> propsList, string changName, UIShowBoxRewards.UIShowBoxType boxType,Action callback = null)
    {
        // Every prop is credited to CurrencyManager, with changName, before the reward prefab is
        // requested, so the grant does not wait on the UI load.
        for (int i = 0; i < propsList.Count; i ++)
        {
            //CurrencyManager增加道具
            Singleton<CurrencyManager>.Instance.IncProps(propsList[i].id, propsList[i].amount, changName);
        }
        //打开UI框        
        UIShowBoxRewards.UIShowBoxRewardsArgs args = new UIShowBoxRewards.UIShowBoxRewardsArgs()
        {
            type = boxType,
            props = propsList
        };
        // The reward box opens through ShowPageOnMsgBoxNode, outside the pop-up stack.
        ShowPageOnMsgBoxNode("Common/Prefabs/common_open_box", args: args, callBack: callback);
    }

    /// <summary>
    /// 打开弹窗页面层-置于横幅层级
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onLoaded"></param>
    /// <param name="args"></param>
    /// <param name="callBack"></param>
    public void ShowPageOnMsgBoxNode(string name, Action<UIPopWindow> onLoaded = null, object args = null, Action callBack = null)
    {
        // Shows a UIPopWindow at once on the message layer instead of queuing it: it is not added
        // to m_OpenWindows or either list, so duplicates are not refused.
        LoadWindow(name, (obj) =>
        {
            if (obj != null)
            {
                UIPopWindow popWindow = obj.GetComponent<UIPopWindow>();
                if (popWindow != null)
                {

                    popWindow.name = name;
                    popWindow.m_CallBack = callBack;
                    popWindow.Open(args);
                    popWindow.Show();

                    UIRoot.Instance.AddChildToMsgNode(popWindow.transform);

                    if (onLoaded != null)
                    {
                        onLoaded.Invoke(popWindow);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Error: ShowPageOnMsgBoxNode component NOT found! [{0}]", name);
                    // A prefab without the component is destroyed rather than left on the layer.
                    GameObject.Destroy(obj);
                }
            }
        });
    }

    //打开子弹窗
    public void ShowSubPopWindow(string name, Action<UISubPopWindow> onLoaded = null, object args = null, Action callBack = null)
    {
        LoadWindow(name, (obj) =>
        {
            if (obj != null)
            {
                UISubPopWindow subPopWindow = obj.GetComponent<UISubPopWindow>();
                if (subPopWindow != null)
                {
                    subPopWindow.name = name;
                    subPopWindow.m_CallBack = callBack;
                    subPopWindow.Open(args);
                    subPopWindow.Show();

                    // UIRoot attaches the sub-window to the current pop-up node, and it counts as
                    // an opening for TopUIAnimationEvent.
                    UIRoot.Instance.AddChildToCurrentPopNode(subPopWindow);

                    if (onLoaded != null)
                    {
                        onLoaded.Invoke(subPopWindow);
                    }

                    CheckTopUIAnimation(true);
                }
                else
                {
                    Debug.LogErrorFormat("Error: ShowSubPopWindow component NOT found! [{0}]", name);
                    GameObject.Destroy(obj);
                }
            }
        });
    }

    /// <summary>
    /// 显示忙碌加载层
    /// </summary>
    public void ShowIndicator()
    {
        // Only the call that finds no spinner and a zero count starts a load; later calls just
        // count. Example: Show, Show, then Hide before the load finishes leaves the count at 1, so
        // the spinner is attached when it arrives and removed by the next Hide.
        if (m_Indicatorwindow == null && m_IndicatorShowCount == 0)
        {
            m_IndicatorShowCount++;
            LoadWindow("loading/Prefabs/indicator_spin", (obj) =>
            {
                if (obj != null)
                {
                    // If every Hide arrived before the load finished (count 0), or an earlier load
                    // already put a spinner up, the loaded one is discarded.
                    if (m_IndicatorShowCount > 0 && m_Indicatorwindow == null)
                    {
                        m_Indicatorwindow = obj.GetComponent<ProgressIndicatorController>();
                        m_Indicatorwindow.transform.SetParent(UIRoot.Instance.m_Indicator, false);
                    }
                    else
                    {
                        GameObject.Destroy(obj);
                    }
                }
            });
        }
        else
        {
            m_IndicatorShowCount++;
        }
    }

    /// <summary>
    /// 忙碌加载层 
    /// </summary>
    public void HideIndicator()
    {
        // Extra hides are clamped at zero, so an unmatched HideIndicator cannot make a later
        // ShowIndicator skip its load. A spinner still loading when the count hits zero is
        // discarded by the load callback instead.
        m_IndicatorShowCount--;
        if (m_IndicatorShowCount < 0)
        {
            m_IndicatorShowCount = 0;
        }
        if (m_Indicatorwindow != null && m_IndicatorShowCount == 0)
        {
            GameObject.Destroy(m_Indicatorwindow.gameObject);
            m_Indicatorwindow = null;
        }
    }

    public void ShowLoadingUI(Action<LoadingController> callback)
    {
        ResourceManager.LoadUI("loading/Prefabs/loading", (GameObject obj) =>
        {
            if (obj)
            {
                var trans = obj.transform;
                var controller = obj.GetComponent<LoadingController>();
                trans.SetParent(UIRoot.Instance.m_Loading, false);
                // Being last under m_Loading makes Unity UI draw the loading screen over its
                // earlier siblings.
                trans.SetAsLastSibling();
                // The controller can be null if the prefab lacks LoadingController; a failed load
                // passes null as well.
                callback?.Invoke(controller);
            }
            else
            {
                callback?.Invoke(null);
            }
        });
    }
}
