/*
 * Popup that fills the rating text, places the caller's content (a reparented transform or a
 * texture), logs the start click and takes a screenshot of m_ShareTransform. Both public Share
 * overloads prepare the content and then run the private Share. That method stores the finish
 * click for ShareOver, and in the capture callback it destroys the popup and caches the image as
 * JPG bytes.
 */
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;

public class ShareDialogController : UIPopWindow
{
    public RectTransform m_ShareTransform;
    public Transform shareParent;
    public Text m_RatingText;
    public RawImage rawImage;
    
    public void Share(Transform shareTrans, UIClick uiClickShareBegin, UIClick uiClickShareOver, string shareLink, EnumTextKey slogan)
    {
        if (null != shareTrans && null != shareParent)
        {
            shareTrans.SetParent(shareParent);
            shareTrans.Reset();    
        }
        
        Share(uiClickShareBegin, uiClickShareOver, shareLink, slogan);
    }
    
    public void Share(Texture2D texture, UIClick uiClickShareBegin, UIClick uiClickShareOver, string shareLink, EnumTextKey slogan)
    {
        rawImage.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        rawImage.texture = texture;
        Share(uiClickShareBegin, uiClickShareOver, shareLink, slogan);
    }
    
    private UIClick _uiclickShareOver;
    
    private void Share(UIClick uiClickShareBegin, UIClick uiClickShareOver, string shareLink, EnumTextKey slogan)
    {
        m_RatingText.text = string.Format(EnumTextKey.UI_sharepane_rating.L(), Globals.Instance.V.ratingNum);
        _uiclickShareOver = uiClickShareOver;
        
        LogMan.Instance.UIClickRecord(uiClickShareBegin);
        m_ShareTransform.gameObject.SetActive(true);

        ScreenShotUtility.GetScreenShotEx(m_ShareTransform, tex =>
        {
            // Unity's null check is false for an object that is already destroyed, so Destroy is
            // skipped then; Destroy is deferred, so the save below still runs.
            if (null != gameObject)
            {
                Destroy(gameObject);
            }
            WWWCache.Instance.SaveToCache("share.png", tex.EncodeToJPG());
        });    
    }
    
  
    private void ShareOver(int ret, string info)
    {
        // Any ret other than 1, such as 0 or -1, is logged as "0".
        int status = ret == 1 ? 1 : 0;
        LogMan.Instance.UIClickRecord(_uiclickShareOver, status.ToString());
    }
}
