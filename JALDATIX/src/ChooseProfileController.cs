/*
 * Shows a popup that lets the player choose between the local save (left item) and the server save
 * (right item), and reports the choice through OnCallBack. OnOpened fills both items from the
 * Profile argument. Each choose handler logs the click, plays the button sound, closes the popup
 * and then raises the event: true means local, false means server. Closing the popup counts as
 * choosing local.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseProfileController : UIPopWindow
{
    /// <summary>
    /// The parameter defaults to false, so invoking it without an argument reports the server
    /// choice.
    /// </summary>
    public delegate void ChooseCallBack(bool isChooseLocal = false);

    /// <summary>
    /// The argument passed to OnOpened; localStorage fills the left item and severStorage fills the
    /// right item.
    /// </summary>
    public class Profile
    {
        public Storage localStorage;
        public Storage severStorage;
    }

    public GameObject m_TipText;
    public ChooseProfileItem m_Left;
    public ChooseProfileItem m_Right;
    public event ChooseCallBack OnCallBack;
    private Profile m_ProfileData;

    /// <summary>
    /// If nothing has subscribed, the choice is dropped silently.
    /// </summary>
    public void CallBack(bool isChooseLocal)
    {
        if (OnCallBack != null)
        {
            OnCallBack(isChooseLocal);
        }
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // Hides the busy indicator, which the login flow may still be showing.
        Singleton<UIManager>.Instance.HideIndicator();

        if (arg != null)
        {
            m_ProfileData = arg as Profile;

            var localStorage = m_ProfileData.localStorage;

            var severStorage = m_ProfileData.severStorage;
          
            m_Left.SetData(localStorage);


            m_Right.SetData(severStorage);
        }
    }
  
    public void OnLocalProfileChoose()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHOOSE_PROFILE, "local");
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // The popup closes before the callback runs, so subscribers act after it is gone.
        Singleton<UIManager>.Instance.ClosePopWindow(this);
        CallBack(true);
   

    }

    public void OnServerProfileChoose()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHOOSE_PROFILE, "remote");
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<UIManager>.Instance.ClosePopWindow(this);
        CallBack(false);
     
    }

    protected override void OnBtnClose()
    {
        // The close button counts as choosing the local profile.
        OnLocalProfileChoose();
    }
}
