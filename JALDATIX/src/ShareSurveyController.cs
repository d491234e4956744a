/*
 * Popup that logs the survey share start, fills the rating text and moves the given transform
 * under shareParent. It then captures m_ShareTransform, and in the callback it destroys itself and
 * caches the JPG bytes as "share_survey.png". ShareOver logs "1" only when ret is 1.
 */
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;

public class ShareSurveyController : UIPopWindow
{
    public RectTransform m_ShareTransform;
    public Transform shareParent;
    public Text m_RatingText;

    private void Start()
    {
    }

    public void Share(Transform shareTrans)
    {
        LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_SURVEY_BEGIN);

        m_RatingText.text = string.Format(EnumTextKey.UI_sharepane_rating.L(), Globals.Instance.V.ratingNum);

        // If either transform is null, the move is skipped and the capture still runs.
        if (null != shareTrans && null != shareParent)
        {
            shareTrans.SetParent(shareParent);
            shareTrans.Reset();
        }
        
        var slogan = Globals.Instance.V.shareSurveyLink;

        ScreenShotUtility.GetScreenShotEx(m_ShareTransform, tex =>
        {
            if (null != gameObject)
            {
                Destroy(gameObject);
            }
            WWWCache.Instance.SaveToCache("share_survey.png", tex.EncodeToJPG());
        });
    }

    private void ShareOver(int ret, string info)
    {
        var status = ret == 1 ? 1 : 0;
        LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_SURVEY_OVER, status.ToString());
    }
}
