/*
 * Pop-up that shows an avatar picture with a rating line. On share it captures a share layout and
 * saves it as a JPEG through WWWCache.
 */
using UnityEngine;
using UnityEngine.UI;

public class DressupShareController : UISubPopWindow
{
    public RawImage m_ImageGraphic;
    public RawImage m_ImageGraphicShare;
    public RectTransform m_ShareTransform;
    public Text m_TextRating;

    protected override void OnOpened(object arg)
    {
        // If the argument is not a Texture2D, both images get no texture.
        var texture = arg as Texture2D;
        m_ImageGraphic.texture = texture;
        m_ImageGraphicShare.texture = texture;
        m_TextRating.text = string.Format(JALDATIX.Localization.L(EnumTextKey.UI_sharepane_rating), Singleton<Globals>.Instance.V.ratingNum);
    }

    public void OnShare()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_AVATAR_BEGIN, "", "", "");
        m_ShareTransform.gameObject.SetActive(true);
        var shareLink = Singleton<Globals>.Instance.V.shareAvatarLink;
        // The share layout is active only while the capture runs, and the window closes before the
        // image is saved under a fixed name.
        ScreenShotUtility.GetScreenShotEx(m_ShareTransform, tex =>
        {
            m_ShareTransform.gameObject.SetActive(false);
            OnBtnClose();
            Singleton<WWWCache>.Instance.SaveToCache("share_avatar.png", tex.EncodeToJPG());
        });
    }

    void ShareOver(int ret, string info)
    {
        // Any result other than 1 is logged as 0.
        int ret1 = ret == 1 ? 1 : 0;
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_AVATAR_OVER, ret1.ToString(), "", "");
    }

}
