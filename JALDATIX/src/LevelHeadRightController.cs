/*
 * Runs the top-right level HUD: the pause and help buttons, the online/offline icons, automatic
 * pausing and the Android back key. Start subscribes to the game-pause, Android-escape and
 * offline-state events, and OnDestroy unsubscribes them. Pausing opens the pause popup; while that
 * popup is active, a manual pause only raises ManualGamePauseEvent again. The back key pauses the
 * game and asks for confirmation before aborting.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelHeadRightController : UITopWindow, IEventHandler<GamePauseEvent>, IEventHandler<AndroidEscapeEvent>, IEventHandler<OfflineStateChangeEvent>
{
    #region 生命周期

    // Use this for initialization
    void Start()
    {
        EventManager.Instance.Subscribe<GamePauseEvent>(this);
        EventManager.Instance.Subscribe<AndroidEscapeEvent>(this);
        EventManager.Instance.Subscribe<OfflineStateChangeEvent>(this);
        // Sets the network icons once before any offline-state event arrives.
        OnWifiChanged();
        m_help.SetActive(false);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<GamePauseEvent>(this);
        EventManager.Instance.Unsubscribe<AndroidEscapeEvent>(this);
        EventManager.Instance.Unsubscribe<OfflineStateChangeEvent>(this);
    }

    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);
    }

    public void OnHelp()
    {
        GetComponent<NotForceGuideForLevel>().ManualShowHand();
    }

    #endregion

    #region 组件

    /// <summary>暂停</summary>
    public void OnPause()
    {
        PauseGame(true);
    }

    /// <param name="isManualPause">标记手动暂停</param>
    private void PauseGame(bool isManualPause = false)
    {
        // While the pause popup exists and is active, no second popup opens.
        if (_pausedController != null && _pausedController.gameObject.activeInHierarchy)
        {
            // 已经显示暂停界面并暂停，Android返回不再弹窗
            if (isManualPause)
                EventManager.Instance.Trigger<ManualGamePauseEvent>().Trigger();
        }
        else
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
            Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/PausedFrame_stop", obj =>
                {
                    if (obj != null)
                    {
                        // The controller is kept only once the popup has loaded, and a manual
                        // pause raises ManualGamePauseEvent only after that.
                        _pausedController = obj.GetComponent<PausedController>();
                        if (isManualPause)
                            EventManager.Instance.Trigger<ManualGamePauseEvent>().Trigger();
                    }
                }, this, null, false);
        }
    }

    private PausedController _pausedController;

    #endregion

    #region 数据协议相关

    public GameObject m_WifiOnObject;
    public GameObject m_WifiOffObject;
    public GameObject m_help;

    #endregion

    #region 接口

    #region Game Pause

    public void OnNotify(GamePauseEvent msg)
    {
        HandleGamePauseEvent(msg.isPaused);
    }

    private void HandleGamePauseEvent(bool isPaused)
    {
        // Automatic pauses happen only while a level is running, not already paused, and
        // IsNewGuide is false.
        if (isPaused && LevelManager.Instance != null
        && !LevelManager.Instance.IsPauseGame()
        && LevelManager.Instance.IsGameRunning()
        && !LevelManager.Instance.IsNewGuide())
            PauseGame();
    }

    #endregion

    #region OutBasic Game Leave

    private bool m_IsShowLeaveGame = false;

    public void SetShowLeaveGame(bool isShow)
    {
        m_IsShowLeaveGame = isShow;
    }

    protected bool m_EscapeShowing = false;

    public void OnNotify(AndroidEscapeEvent msg)
    {
        // m_EscapeShowing blocks a second box while one is open; SetShowLeaveGame(true) suppresses
        // the box entirely.
        if (!m_EscapeShowing && !m_IsShowLeaveGame)
        {
            m_EscapeShowing = true;
            HandleGamePauseEvent(true);
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_paused_leave, EnumTextKey.common_ok, (result) =>
            {
                m_EscapeShowing = false;
                int resInt;
                // Only a result that parses to 0 aborts the game; null or any other value just
                // closes the box.
                if (result != null && int.TryParse(result.ToString(), out resInt) && resInt == 0
                        && LevelManager.Instance != null)
                {
                    LevelManager.Instance.AbortGame();
                }
            }, true, true);
        }
    }

    #endregion

    #region 
    public void OnNotify(OfflineStateChangeEvent message)
    {
        OnWifiChanged();
    }

    private void OnWifiChanged()
    {
        // A false return from the online check counts as offline.
        bool isOffline = !Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, false, null);
        m_WifiOnObject.SetActive(!isOffline);
        m_WifiOffObject.SetActive(isOffline);

    }
    #endregion

    #endregion
}
