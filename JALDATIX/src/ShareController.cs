/*
 * Share popup: it picks a random picture and its share link, shows the current level and rating,
 * and marks the daily share reward. OnShare shows the hidden share layout only long enough to
 * capture it as a screenshot, then closes the popup and caches the picture as share.png.
 */
using JALDATIX;
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;

public class ShareController : UIPopWindow
{
    public GameObject m_DisplayObject;
    public RectTransform m_ShareTransform;
    public Text m_DisplayDesc;
    public Text m_ShareDesc;
    public Text m_ShareReward;
    public Text m_RateNum;
    public Image m_ShareImage;
    public Image m_DisplayImage;
    public GameObject m_RewardObject;
    public Sprite[] m_ShareSprites;
    string m_ShareLink;

    void Start()
    {
        Init();
    }

    void Init()
    {
        // One random index picks the same sprite for both images and is reused for the link.
        int index = UnityEngine.Random.Range(0, m_ShareSprites.Length);
        m_ShareImage.sprite = m_ShareSprites[index];
        m_DisplayImage.sprite = m_ShareSprites[index];
        var links = Singleton<Globals>.Instance.V.shareLinks;
        // Clamped because there may be fewer links than sprites: with 5 sprites and 3 links, index
        // 4 uses link 2.
        index = Mathf.Min(index, links.Length - 1);
        m_ShareLink = links[index];
        m_RateNum.text = string.Format(JALDATIX.Localization.L(EnumTextKey.UI_sharepane_rating), Singleton<Globals>.Instance.V.ratingNum);
        
        string sharestr = "";
        Storage sto = SingletonPersistent<StorageManager>.Instance.GetStorage();
        if (null != sto && null != sto.mapProxy)
        {
            // The level label defaults to the last level id and is replaced by its first stage's
            // display text when level data exists. With no storage or map data the description
            // stays empty.
            string display = sto.mapProxy.lastLv.ToString();
            var levelData = Singleton<MainDataManager>.Instance.GetLevelDataById(sto.mapProxy.lastLv);
            if (null != levelData && null != levelData.stages && levelData.stages.Count > 0)
            {
                display = levelData.stages[0].display;
            }
            sharestr = string.Format(JALDATIX.Localization.L(EnumTextKey.UI_sharepanel_desc), display);
        }
        m_DisplayDesc.text = sharestr;
        m_ShareDesc.text = sharestr;
        m_DisplayObject.SetActive(true);
        m_ShareTransform.gameObject.SetActive(false);

        int shareCoinsNum = Singleton<Globals>.Instance.V.sharecoinsNum;
        m_ShareReward.text = shareCoinsNum.ToString();

        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        // The reward badge is shown unless the last share time falls on the same day as the
        // current local stable time.
        if (storage != null && storage.fbbind != null)
        {
            int now_time = NewTimeUtils.GetLocalStableTime();
            m_RewardObject.SetActive(!Utils.IsSameDay(storage.fbbind.shareTime, now_time));
        }
    }

    public void OnShare()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_SETTING_BEGIN);
        if (m_ShareSprites != null && m_ShareSprites.Length > 0)
        {
            m_ShareTransform.gameObject.SetActive(true);
            ScreenShotUtility.GetScreenShotEx(m_ShareTransform, (Texture2D tex)=>
            {
                m_ShareTransform.gameObject.SetActive(false);
                OnBtnClose();
                Singleton<WWWCache>.Instance.SaveToCache("share.png", tex.EncodeToJPG(), false);
            });
        }
    }

    /// <summary>
    /// Logs the share outcome as 1 when ret is 1 and as 0 for any other value.
    /// </summary>
    void ShareOver(int ret, string info)
    {
        int bSuccess = ret == 1 ? 1: 0;
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_SETTING_OVER, bSuccess.ToString());
    }
}
