
/// <summary>
/// Settings entry button whose red dot is lit while there are unread support replies or unshown
/// news. It subscribes to ReadComplainEvent and RedPointRefreshEvent in Start, before base.Start
/// runs, and unsubscribes in OnDestroy. Read events always recompute the dot; refresh events do so
/// only for the ReadNews type. RefreshRedPoint reads the shared unread flag, which
/// ContactUsController's Read clears, and NewsManager's NewsShown. A click plays a sound, asks for
/// the settings interstitial ad, opens the settings popup and logs the click.
/// </summary>
public class SettingEntryBtn : RedPointEntryBtn, IEventHandler<ReadComplainEvent>, IEventHandler<RedPointRefreshEvent>
{
    protected override void Start()
    {
        EventManager.Instance.Subscribe<ReadComplainEvent>(this);
        EventManager.Instance.Subscribe<RedPointRefreshEvent>(this);

        base.Start();
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<ReadComplainEvent>(this);
        EventManager.Instance.Unsubscribe<RedPointRefreshEvent>(this);
    }

    public override void RefreshRedPoint()
    {
        bool hasUnreadMessage = Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage;
        bool hasNewsNotShow = !Singleton<NewsManager>.Instance.NewsShown;
        if (hasUnreadMessage || hasNewsNotShow)
        {
            redPointCtrl.Show(new RedPointData() { Type = RedPointType.Point});
        }
        else
        {
            redPointCtrl.Hide();
        }
    }

    public void OnNotify(ReadComplainEvent message)
    {
        RefreshRedPoint();
    }

    /// <summary>
    /// Only refreshes for the news red point events, which this button shows; others are ignored.
    /// </summary>
    public void OnNotify(RedPointRefreshEvent message)
    {
        if (message.redPointType == RedPointRefreshType.ReadNews)
        {
            RefreshRedPoint();
        }
    }

    public void OnClick()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null);

        SingletonPersistent<AdManager>.Instance.ShowInterstitalAds(AdDefine.GameInterstitialAdsPlace.Setting);
        Singleton<UIManager>.Instance.OpenPopWindow("setting/Prefabs/setting");
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_SETTING_OPEN);
    }
}
