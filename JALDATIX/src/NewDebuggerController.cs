/*
 * Builds an in-game debug overlay. It shows a key/value status list and a running log, and offers
 * grouped buttons and inputs that change save data, levels, time, ads and login state. A static
 * loader puts the prefab under the debug UI root. Awake seeds the status list, subscribes to
 * debugger events, fills _gmGroups through the Show*Btns methods and then draws it. ShowGmGroup
 * redraws the group tabs and the selected group's controls each time a tab is clicked. Values
 * reach the status list either directly or as DebugSetValue events, and each route ends in
 * UpdateDict.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Categories used as keys of _gmGroups; each kind's ToString() becomes the tab label of its group.
/// </summary>
enum GMGroupKind
{
    COMMON, INPUT, LEVEL, EVENT, ACTIVITY, MISC

}


/// <summary>
/// Handles DebugSetValue and DebugLog events, so other code can push status entries and log lines
/// into this panel without a reference to it.
/// </summary>
public class NewDebuggerController : MonoBehaviour, IEventHandler<DebuggerEvents.DebugSetValue>, IEventHandler<DebuggerEvents.DebugLog>
{
    #region  load
    /// <summary>
    /// Static entry point that creates the overlay at most once per run by loading the prefab and
    /// parenting it under the UI root's debug node.
    /// </summary>
    public static void Load()
    {
        // The flag is set before the prefab load completes, so a second call made while the load
        // is still pending also returns here. Nothing shown resets it, so the overlay is never
        // loaded twice.
        if (isLoaded) return;
        isLoaded = true;
        // The prefab arrives in a callback. Setting both anchors to 0 and 1 with zero offsets
        // stretches its RectTransform to fill the parent.
        ResourceManager.LoadPrefab("UI/Debugger/Prefabs/Common_Debug", obj =>
        {
            obj.transform.SetParent(UIRoot.Instance.m_Debug);
            obj.transform.Reset();
            var rt = obj.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector2.zero;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

        });
    }
    #endregion

    #region field
    public GameObject panel;

    public GameObject scrollInfo;
    public Text logLabel;

    public GameObject logView;
    public Text logText;

    public Transform gridGroup;
    public Transform gridBtns;
    public Button buttonTemplate;
    public InputField iptTemplate;

    public DebuggerEvents.MiscDebuggerController miscDebugger;

    /// <summary>
    /// Static so the guard in Load is shared across all instances and across calls made before any
    /// instance exists.
    /// </summary>
    private static bool isLoaded = false;
    /// <summary>
    /// Holds each group's definition, filled by AddButton/AddInput/ShowMiscBtns. _currentGroup
    /// indexes into this dictionary's enumeration order, not into GMGroupKind values.
    /// </summary>
    private Dictionary<GMGroupKind, GMGroup> _gmGroups = new Dictionary<GMGroupKind, GMGroup>(); 
    /// <summary>
    /// Status entries shown in logLabel; a key written again replaces its value in place instead of
    /// adding a second line.
    /// </summary>
    private Dictionary<string, string> _logDict = new Dictionary<string, string>();
    /// <summary>
    /// Accumulates every DebugLog line for logText. Nothing shown clears it, so it grows for the
    /// life of the component.
    /// </summary>
    private StringBuilder _logStringBuilder = new StringBuilder();
    /// <summary>
    /// Reused scratch buffer for UpdateDict; its Length is reset to 0 before each rebuild.
    /// </summary>
    private StringBuilder _strBuf = new StringBuilder();
    /// <summary>
    /// Position of the selected tab in _gmGroups' enumeration; starts at 0, so the first enumerated
    /// group is open on first draw.
    /// </summary>
    private int _currentGroup;


    #endregion

    #region log


    /// <summary>
    /// Rebuilds the whole status text from _logDict as one "key: value" line per entry. It is
    /// called after every change, and every frame while the panel is visible.
    /// </summary>
    void UpdateDict()
    {
        _strBuf.Length = 0;
        foreach (var kv in _logDict)
        {
            _strBuf.Append(kv.Key);
            _strBuf.Append(": ");
            _strBuf.Append(kv.Value);
            _strBuf.Append("\n");
        }

        if (logLabel != null)
        {
            logLabel.text = _strBuf.ToString();
        }
    }

    /// <summary>
    /// Pushes the accumulated log into logText; the label check lets log events arrive even when
    /// the prefab has no log text assigned.
    /// </summary>
    void UpdateLog()
    {
        if (logText != null)
        {
            logText.text = _logStringBuilder.ToString();
        }
    }

    /// <summary>
    /// Upserts one status entry and redraws the status list; UpdateHandle feeds its periodic values
    /// through this path.
    /// </summary>
    public void OnNotify(DebuggerEvents.DebugSetValue evt)
    {
        _logDict[evt.key] = evt.value;
        UpdateDict();
    }

    /// <summary>
    /// AppendLine adds a newline after each event's text, so every event becomes its own line in
    /// the log view.
    /// </summary>
    public void OnNotify(DebuggerEvents.DebugLog evt)
    {
        _logStringBuilder.AppendLine(evt.log);
        UpdateLog();
    }
    #endregion

    #region init


    /// <summary>
    /// Sets the initial visibility of the panel, info view, log view and template. It then seeds
    /// the status list, subscribes to events, builds the groups, draws them, hooks exception
    /// logging and starts the periodic status update.
    /// </summary>
    void Awake()
    {
        scrollInfo.SetActive(true);
        logView.SetActive(false);
        buttonTemplate.gameObject.SetActive(false);
        panel.SetActive(false);
        // Add throws on a duplicate key, which is fine here because _logDict starts empty and
        // these six keys differ. Later writes elsewhere use the indexer instead.
        _logDict.Add("env", Config.GetBuildStatus().ToString());
        _logDict.Add("load", Config.GetLoadType());
        _logDict.Add("debug define", Config.GetDebugDefine());
        _logDict.Add("app version", Config.GetAppVersion());
        _logDict.Add("user id", SingletonPersistent<StorageManager>.Instance.GetStorage().basic.playerId.ToString());
        _logDict.Add("max texture size", SystemInfo.maxTextureSize.ToString());
        UpdateDict();


        // Subscribing before any DebugSetValue is raised matters: UpdateHandle's values arrive
        // only through this subscription.
        EventManager.Instance.Subscribe<DebuggerEvents.DebugSetValue>(this);
        EventManager.Instance.Subscribe<DebuggerEvents.DebugLog>(this);
        
        // Call order fixes the dictionary's insertion order and thus the tab order: INPUT, COMMON,
        // LEVEL, then MISC. ShowEventBtns adds no group.
        ShowInputBtns();
        ShowCommonBtns();
        ShowLevelBtns();
        ShowEventBtns();
        ShowMiscBtns();
        miscDebugger.Init();
        ShowGmGroup();
        // Every Unity log message goes to HandleException, which keeps only exceptions.
        Application.logMessageReceived += HandleException;

        // Schedules UpdateHandle on a 1-second timer, so the online flag, account times and
        // Facebook state refresh without per-frame cost.
        JALDATIX.Framework.TimerUtil.Timer.Start(1f, UpdateHandle, true);
    }

    /// <summary>
    /// Gathers connection, account and social-login facts and publishes each as a DebugSetValue
    /// event. OnNotify then stores and displays them.
    /// </summary>
    void UpdateHandle()
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        bool isOnline = !Singleton<LoginManager>.Instance.m_IsOffLine;
        // The status shows "True" when LoginManager is not flagged offline.
        EventManager.Instance.Trigger<DebuggerEvents.DebugSetValue>().Data("IsOnline",isOnline.ToString()).Trigger();
        
        var t1 = NewTimeUtils.TimeStampToUtcDateTime((int) storage.global.createTime);
        EventManager.Instance.Trigger<DebuggerEvents.DebugSetValue>().Data("account Create Time", t1.ToString()).Trigger();

        // uploadTime is divided by 1000 before the seconds-based conversion, so it is taken as
        // milliseconds; e.g. 1,700,000,000,123 becomes 1,700,000,000. createTime above is passed
        // as seconds directly.
        var t2 = NewTimeUtils.TimeStampToUtcDateTime((int)(storage.upload.uploadTime / 1000));
        EventManager.Instance.Trigger<DebuggerEvents.DebugSetValue>().Data("last upload Time", t2.ToString()).Trigger();

        EventManager.Instance.Trigger<DebuggerEvents.DebugSetValue>().Data("facebook", SingletonPersistent<Social.SocialManager>.Instance.IsSocialLoggedIn(Social.SocialPlatformType.Facebook).ToString()).Trigger();
        
    }

    /// <summary>
    /// Clears both grids and redraws everything: one tab button per group, then the controls of the
    /// group whose index matches _currentGroup. A group without an item list shows the misc
    /// sub-controller instead.
    /// </summary>
    void ShowGmGroup()
    {
        miscDebugger.gameObject.SetActive(false);
        // Redrawing destroys the previous input fields, so text typed before switching tabs is
        // lost and the captured parameters restart as empty strings.
        gridBtns.RemoveAllChildren();
        gridGroup.RemoveAllChildren();
        GMGroup curGroup = null;
        GMGroupKind curGroupKind = GMGroupKind.COMMON;
        int index = 0;
        // The running index ties each tab button to its position. groupIndex is a per-iteration
        // copy, so each click lambda keeps its own value rather than the final index.
        foreach (var kv in _gmGroups)
        {
            var groupIndex = index;
            var gmGroup = kv.Value;
            var groupKind = kv.Key;
            var selected = _currentGroup == index;
            // Clicking a tab stores its index and rebuilds the whole panel, which also moves the
            // "bg" highlight to the new tab.
            DrawButton(gmGroup.groupName, selected, () =>
            {
                _currentGroup = groupIndex;
                ShowGmGroup();
            }, true);

            if (_currentGroup == index)
            {
                curGroupKind = groupKind;
                curGroup = gmGroup;
            }
            index++;
        }

        // The MISC group is created without an item list by ShowMiscBtns, so it falls through to
        // the else branch. If _currentGroup matches no group, curGroup stays null with kind COMMON
        // and nothing is drawn.
        if (curGroup != null && curGroup.uiItemList != null)
        {
            foreach (var uiItem in curGroup.uiItemList)
            {
                var btnName = uiItem.btnName;
                if (uiItem.type == GMUIType.INPUT_FIELD)
                {
                    // param1/param2 are locals captured by both the field listeners and the button
                    // lambdas. Ending an edit writes into them, and a button click reads whatever
                    // was last entered.
                    var param1 = "";
                    DrawInputField((inputStr) =>
                    {
                        param1 = inputStr;
                    }, uiItem.placeText1);

                    // The second field is drawn only when placeText2 is non-empty. Otherwise
                    // param2 stays "", and single-input items ignore it anyway.
                    string param2 = "";
                    if (!string.IsNullOrEmpty(uiItem.placeText2))
                    {
                        DrawInputField((inputStr) =>
                        {
                            param2 = inputStr;
                        }, uiItem.placeText2);
                    }
                    // Input items are laid out as field(s) followed by their button(s) in the same
                    // grid, in the order they were added.
                    DrawButton(btnName,false, () =>
                    {
                        uiItem.inputCallback1(param1,param2);
                    });

                    if (!string.IsNullOrEmpty(uiItem.btnName2))
                    {
                        DrawButton(uiItem.btnName2, false, () =>
                        {
                            uiItem.inputCallback2(param1, param2);
                        });
                    }
                }
                else if (uiItem.type == GMUIType.BUTTON)
                {
                    // The returned label is kept on the item so its callback can rename the button
                    // later, as the robot and upload toggles do. It is only set once the group has
                    // been drawn.
                    var label = DrawButton(btnName, false, () =>
                    {
                        uiItem.btnCallback();
                    });
                    uiItem.buttonLabel = label;
                }
                
            }
        }
        else
        {
            // The misc sub-controller was hidden at the top of this method, so it is visible only
            // while the MISC tab is selected.
            if (curGroupKind == GMGroupKind.MISC)
            {
                miscDebugger.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Turns any logged exception into an "error" status entry holding the message and stack trace,
    /// and forces the panel open so it is seen.
    /// </summary>
    void HandleException(string condition, string stackTrace, LogType type)
    {
        // Unity's overloaded null check makes the handler do nothing once this component has been
        // destroyed.
        if (type == LogType.Exception && this != null)
        {
            var n = new StringBuilder(condition);
            n.Append('\n');
            n.Append(stackTrace);
            _logDict["error"] = n.ToString();
            UpdateDict();

            if (panel != null)
            {
                panel.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Clones the hidden button template into the tab grid when isGroup is true, otherwise into the
    /// control grid. It toggles the "bg" child to mark selection, sets the label found by a
    /// recursive Text search, wires the click and returns that label.
    /// </summary>
    Text DrawButton(string text, bool selected, UnityEngine.Events.UnityAction callback, bool isGroup = false)
    {
        var grid = isGroup ? gridGroup : gridBtns;
        var go = GameObject.Instantiate(buttonTemplate.gameObject, grid);
        go.SetActive(true);
        go.transform.SetParent(grid, false);
        // A template without a "bg" child still works; it just shows no selection highlight.
        var bg = go.transform.Find("bg");
        if (bg != null)
        {
            bg.gameObject.SetActive(selected);
        }
        
        var bt = go.GetComponent<Button>();
        var label = bt.transform.FindChildTypeRecursive<Text>();
        label.text = text;
        bt.onClick.AddListener(callback);
        return label;
    }

    /// <summary>
    /// Clones the input template into the control grid. The placeholder is replaced only when text
    /// is given, and the starting text and content type are applied.
    /// </summary>
    void DrawInputField(UnityEngine.Events.UnityAction<string> callback, string placeholderText = "", InputField.ContentType type = InputField.ContentType.Standard, string value = "")
    {
        var go = GameObject.Instantiate(iptTemplate.gameObject, gridBtns);
        go.SetActive(true);
        go.transform.SetParent(gridBtns, false);
        var ipt = go.GetComponent<InputField>();
        if (!string.IsNullOrEmpty(placeholderText))
        {
            ipt.placeholder.GetComponent<Text>().text = placeholderText;
        }
        ipt.text = value;
        ipt.contentType = type;
        // onEndEdit fires when editing finishes, not on each keystroke, so the captured parameter
        // changes only then.
        ipt.onEndEdit.AddListener(callback);
    }
    
    #endregion

    /// <summary>
    /// Appends a button item to the group for groupKind, creating the group (named by the kind) on
    /// first use. The item is returned so callers can reach its buttonLabel after drawing.
    /// </summary>
    GMUIItem AddButton(GMGroupKind groupKind, string buttonName, UnityEngine.Events.UnityAction callback)
    {
        GMGroup group;
        if (_gmGroups.TryGetValue(groupKind, out group))
        {
            if (group.uiItemList == null)
            {
                group.uiItemList = new List<GMUIItem>();
            }
            var item = GMUIItem.CreateButton(buttonName, callback);
            group.uiItemList.Add(item);
            return item;
        }

        // First item of this kind: the new group is added to _gmGroups here, which fixes its tab
        // position at this moment.
        group = new GMGroup();
        group.groupName = groupKind.ToString();
        group.uiItemList = new List<GMUIItem>();
        var item2 = GMUIItem.CreateButton(buttonName, callback);
        group.uiItemList.Add(item2);
        _gmGroups.Add(groupKind, group);
        return item2;
    }

    /// <summary>
    /// Single-field variant that adapts a one-argument callback to the two-argument item signature
    /// by ignoring the second value. It passes no second placeholder, button or callback.
    /// </summary>
    void AddInput(GMGroupKind groupKind, string placeholderText, string buttonName, UnityEngine.Events.UnityAction<string> callback)
    {
        GMGroup group;
        if (_gmGroups.TryGetValue(groupKind, out group))
        {
            if (group.uiItemList == null)
            {
                group.uiItemList = new List<GMUIItem>();
            }
            // Null placeText2 and btnName2 make ShowGmGroup skip the second field and the second
            // button for this item.
            group.uiItemList.Add(GMUIItem.CreateInput(placeholderText, null, buttonName,null, ((s1, s2)=> { callback(s1); } ),null));
            return;
        }

        group = new GMGroup();
        group.groupName = groupKind.ToString();
        group.uiItemList = new List<GMUIItem>();
        group.uiItemList.Add(GMUIItem.CreateInput(placeholderText, null, buttonName, null, ((s1, s2) => { callback(s1); }), null));
        _gmGroups.Add(groupKind, group);
    }

    /// <summary>
    /// Two-field, two-button variant; both callbacks get the same pair of values, so each button
    /// can act on both fields.
    /// </summary>
    void AddInput(GMGroupKind groupKind, string placeholderText1, string buttonName1, string placeholderText2, string buttonName2, UnityEngine.Events.UnityAction<string, string> callback1, UnityEngine.Events.UnityAction<string, string> callback2)
    {
        GMGroup group;
        if (_gmGroups.TryGetValue(groupKind, out group))
        {
            if (group.uiItemList == null)
            {
                group.uiItemList = new List<GMUIItem>();
            }
            group.uiItemList.Add(GMUIItem.CreateInput(placeholderText1, placeholderText2, buttonName1, buttonName2, callback1, callback2));
            return;
        }

        group = new GMGroup();
        group.groupName = groupKind.ToString();
        group.uiItemList = new List<GMUIItem>();
        group.uiItemList.Add(GMUIItem.CreateInput(placeholderText1, placeholderText2, buttonName1, buttonName2, callback1, callback2));
        _gmGroups.Add(groupKind, group);
    }

    #region btns
    /// <summary>
    /// Adds the INPUT group: four fields that overwrite a currency value, item add/remove by id and
    /// count, level unlock and play, and a time offset in seconds.
    /// </summary>
    void ShowInputBtns()
    {
        AddInput(GMGroupKind.INPUT, "金币数量", "Save", (numStr) =>
        {
            var num = -1;
            // Text that fails to parse, or parses to a negative number, is ignored. A valid number
            // overwrites the stored value and an UpgradeEvent is raised so listeners can refresh.
            if (int.TryParse(numStr, out num) && num >= 0)
            {
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.c = num;
                EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
            }
        });

        AddInput(GMGroupKind.INPUT,  "勋章数量", "Save" , (numStr) =>
        {
            var num = -1;
            if (int.TryParse(numStr, out num) && num >= 0)
            {
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.f = num;
                EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
            }
        });

        AddInput(GMGroupKind.INPUT,  "钻石数量", "Save", (numStr) =>
        {
            var num = -1;
            if (int.TryParse(numStr, out num) && num >= 0)
            {
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.d = num;
                EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
            }
        });

        AddInput(GMGroupKind.INPUT,  "体力", "Save" , (numStr) =>
        {
            var num = -1;
            if (int.TryParse(numStr, out num) && num >= 0)
            {
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.e = num;
                EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
            }
        });

        // Both buttons read the same two fields and need positive id and count. The first calls
        // IncProps and the second DecProps, each tagged "debug"; e.g. "5" and "3" pass, while "0"
        // or "-2" does nothing.
        AddInput(GMGroupKind.INPUT, "itemId", "添加item", "itemCount", "减少item", (idStr, countStr) =>
        {
            var id = -1;
            var count = -1;
            if (int.TryParse(idStr, out id) && int.TryParse(countStr, out count) && id > 0 && count > 0)
            {
                Singleton<CurrencyManager>.Instance.IncProps(id, count, "debug");
            }
        }, (idStr, countStr) =>
        {
            var id = -1;
            var count = -1;
            if (int.TryParse(idStr, out id) && int.TryParse(countStr, out count) && id > 0 && count > 0)
            {
                Singleton<CurrencyManager>.Instance.DecProps(id, count, "debug");
            }
        });

        // Input is split on "_" by OnUnlockLevel; see there for the accepted forms.
        AddInput(GMGroupKind.INPUT, "大关_小关", "解锁关卡", (str)=> 
        {
            OnUnlockLevel(str);
        });

        AddInput(GMGroupKind.INPUT,  "id或大关_小关", "玩关卡", (str) =>
        {
            OnPlayLevel(str);
        });

        // Convert.ToInt32 throws on non-numeric text. The exception is written to the console and
        // rethrown, so the offset is applied only for valid numbers.
        AddInput( GMGroupKind.INPUT, "单位秒", "加时间", inputOffsetNormalTime =>
        {
            try
            {
                var second = Convert.ToInt32(inputOffsetNormalTime);
                NewTimeUtils.SetTimeOffest(0, second);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        });
    }
    /// <summary>
    /// Adds the LEVEL group: force a win or loss of the running level, zero a fixed set of prop
    /// ids, and toggle the robot.
    /// </summary>
    void ShowLevelBtns()
    {
        AddButton(GMGroupKind.LEVEL, "关卡成功", () =>
        {
            // The Unity truthiness check skips the action when no LevelManager exists. After the
            // result is set, the state change to LevelCheckExtraState and the hide run only in
            // that case too.
            if (LevelManager.Instance)
            {
                LevelManager.Instance.GetGameBehaviour().GetLevelResult().GMSuccess();
                LevelManager.Instance.ChangeState(new LevelCheckExtraState(LevelManager.Instance));
                Hide();
            }
        });

        AddButton(GMGroupKind.LEVEL, "关卡失败", () =>
        {
            if (LevelManager.Instance)
            {
                LevelManager.Instance.GetGameBehaviour().GetLevelResult().GMFailure();
                LevelManager.Instance.GetGameBehaviour().GetCustomerManager().GMFailure();
                LevelManager.Instance.ChangeState(new LevelCheckExtraState(LevelManager.Instance));
                Hide();
            }
        });

        // Sets props 6 through 13 to zero, one SetProps call each.
        AddButton(GMGroupKind.LEVEL, "清空关卡道具", () => 
        {
            Singleton<CurrencyManager>.Instance.SetProps(6, 0);
            Singleton<CurrencyManager>.Instance.SetProps(7, 0);
            Singleton<CurrencyManager>.Instance.SetProps(8, 0);
            Singleton<CurrencyManager>.Instance.SetProps(9, 0);
            Singleton<CurrencyManager>.Instance.SetProps(10, 0);
            Singleton<CurrencyManager>.Instance.SetProps(11, 0);
            Singleton<CurrencyManager>.Instance.SetProps(12, 0);
            Singleton<CurrencyManager>.Instance.SetProps(13, 0);
        });
        
        // Declared before assignment so the lambda can refer to its own item. The click reads
        // IsRunning, flips the robot and relabels the button to the opposite action.
        GMUIItem robotMenuItem = null;
        robotMenuItem = AddButton(GMGroupKind.LEVEL, "机器人开", () =>
        {
            var robot = SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance;

            if (robot.IsRunning)
            {
                robot.StopRobot();
                robotMenuItem.buttonLabel.text = "机器人开";
            }
            else
            {
                robot.StartRobot();
                robotMenuItem.buttonLabel.text = "机器人关";
            }
        });
    }

    void ShowEventBtns()
    {
    }

    void ShowMiscBtns()
    {
        var group = new GMGroup();
        group.groupName = GMGroupKind.MISC.ToString();
        _gmGroups.Add(GMGroupKind.MISC, group);
    }

    /// <summary>
    /// Adds the COMMON group. Each button does one direct change to storage, managers or UI, and
    /// several refresh the world view when a WorldController exists.
    /// </summary>
    void ShowCommonBtns()
    {
        // Only the status list is cleared. UpdateHandle's timer refills its keys within a second,
        // and Update refills "utc time" while the panel is shown.
        AddButton(GMGroupKind.COMMON, "清除游戏日志", () =>
        {
            _logDict.Clear();
            logLabel.text = "";
        });
        AddButton(GMGroupKind.COMMON, "清除关卡数据", () =>
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.ClearAllMaps();
            if (SingletonOnce<WorldController>.Instance)
            {
                SingletonOnce<WorldController>.Instance.Refresh();
                SingletonOnce<WorldController>.Instance.TopController.ShowLevelBtn();
            }
        });
        AddButton(GMGroupKind.COMMON,  "重置新手引导", () =>
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Clear();
            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.IsDirty = true;
            if (SingletonOnce<WorldController>.Instance != null)
            {
                Singleton<UIManager>.Instance.ShowIndicator();
                SingletonOnce<WorldController>.Instance.PreLoad(() =>
                {
                    Singleton<UIManager>.Instance.HideIndicator();
                });
                
            }
        });

        // Marks every guide step from the table as done, skipping ids already present so the list
        // gets no duplicates, then flags guide storage dirty.
        AddButton(GMGroupKind.COMMON, "屏蔽新手引导", () =>
        {
            var list = SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps;

            foreach (var tableGuideStep in TableManager.GetGuideStepList())
            {
                if (!list.Contains(tableGuideStep.guideId))
                {
                    list.Add(tableGuideStep.guideId);
                }
            }

            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.IsDirty = true;
        });

        // Overwrites the "EnergyBuy" global entry with JSON of count 1 and time 0.
        AddButton(GMGroupKind.COMMON,  "清除能量购买次数", () =>
        {
            var energyBuy = new EnergyBuy
            {
                count = 1,
                time = 0
            };
            LocalStorage.SetGlobalString("EnergyBuy",  JsonUtility.ToJson(energyBuy));
        });

        AddButton(GMGroupKind.COMMON, "FPS", () =>
        {
        });

        // After resetting with argument 1, the daily bonus popup opens only if the manager then
        // says it can be shown.
        AddButton(GMGroupKind.COMMON, "重置每日奖励", () =>
        {
            Singleton<DailyBonusManager>.Instance.ResetDailyBonus(1);
            if (Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
            {
                Singleton<UIManager>.Instance.OpenPopWindow("daily_bonus/Prefabs/daily_bonus", null);
            }
        });

        // For every map in the table that has stored data, clears its food level. It restarts the
        // current level when not in the island view, deletes two global keys and raises
        // UpgradeEvent. The next button does the same for content levels.
        AddButton(GMGroupKind.COMMON,  "清除食物等级", () =>
        {
            for (int i = 0; i < TableManager.GetMapList().Count; ++i)
            {
                var mapData = TableManager.GetMapList()[i];
                var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapData.id);
                if (storageMap != null)
                {
                    storageMap.ClearFoodLevel();
                }
            }

            // LevelManager.Instance is used without a null check here, so this branch assumes a
            // level is loaded whenever IsInIsland is false.
            if (Singleton<BackgroundDataManager>.Instance.IsInIsland == false)
            {
                LevelManager.Instance.RestarGameDebug();
            }

            LocalStorage.DeleteGlobalKey("__UnlockedItem__");
            LocalStorage.DeleteGlobalKey("__UpgradedItem__");

            EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
        });

        AddButton(GMGroupKind.COMMON, "清除厨具等级", () =>
        {
            for (int i = 0; i < TableManager.GetMapList().Count; ++i)
            {
                var mapData = TableManager.GetMapList()[i];
                var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapData.id);
                if (storageMap != null)
                {
                    storageMap.ClearContentLevel();
                }
            }
            if (Singleton<BackgroundDataManager>.Instance.IsInIsland == false)
            {
                LevelManager.Instance.RestarGameDebug();
            }

            LocalStorage.DeleteGlobalKey("__UnlockedItem__");
            LocalStorage.DeleteGlobalKey("__UpgradedItem__");

            EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
        });



        // Toggles HttpManager's whole-storage upload flag. The label then names the other choice,
        // so with the flag on it offers switching back.
        GMUIItem uploadItem = null;
        uploadItem = AddButton(GMGroupKind.COMMON, "上传整个存档", () =>
        {
            var setUpload = Singleton<HttpManager>.Instance.m_SetUploadWholeStorage;
            Singleton<HttpManager>.Instance.m_SetUploadWholeStorage = !setUpload;
            uploadItem.buttonLabel.text = Singleton<HttpManager>.Instance.m_SetUploadWholeStorage? "上传部分存档" : "上传整个存档";
        });

        // Takes the map id from LevelManager inside a level and from GameUtils in the island view,
        // opens the upgrade screen in Debug mode and hides the panel.
        AddButton(GMGroupKind.COMMON,  "打开升级界面", () =>
        {
            if (!Singleton<BackgroundDataManager>.Instance.IsInIsland)
            {
                Singleton<UpgradeUtil>.Instance.ShowUpgrade(LevelManager.m_MapId, UpgradeController.OpenType.Debug);
            }
            else
            {
                var mapId = GameUtils.GetCurrentMapId();
                Singleton<UpgradeUtil>.Instance.ShowUpgrade(mapId, UpgradeController.OpenType.Debug);
            }
            Hide();
        });

        // SetTimeOffest is called with a first argument of ±1 here, and a second argument of ±3600
        // or the seconds typed in the INPUT group.
        AddButton(GMGroupKind.COMMON,  "加一天", () =>
        {
            NewTimeUtils.SetTimeOffest(1, 0);
        });

        AddButton(GMGroupKind.COMMON,  "加1小时", () =>
        {
            NewTimeUtils.SetTimeOffest(0, 3600);
        });

        AddButton(GMGroupKind.COMMON,  "减一天", () =>
        {
            NewTimeUtils.SetTimeOffest(-1, 0);
        });

        AddButton(GMGroupKind.COMMON,  "减1小时", () =>
        {
            NewTimeUtils.SetTimeOffest(0, -3600);
        });

        // Writes 0 directly to the PlayerPrefs key "serverTimeOffset" instead of going through
        // NewTimeUtils.
        AddButton(GMGroupKind.COMMON,  "重置时间", () =>
        {
            PlayerPrefs.SetInt("serverTimeOffset", 0);
        });

        AddButton(GMGroupKind.COMMON, "去广告", () =>
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().ad.rm = 1;
        });

        AddButton(GMGroupKind.COMMON, "重置去广告", () =>
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().ad.rm = 0;
        });

        AddButton(GMGroupKind.COMMON, "重置广告次数", () =>
        {
            SingletonPersistent<AdManager>.Instance.DebugResetAdCount();
        });

        AddButton(GMGroupKind.COMMON,  "Fb登录", () => 
        {
            SingletonPersistent<Social.SocialManager>.Instance.Login(Social.SocialPlatformType.Facebook, null, true);
            Hide();
        });

        AddButton(GMGroupKind.COMMON,  "Fb登出", () =>
        {
            SingletonPersistent<Social.SocialManager>.Instance.LoginOut(Social.SocialPlatformType.Facebook);
        });

        AddButton(GMGroupKind.COMMON, "Apple登出", () =>
        {
            SingletonPersistent<Social.SocialManager>.Instance.LoginOut(Social.SocialPlatformType.Apple);
        });

        AddButton(GMGroupKind.COMMON, "清除新手礼包购买", () =>
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().offer.starter.buy = 0;
        });

        AddButton(GMGroupKind.COMMON, "重置电视购物", () =>
        {
            Singleton<JALDATIX.Delivery.DeliveryManager>.Instance.InitNewData();
        });

        AddButton(GMGroupKind.COMMON, "广告信息", () =>
        {
            SingletonPersistent<AdManager>.Instance.showAdDebugView();
        });

        AddButton(GMGroupKind.COMMON, "测试Rate", () =>
        {
            Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/rate_us", null);
        });

        AddButton(GMGroupKind.COMMON, "重置账号", () =>
        {
            OnClearStorage();
        });
    }

    #endregion

    #region method


    /// <summary>
    /// Toggles the panel: each call flips its active state, so a show button also hides it.
    /// </summary>
    public void OnShow()
    {
        var isActive = !panel.activeSelf;
        panel.SetActive(isActive);
    }

    void Hide()
    {
        panel.gameObject.SetActive(false);
    }
#endregion

    #region callbacks

    /// <summary>
    /// While the panel is visible, refreshes the "utc time" entry every frame and rebuilds the
    /// status text. When hidden it returns at once, so the per-frame string rebuild costs nothing.
    /// </summary>
    private void Update()
    {
        if (!panel.activeSelf)
        {
            return;
        }

        // A server time of 0 or less counts as not yet known and shows "time invalid" instead of a
        // date.
        if (NewTimeUtils.GetServerTime() > 0)
        {
            _logDict["utc time"] = NewTimeUtils.GetServerUTCDateTime().ToString();
            _logDict.Remove("normal time");
        }
        else
        {
            _logDict["utc time"] = "time invalid";
        }

        UpdateDict();
    }

    /// <summary>
    /// Parses "display_stage[_type]" and unlocks every level stage up to the target in a fresh map
    /// store. Only each stored map's contents and foods are carried over. It then raises each map's
    /// stage to the highest round fully below the target and refreshes the world view.
    /// </summary>
    void OnUnlockLevel(string debugInput)
    {
        var unlockType = 1;
        // Split always yields at least one element, so arr[0] exists. A failed TryParse sets its
        // out value to 0; e.g. "3_x" gives stageNum 0 rather than keeping 1.
        var arr = debugInput.Split('_');
        var displayName = arr[0];
        var stageNum = 1;
        
        if (arr.Length > 1)
        {
            int.TryParse(arr[1], out stageNum);
        }

        if (arr.Length > 2)
        {
            int.TryParse(arr[2], out unlockType);
        }

        // tmpId is one less than the target level id. Stages are unlocked when their id is at most
        // tmpId, and an id below 0 aborts before any storage change.
        var tmpId = GameUtils.GetLevelIdByDisplay(displayName, stageNum) - 1;
        if (tmpId < 0)
        {
            return;
        }
        
        var rounds = TableManager.GetRoundsList();

        // Replaces the stored map proxy with a new one. Only contents and foods are copied per
        // map, so level progress starts empty before the unlock pass below.
        var newMapsStorage = new StorageMapProxy();
        var mapsStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy;
        for (int i = 0; i < mapsStorage.maps.Count; i++)
        {
            var newMapStorage = newMapsStorage.GetStorageMap(mapsStorage.maps[i].mapId);
            newMapStorage.contents = mapsStorage.maps[i].contents;
            newMapStorage.foods = mapsStorage.maps[i].foods;
        }

        SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy = newMapsStorage;


        var isInterrupt = false;
        // Walks worlds, maps and levels via nested Visit callbacks. isInterrupt becomes true as
        // soon as any stage beyond the target is seen, and every level of the walk returns it from
        // then on.
        Singleton<MainDataManager>.Instance.Visit(worldData =>
        {
            if (worldData == null)
            {
                return true;
            }
            
            worldData.Visit(mapData =>
            {
                if (mapData == null)
                {
                    return true;
                }

                var storageMap = newMapsStorage.GetStorageMap(mapData.MapId);
                
                mapData.Visit(levelData =>
                {
                    if (levelData == null)
                    {
                        return true;
                    }
                    
                    // Iterates stages from last to first; stages above the target set the
                    // interrupt flag and are skipped.
                    for (var i = levelData.stages.Count - 1; i >= 0; i--)
                    {
                        var stage = levelData.stages[i];
                        if (stage.id > tmpId)
                        {
                            isInterrupt = true;
                            continue;
                        }

                        // Type 1 (default) unlocks every stage up to the target. Other types
                        // unlock only each level's first stage, and type 2 also unlocks stages
                        // with an opener key. Both p and t are set to 1.
                        if(unlockType == 1 || i == 0 || (unlockType == 2 && stage.HasOpenerKey()))
                        {
                            StorageLevel storageLevel = storageMap.GetOrCreateLevel(stage.id);
                            storageLevel.p = 1;
                            storageLevel.t = 1;
                        }
                    }

                    return isInterrupt;
                });

                // For this map's rounds, storageMap.stage ends at the largest round id whose
                // levelRegion.max is below tmpId. It is never lowered.
                for (int i = 0; i < rounds.Count; i++)
                {
                    var r = rounds[i];
                    if (r.mapId == mapData.MapId)
                    {
                        if (storageMap.stage < r.id && r.levelRegion.max < tmpId)
                        {
                            storageMap.stage = r.id;
                        }
                    }
                }
                
                return isInterrupt;
            });

            return isInterrupt;
        });

        SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.IsDirty = true;
        if (SingletonOnce<WorldController>.Instance)
        {
            SingletonOnce<WorldController>.Instance.Refresh();
            SingletonOnce<WorldController>.Instance.TopController.ShowLevelBtn();
        }
    }

    /// <summary>
    /// Accepts a numeric level id or "display_stage" text. It starts the level only if that stage
    /// is unlocked, hiding the panel; otherwise it logs an error. Ids of 0 or below do nothing.
    /// </summary>
    public void OnPlayLevel(string levelStr)
    {
        var levelId = -1;
        // A failed parse means the text is treated as "display_stage", with stage defaulting to 1
        // when no "_" part is given.
        if (!int.TryParse(levelStr,out levelId))
        {
            var arr = levelStr.Split('_');
            var displayName = arr[0];
            var stageNum = 1;
        
            if (arr.Length > 1)
            {
                int.TryParse(arr[1], out stageNum);
            }

            levelId = GameUtils.GetLevelIdByDisplay(displayName, stageNum);
        }
        else
        { 
            // A numeric input whose derived map is not in the table is reinterpreted as a display
            // name with stage 1; e.g. "12" is looked up as display "12", stage 1.
            var mapId = GameUtils.GetMapIdByLevelId(levelId);
            var map = TableManager.GetMapByID(mapId);
            if (map == null)
            {
                //地图id不回存，直接用level id当name，然后拆分，算处 大关 小关 关卡id
                var displayName = levelId.ToString();
                var stageNum = 1;
                levelId = GameUtils.GetLevelIdByDisplay(displayName, stageNum);
            }
        }

        // GetLevelIdByDisplay results of 0 or less fall through silently, with no log.
        if (levelId > 0)
        {
            var mapId = GameUtils.GetMapIdByLevelId(levelId);

            if (Singleton<MainDataManager>.Instance.IsLevelStageUnlocked(levelId,mapId))
            {

                var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
                var level = mapData.tableManager.GetTimelineByID(levelId);

                var beginData = new LevelBeginController.LevelBeginControllerData
                {
                    map = mapData.Table,
                    timeLine = level
                };

                OnStart(beginData);

                panel.SetActive(false);
                return;
            }

            UnityEngine.Debug.LogErrorFormat("Error: level[{0}] is not unlocked.", levelId);
        }
    }

    /// <summary>
    /// Starts a level when the player has enough energy for the current buff-adjusted cost. Before
    /// the scene change it recalculates avatar data and resets level props; afterwards it plays the
    /// start sound and notifies the piggy bank. Without enough energy it opens the buy-life popup.
    /// </summary>
    public virtual void OnStart(LevelBeginController.LevelBeginControllerData beginData)
    {
        var cost = Singleton<PlayerBuffManager>.Instance.GetEnergyCost();
        Singleton<EnergyManager>.Instance.GetEnergy();

        // CheckEnergy decides between starting the level and the buy-life popup; costPropList is
        // left empty, so no props are spent.
        if (Singleton<EnergyManager>.Instance.CheckEnergy(cost))
        {
            Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CalculateAvataInfo();
            LevelBeginParam param = new LevelBeginParam();
            param.mapId = beginData.map.id;
            param.levelId = beginData.timeLine.id;
            
            param.costPropList = new List<int>();

            //这个需要开始关卡才设置，这样才比较标准。
            Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().Reset();

            SingletonPersistent<SceneMan>.Instance.ChangeToLevelScene(param);

            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStart,false,false);

            Singleton<PiggyBankMan>.Instance.onLevelStart();

            // Four specific timeline ids record a user step, and three of them also send an FB
            // step. Other ids skip this.
            switch (beginData.timeLine.id)
            {
                case 1021:
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartSecondLevel);
                    break;
                case 1031:
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartThirdLevel);
                    FBUserStep.FBSetp("Level_BtnPlay_Lv3");
                    break;
                case 1041:
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartFourthLevel);
                    FBUserStep.FBSetp("Level_BtnPlay_Lv4");
                    break;
                case 1051:
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartFifthLevel);
                    FBUserStep.FBSetp("Level_BtnPlay_Lv5");
                    break;
            }

            SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.Validate();
        }
        else
        {
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life",null);
        }
    }
    #endregion


    #region  debug button
    /// <summary>
    /// Resets the whole save while keeping the A/B test version and group. It marks the next upload
    /// as whole-storage, wipes global local storage, releases the delivery manager, signals a
    /// diamond currency change and refreshes the world view if present.
    /// </summary>
    public void OnClearStorage()
    {
        // Read before ResetStorage because the reset replaces the storage these values are written
        // back into right after.
        var abtestVersion = Singleton<ABTestManager>.Instance.GetABTestVersion();
        var abtestGroup = Singleton<ABTestManager>.Instance.GetABTestGroup();

        SingletonPersistent<StorageManager>.Instance.ResetStorage();
        SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo.gv = abtestVersion;
        SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo.g = abtestGroup;
        SingletonPersistent<StorageManager>.Instance.SetNextUploadWholeStorage();
        SingletonPersistent<StorageManager>.Instance.SetDirty(true);

        // Runs after the storage reset and dirty flag, so keys kept outside the main storage are
        // cleared too.
        LocalStorage.DeleteGlobalAll();
        Singleton<JALDATIX.Delivery.DeliveryManager>.Release();
        EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Diamond).Trigger();

        if (SingletonOnce<WorldController>.Instance)
        {
            SingletonOnce<WorldController>.Instance.Refresh();
            SingletonOnce<WorldController>.Instance.TopController.ShowLevelBtn();
        }
        
    }


    #endregion
}
