/*
 * One price option in the dress-up shop. Show turns on only the currency icon whose index equals
 * priceType, writes the price and a duration text, and sets the highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using static JALDATIX.Localization;

public class DressupShopItem : MonoBehaviour
{
  public GameObject m_SelectedObject;

  [Header("0:coin,1:diamond:2:coupon")]
  public GameObject[] m_PriceTypes;

  public Text m_TextPrice;
  public Text m_TextDuration;

  public bool Selected
  {
    get { return m_SelectedObject.activeSelf; }
    set { m_SelectedObject.SetActive(value); }
  }

  public void Show(int priceType, int price, int durationDays, bool selected)
  {
    for (int i = 0; i < m_PriceTypes.Length; i++)
    {
      m_PriceTypes[i].SetActive(i == priceType);
    }

    m_TextPrice.text = price.ToString();

    // -1 shows the unlimited text; any other value fills the validity format, so 7 goes into its
    // days slot.
    if (durationDays == -1)
    {
      m_TextDuration.text = L(EnumTextKey.UI_dress_unlimited);
    }
    else
    {
      m_TextDuration.text = string.Format(L(EnumTextKey.UI_dress_validity_max), durationDays);
    }

    Selected = selected;
  }

  public void Hide()
  {
    gameObject.SetActive(false);
  }
}
