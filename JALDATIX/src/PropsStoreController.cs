/*
 * Sells one prop as a popup, at the price and amount passed in, paid with coins or diamonds.
 * OnOpened takes a PropsStorePara, resets the purchase flags and fills the view through SetData.
 * OnBuy deducts the currency, grants the props and shows a reward box whose confirm action reports
 * the result and closes the popup. OnHideBack reports the result when the popup hides another way.
 * The three flags decide whether a purchase can repeat and whether the callback still needs to
 * fire.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PropsStoreController : UISubPopWindow
{
    public UnityEngine.U2D.SpriteAtlas m_PropsAtlas;
    public GameObject m_CoinObject;
    public GameObject m_DiamondObject;
    public Image m_IconImage;
    public Text m_PriceText;
    public Text m_NumText;
    public Text m_DescText;
    public Text m_TitleText;
    public GameObject diamondBar;
    public GameObject coinBar;
    public GameObject m_Effect;
    /// <summary>
    /// Supplies the shown price and amount and the result callback; the table row only supplies the
    /// currency type, texts and icon.
    /// </summary>
    public PropsStorePara m_Para;
    TableProps table;
    /// <summary>
    /// Set once a purchase succeeds; it blocks a second OnBuy and the close button until the popup
    /// is closed.
    /// </summary>
    bool m_IsBuyed;
    /// <summary>
    /// True while the diamond-shortage window is open, so hiding this popup meanwhile does not
    /// report a result.
    /// </summary>
    bool m_IsPopStore;
    /// <summary>
    /// Marks that the reward box already delivered the callback, so OnHideBack does not deliver it
    /// twice.
    /// </summary>
    bool m_IsCallBackSent;
    /// <summary>
    /// priceType 0 shows the coin widgets and 1 shows the diamond widgets; any other value hides
    /// both.
    /// </summary>
    void SetData(TableProps tp)
    {
        table = tp;
        m_CoinObject.SetActive(table.priceType == 0);
        coinBar.SetActive(table.priceType == 0);
        diamondBar.SetActive(table.priceType == 1);
        m_DiamondObject.SetActive(table.priceType == 1);
        m_PriceText.text = m_Para.m_Price.ToString();
        m_NumText.text = "X" + m_Para.m_Amount;
        m_DescText.text = LanguageManager.Instance.GetStringByKey(table.description);
        if (m_TitleText != null)
        {
            // The name key is used when the caller asks for it or when the row has no title key.
            if (m_Para.m_TitleUseName || string.IsNullOrEmpty(table.title))
            {
                m_TitleText.text = LanguageManager.Instance.GetStringByKey(table.name);
            }
            else
            {
                m_TitleText.text = LanguageManager.Instance.GetStringByKey(table.title);
            }
        }
        // Without an atlas the icon keeps whatever sprite it already had.
        if (m_PropsAtlas != null)
        {
            m_IconImage.sprite = m_PropsAtlas.GetSprite(table.icon);
        }
    }

    protected override void OnOpened(System.Object arg)
    {
        base.OnOpened(arg);
        // The flags are reset on every open so a result from an earlier showing cannot block
        // buying or suppress this showing's callback.
        m_IsPopStore = false;
        m_IsBuyed = false;
        m_IsCallBackSent = false;
        int index = -1;

        if (arg == null)
        {
            Debug.LogError("Error: invalid arg. Props NOT found.");
            return;
        }
        // arg is expected to be a PropsStorePara; its m_prop is the row that gets displayed and
        // bought.
        m_Para = arg as PropsStorePara;
        table = m_Para.m_prop;
        if (table == null)
        {
            Debug.LogFormat("Error: invalid arg {0}. Props NOT found.", index);
            return;
        }
        SetData(table);
    }

    public void OnBuy()
    {
        // Repeated taps after a successful purchase are ignored.
        if (m_IsBuyed)
        {
            return;
        }
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        if (table.priceType == 0)
        {
            if (!CoinManager.Instance.CostCoin(m_Para.m_Price, "buy_one_item", table.id.ToString()))
            {
                // A failed coin payment only shows a message; the popup stays open so the player
                // can retry.
                UIManager.Instance.ShowMsgBoxByKey(EnumTextKey.common_tips_needcoin,  EnumTextKey.common_ok);
                return;
            }
        }
        else if (table.priceType == 1)
        {
            if (!DiamondManager.Instance.CostDiamond(m_Para.m_Price, "buy_one_item", table.id.ToString()))
            {
                // The flag is cleared again by the shortage window's callback, which re-enables
                // callback delivery in OnHideBack.
                m_IsPopStore = true;
                GameUtils.PopWindowWhenGemNotEnough(()=>
                {
                    m_IsPopStore = false;
                });
                return;
            }
        }
        else
        {
            Debug.LogError("Invalid Currency Type. props id = " + table.id);
            return;
        }

        // The props are granted only after the deduction above succeeded.
        CurrencyManager.Instance.IncProps(table.id, m_Para.m_Amount,"buy_one_item");
        // The flag is set before the reward box opens, so the close button and OnBuy are inert
        // while it is shown.
        m_IsBuyed = true;
        string stringTips = "";
        if (!string.IsNullOrEmpty(table.description))
        {
            stringTips = LanguageManager.Instance.GetStringByKey(table.description);
        }
        System.Collections.Generic.List<Props> propsList = new System.Collections.Generic.List<Props>();
        Props newprops = new Props();
        newprops.id = table.id;
        newprops.amount = m_Para.m_Amount;
        propsList.Add(newprops);
        UIManager.Instance.ShowTextureMsgBox(propsList, stringTips,
        ()=> {
            if (m_Para != null && m_Para.m_CallBack != null)
            {
                // The callback fires here with true. OnHideBack does not fire it again when Close
                // hides the popup.
                m_Para.m_CallBack(m_IsBuyed);
                m_IsCallBackSent = true;
            }
            Close();
        
        });
    }

    protected override void OnBtnClose()
    {
        // After a purchase the popup closes only through the reward box's confirm action.
        if (m_IsBuyed)
        {
            return;
        }
        base.OnBtnClose();
    }

    public override void OnHideBack()
    {
        base.OnHideBack();
        m_Effect.SetActive(false);
        // When the player closes the popup without buying, this reports false to the caller.
        if (m_Para != null && m_Para.m_CallBack != null && !m_IsPopStore && !m_IsCallBackSent)
        {
            m_Para.m_CallBack(m_IsBuyed);
        }
    }
    public class PropsStorePara
    {
        public System.Action<bool> m_CallBack;
        public TableProps m_prop;
        public int m_Price;
        public int m_Amount;
        /// <summary>
        /// Carries everything the popup needs: the row to sell, price, amount, title mode and an
        /// optional callback that receives whether the purchase happened.
        /// </summary>
        public bool m_TitleUseName;//是否使用名称作为标题
    }
}
