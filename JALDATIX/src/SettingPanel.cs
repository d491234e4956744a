/*
 * Main settings page: it shows the version and user id, toggles sound and music, and routes
 * buttons to language, rating, share, mail support, Facebook login or the fan page. Start reads
 * all state once, so the Facebook login flag and labels reflect the moment the panel started. Only
 * the contact red dot is kept current, through ReadComplainEvent, which it subscribes to in Start
 * and drops in OnDestroy.
 */
using JALDATIX;
using JALDATIX.Framework;
using Social;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : SettingPanelBase, IEventHandler<ReadComplainEvent>
{
    public Text m_VersionText;
    public Text m_UserIdText;
    public SettingSwitchFlag m_AudioFlag;
    public SettingSwitchFlag m_MusicFlag;
    public GameObject appleSignBtn;
    public Text appleBtnLabel;
    public GameObject m_ContactUsReadPoint;
    public Button languageBtn;
    public Button rateUsBtn;
    public Button m_FacebookOn;
    public Text m_FBText;

    /// <summary>
    /// Facebook login state read in Start. It decides both the button label and what OnFacebook
    /// does.
    /// </summary>
    bool m_IsFBLogin;

    private void Start()
    {
        EventManager.Instance.Subscribe<ReadComplainEvent>(this);
        m_VersionText.text = string.Format("RV: {0}", Config.GetAppVersion());
        // Shows the network player id, or the device OpenUDID while that id is 0.
        m_UserIdText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_setting_id, "User ID: {0}"), Singleton<NetworkManager>.Instance.playerId != 0 ? Singleton<NetworkManager>.Instance.playerId.ToString() : DeviceHelper.GetOpenUDID());

        // The switches start from SoundManager's current settings.
        m_AudioFlag.IsOpen = SingletonPersistent<SoundManager>.Instance.CanPlaySound;
        m_MusicFlag.IsOpen = SingletonPersistent<SoundManager>.Instance.CanPlayMusic;

        var hasUnreadMessage = Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage;
        m_ContactUsReadPoint.SetActive(hasUnreadMessage);
        m_IsFBLogin = SingletonPersistent<SocialManager>.Instance.IsSocialLoggedIn(SocialPlatformType.Facebook);
        SetFacebookBtnLabel(m_IsFBLogin);
        SetAppleBtn();

        rateUsBtn.gameObject.SetActive(true);

        UIUtils.SetText(languageBtn, Singleton<LanguageManager>.Instance.CurrentLanguageText());
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<ReadComplainEvent>(this);
    }

    /// <summary>
    /// When not logged in the label shows the login text; when logged in it shows the fan page
    /// text, matching the two branches of OnFacebook.
    /// </summary>
    void SetFacebookBtnLabel(bool isLogin)
    {
        if(!isLogin)
        {
            m_FBText.text = JALDATIX.Localization.L(EnumTextKey.ui_facebook_login);
        }
        else
        {
            m_FBText.text = JALDATIX.Localization.L(EnumTextKey.ui_setting_fanpage);
        }
    }

    /// <summary>
    /// The Apple button is hidden in every case. Its label still gets the stored Apple name when
    /// logged in with Apple, and the localized login text otherwise.
    /// </summary>
    private void SetAppleBtn()
    {
        var appleSocial = SingletonPersistent<SocialManager>.Instance.GetSocialPlatform(SocialPlatformType.Apple);
        appleSignBtn.SetActive(false);
        if(SingletonPersistent<SocialManager>.Instance.IsSocialLoggedIn(SocialPlatformType.Apple))
        {
            var appleName = SingletonPersistent<StorageManager>.Instance.GetStorage().basic.appleName;
            appleBtnLabel.text = appleName;
        }
        else
        {
            Utils.SetTextByKey(appleBtnLabel, EnumTextKey.ui_facebook_login);
        }
    }

    /// <summary>
    /// The flag is flipped first and its new state is then copied into SoundManager, e.g. open
    /// becomes closed and sound is turned off.
    /// </summary>
    public void OnAudioChanged()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);

        m_AudioFlag.IsOpen = !m_AudioFlag.IsOpen;
        SingletonPersistent<SoundManager>.Instance.CanPlaySound = m_AudioFlag.IsOpen;
    }

    public void OnMusicChanged()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);

        m_MusicFlag.IsOpen = !m_MusicFlag.IsOpen;
        SingletonPersistent<SoundManager>.Instance.CanPlayMusic = m_MusicFlag.IsOpen;
    }

    public void OnNoticeChanged()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
    }

    public void OnLanguage()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        Singleton<UIManager>.Instance.OpenPopWindow("setting/Prefabs/choose_language");
    }

    public void OnRateUs()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_SETTING);
        SingletonPersistent<GameManager>.Instance.OpenStore();
    }

    public void OnShare()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        Singleton<UIManager>.Instance.OpenPopWindow("share/Prefabs/share");
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_CLICK_SETTING);
    }

    /// <summary>
    /// Opens the device mail client addressed to the support mailbox.
    /// </summary>
    public void OnContactUs()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        
        string mail = "Support@support.example";
        Application.OpenURL("mailto:" + mail);
    }

    /// <summary>
    /// When not logged in and online, it disables the button so it can't be pressed again, then
    /// reloads the Login scene. From the scene-change callback it shows the indicator and switches
    /// the login state to a Facebook bind, and all audio is stopped meanwhile. When logged in, it
    /// opens the fan page.
    /// </summary>
    public void OnFacebook()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        if (!m_IsFBLogin)
        {
            if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online))
            {
                SingletonPersistent<AdManager>.Instance.SetAdBackground();
                m_FacebookOn.interactable = false;
                SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, LoginLoader.PreLoad
                , () =>
                {
                    Singleton<UIManager>.Instance.ShowIndicator();
                    Singleton<LoginManager>.Instance.ChangeState(new SocialBindLoginState(SocialPlatformType.Facebook));
                });
            	
            	
                SingletonPersistent<SoundManager>.Instance.StopAllEffects();
                SingletonPersistent<SoundManager>.Instance.StopMusic();
            }
        }
        else
        {
            OnFanpage();
        }
    }

    public void OnFanpage()
    {
        SingletonPersistent<GameManager>.Instance.OpenFanpage();
    }

    /// <summary>
    /// Recomputes the contact red dot from the unread flag that ContactUsController's Read clears.
    /// </summary>
    public void OnNotify(ReadComplainEvent message)
    {
        var hasUnreadMessage = Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage;
        m_ContactUsReadPoint.SetActive(hasUnreadMessage);
    }
}
