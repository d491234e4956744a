/*
 * Fills one chat bubble from a support message: its text, its timestamp and an avatar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ContactUsItemController : MonoBehaviour
{
    public Text m_TimeText;
    public Text m_MsgText;
    public Image m_Icon;

    /// <summary>
    /// type:0 User   1:G
    /// </summary>
    /// <param name="msg"></param>
    public void Show(ComplainMsg msg)
    {
        string msgContent = "";
        // User messages (sourceType 0) show user_message; any other type shows reply_message.
        if (msg.sourceType == 0)
        {
            msgContent = msg.user_message;
        }
        else
        {
            msgContent = msg.reply_message;
        }

        m_MsgText.text = msgContent;

        string time = msg._serverDate;
        // Keeps only the text before the first '.', so any fractional part of the server time is
        // dropped. A string with no '.' is kept whole.
        time  = time.Split('.')[0];

        m_TimeText.text = time;

        // An attached SizeFitterText, if any, gets the same text.
        SizeFitterText sizeFitterText = GetComponent<SizeFitterText>();
        if (sizeFitterText != null)
        {
            sizeFitterText.SetText(msgContent);
        }

        // icon
        var basic = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        // The avatar is fetched by the locally stored Facebook id, not by anything in the message.
        // The callback skips destroyed bubbles, null sprites and replies whose tag is not that id.
        if (m_Icon != null && !string.IsNullOrEmpty(basic.fbId))
        {
            Rect rect = m_Icon.gameObject.GetComponent<RectTransform>().rect;
            var width = Mathf.CeilToInt(rect.width);
            var height = Mathf.CeilToInt(rect.height);
            string cacheTag = "";
            Singleton<WWWCache>.Instance.LoadAsync(cacheTag, basic.fbId, (tag, imageSprite) =>
            {
                if (this != null &&
                    this.gameObject != null &&
                    imageSprite != null &&
                    tag == basic.fbId)
                {
                    m_Icon.sprite = imageSprite;
                }
            }, true, 24);
        }
    }
}
