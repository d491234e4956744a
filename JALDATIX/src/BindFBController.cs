/*
 * Popup offering a Facebook bind. Start shows the gem and energy reward amounts from global
 * config, and OnConnect, when the online check passes, switches to the login scene and starts a
 * social bind login state for Facebook.
 */
using UnityEngine;
using UnityEngine.UI;

public class BindFBController : UIPopWindow 
{
    public Text gemLabel;
    public Text energyLabel;

    void Start()
    {
        gemLabel.text = GameUtils.GetPropsCountShowStyle(1, Singleton<Globals>.Instance.V.fbbindReward);
        energyLabel.text = GameUtils.GetPropsCountShowStyle(5, Singleton<Globals>.Instance.V.fbbindReward2);
     }

    public void OnConnect()
    {
        // If the check fails, nothing else happens.
        if(!Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, true))
            return;

        SingletonPersistent<AdManager>.Instance.SetAdBackground(); 
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, LoginLoader.PreLoad, () =>
            {
                Singleton<UIManager>.Instance.ShowIndicator();
                Singleton<LoginManager>.Instance.ChangeState(new SocialBindLoginState(Social.SocialPlatformType.Facebook));
            }, true);

        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        SingletonPersistent<SoundManager>.Instance.StopMusic(true);
    }
}
