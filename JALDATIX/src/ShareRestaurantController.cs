/*
 * Popup that logs the restaurant share start, fills the rating text and moves the given restaurant
 * under m_Restaurant. It then captures m_ShareTransform, and in the callback it destroys itself
 * and caches the JPG bytes as "share_restaurant.png". ShareOver logs "1" only when ret is 1.
 */
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;

public class ShareRestaurantController : UIPopWindow
{
    public RectTransform m_ShareTransform;
    public Transform m_Restaurant;
    public Text m_RatingText;

    private void Start()
    {
    }

    public void Share(Transform restaurant)
    {
        LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_RESTAURANT_BEGIN);

        m_RatingText.text = string.Format(EnumTextKey.UI_sharepane_rating.L(), Globals.Instance.V.ratingNum);

        // If either transform is null, the move is skipped and the capture still runs.
        if (null != restaurant && null != m_Restaurant)
        {
            restaurant.SetParent(m_Restaurant);
            restaurant.Reset();
        }

        var slogan = Globals.Instance.V.shareRestaurantLink;

        ScreenShotUtility.GetScreenShotEx(m_ShareTransform, tex =>
        {
            if (null != gameObject)
            {
                Destroy(gameObject);
            }

            WWWCache.Instance.SaveToCache("share_restaurant.png", tex.EncodeToJPG());
        });
    }

    private void ShareOver(int ret, string info)
    {
        var status = ret == 1 ? 1 : 0;
        LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_SHARE_RESTAURANT_OVER, status.ToString());
    }
}
