/*
 * Tab controller for the referral activity that logs its tab and button clicks, builds the invite
 * link from the notice server URL, and opens the help popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivityReferralController : ActivityMainSubController
{
    public override void OnShow()
    {
        base.OnShow();
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_REFERRAL_CLICK_TAB);
    }

    private readonly string UrlBase = Config.GetServerURL(ServerURLType.NOTICE_SERVER_URL) +
                                      "/shares/invite01_{0}.html?referrer=refcode%3D";

    public void OnInvite()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_REFERRAL_CLICK_INVITE_BTN);
        // The {0} placeholder takes the current language name, and the player's share code is
        // appended at the end of the query.
        string url = string.Format(UrlBase + SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sCode,
            Singleton<LanguageManager>.Instance.CurrentLanguageName());
    }

    void OnInviteShareOver(int ret, string s)
    {
        int a = ret == 1 ? 1 : 0; //1: 分享成功, 0: 未成功
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_REFERRAL_SHARE_INVITE_OVER, a.ToString());
    }

    public void OnHelp()
    {
        Singleton<UIManager>.Instance.ShowSubPopWindow("event_center/Prefabs/invite_help");
    }
}
