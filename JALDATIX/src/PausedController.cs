/*
 * Pause popup for a running level. Opening it pauses the game, builds the title from the level's
 * display value and stage id, and binds each buff toggle to the current level. Its buttons open
 * settings, restart through the level start popup, toggle sound or music, or open the exit
 * sub-popup. OnResume applies any changed buff choices, plays their prop animations, resumes the
 * game and closes. PlayEnd clears the leave-game flag on the head controller and destroys the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausedController : UIPopWindow
{
    public GameObject m_AudioOnFlag;
    public GameObject m_AudioOffFlag;

    public GameObject m_MusicOnFlag;
    public GameObject m_MusicOffFlag;

    public Text m_Title;

    public LevelPauseBufferController[] buffs;


    /// <summary>
    /// Taken from the open argument; OnLeave sets its leave-game flag and PlayEnd clears it.
    /// </summary>
    private LevelHeadRightController m_LevelHeadRight;


    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        if (arg != null)
        {
            // The as cast yields null for any other argument type, which leaves the field null and
            // makes OnLeave and PlayEnd skip it.
            m_LevelHeadRight = arg as LevelHeadRightController;
        }

        LevelManager.Instance.PauseGame();

        TableLevel tableLevel = LevelManager.Instance.GetGameBehaviour().GetLevelData();
        // For example, display "3" and stage id 5 give "3-5", which follows the localized prefix
        // in the title.
        string title = string.Format("{0}-{1}", tableLevel.display, GameUtils.GetLevelStageId(tableLevel.id));
        
        m_Title.text = string.Format("{0} {1}", Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_level_dlg_title_prefix, ""), title);

        InitBuffs();
    }

    void InitBuffs()
    {
        TableLevel curLevel = LevelManager.Instance.GetGameBehaviour().GetLevelData();

        for (int i = 0; i < buffs.Length; ++i)
        {
            buffs[i].Init(curLevel.id);
            buffs[i].SetIsHard(curLevel.IsHard());
            buffs[i].Refresh(false);
        }
    }
    public void OnSetting()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<UIManager>.Instance.OpenPopWindow("setting/Prefabs/setting");
    }

    public void OnRestart()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        
      
        var worldMap = LevelManager.Instance.CurrentWorlMap;
        var timeline = worldMap.tableManager.GetTimelineByID(LevelManager.m_LevelId);

        LevelBeginController.LevelBeginControllerData data = new LevelBeginController.LevelBeginControllerData()
        {
            map = worldMap.Table,
            timeLine = timeline,
            isRestart = true,
        };

        // The start popup reports a bool; true destroys this pause popup, and false leaves it
        // open.
        data.OnCallBack += arg =>
        {
            if ((bool) arg)
            {
                Destroy(gameObject);
            }
        };
        
        //根据levelId 判断是不是Hard Level
        bool isHard = worldMap.GetTableLevelByStageId(timeline.id).IsHard();
        
        string uiKey = isHard ? "Level/Prefabs/start" : "Level/Prefabs/start";

        Singleton<UIManager>.Instance.OpenPopWindow(uiKey, null, data);
    }

    public void OnAudioChanged()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // Flips the stored sound setting and shows the off flag when sound is now disabled.
        SingletonPersistent<SoundManager>.Instance.CanPlaySound = !SingletonPersistent<SoundManager>.Instance.CanPlaySound;
        m_AudioOffFlag.SetActive(!SingletonPersistent<SoundManager>.Instance.CanPlaySound);
    }

    public void OnMusicChanged()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        SingletonPersistent<SoundManager>.Instance.CanPlayMusic = !SingletonPersistent<SoundManager>.Instance.CanPlayMusic;
        // Same toggle as OnAudioChanged, but for the music setting and its off flag.
        m_MusicOffFlag.SetActive(!SingletonPersistent<SoundManager>.Instance.CanPlayMusic);
    }

    public void OnLeave()
    {
        if (m_LevelHeadRight != null)
        {
            m_LevelHeadRight.SetShowLeaveGame(true);
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        TableLevel tableLevel = LevelManager.Instance.GetGameBehaviour().GetLevelData();
        Singleton<UIManager>.Instance.ShowSubPopWindow("Level/Prefabs/PausedFrame_exit", null, tableLevel);
    }

    /// 继续游戏
    public void OnResume()
    {
        LevelPauseBufferController speedBuffer = null;
        LevelPauseBufferController cookBuffer = null;
        LevelPauseBufferController gemBuffer = null;
        LevelPauseBufferController superCookBuffer = null;

        // Each buff fills the slot for its type; a later buff of the same type replaces an earlier
        // one.
        for (int i = 0; i < buffs.Length; ++i)
        {
            var LevelPauseBufferController = buffs[i];

            switch (LevelPauseBufferController.m_Type)
            {
                case LevelBeginBufferController.BufferType.FastFeet:
                    speedBuffer = LevelPauseBufferController;
                    break;
                case LevelBeginBufferController.BufferType.InstanceCook:
                    cookBuffer = LevelPauseBufferController;
                    break;
                case LevelBeginBufferController.BufferType.DoubleCoins:
                    gemBuffer = LevelPauseBufferController;
                    break;
                case LevelBeginBufferController.BufferType.SupperCook:
                    superCookBuffer = LevelPauseBufferController;
                    break;
                default:
                    break;
            }

            // Only buffs whose choice changed are applied, through CheckUse(true).
            if (LevelPauseBufferController.ChosenChanged())
            {
                LevelPauseBufferController.CheckUse(true);
            }
        }

        // Cook state and prop use are refreshed only after every changed buff has been applied.
        LevelManager.Instance.RefreshCookPropState();
        LevelManager.Instance.CheckPropsUse();
        
        // Every one of the four types must appear in buffs, because each slot is dereferenced here
        // and a missing type leaves its variable null.
        LevelManager.Instance.ShowUsingPropsAnim(speedBuffer.ChosenChanged(), cookBuffer.ChosenChanged(), gemBuffer.ChosenChanged(), superCookBuffer.ChosenChanged());

        // The game resumes after the prop animations start, and then the popup closes.
        LevelManager.Instance.ResumeGame();

        OnBtnClose();
    }

    public void PlayEnd()
    {
        if (m_LevelHeadRight != null)
        {
            m_LevelHeadRight.SetShowLeaveGame(false);
        }

        UnityEngine.Object.Destroy(gameObject);
    }

}
