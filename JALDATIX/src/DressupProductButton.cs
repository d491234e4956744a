/*
 * Price-or-use button on a product cell. SetPrice shows one currency icon and the amount; SetOwned
 * hides both and shows a use or put-off label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DressupProductButton : MonoBehaviour 
{
    [Header("0:coin,1:diamond:2:coupon")]
    public GameObject[] m_PriceTypes;

    public Text m_TextAmount;

    public Text m_TextUse;

    public void SetPrice(int amount, int priceType)
    {
        for (int i = 0; i < m_PriceTypes.Length; i++)
        {
            // Only the icon at index priceType shows, and a value outside the array hides them
            // all.
            m_PriceTypes[i].SetActive(i == priceType);
        }
        m_TextAmount.text = amount.ToString();
        m_TextAmount.gameObject.SetActive(true);
        m_TextUse.gameObject.SetActive(false);
    }

    public void SetOwned(bool isWearing)
    {
        for(int i=0;i<m_PriceTypes.Length;i++)
        {
            m_PriceTypes[i].SetActive(false);
        }
        m_TextAmount.gameObject.SetActive(false);
        m_TextUse.gameObject.SetActive(true);
        // Worn items get the put-off text; all others get the use text.
        if(isWearing)
        {
            m_TextUse.text = JALDATIX.Localization.L(EnumTextKey.UI_dress_putoff);
        }
        else
        {
            m_TextUse.text = JALDATIX.Localization.L(EnumTextKey.ui_more_use_text);
        }
    }
}
