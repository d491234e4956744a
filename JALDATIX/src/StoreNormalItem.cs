/*
 * A single-offer row that shows up to two offers, in a top slot and a bottom slot. Given two
 * products it fills both. Given one, the bottom slot turns into a "more" button that asks the
 * StoreController to switch to the diamond second page. Each slot sends its click back to this
 * row, which owns the purchase logic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

public class StoreNormalItem : StoreItem
{
    public StoreNormalSubItem SubTopItems;
    public StoreNormalSubItem SubBottomItems;

    public override void Refresh(List<TableShop> products, int index, 
        StoreController  storeController = null, bool playNormal = false)
    {
        base.Refresh( products, index, storeController, playNormal );

        // Any count other than two fills only the top slot, so products needs at least one entry.
        if (products.Count == 2)
        {
            SubTopItems.Refresh(products[0], this);
            SubBottomItems.Refresh(products[1], this);
        }
        else
        {
            SubTopItems.Refresh(products[0], this);
            SubBottomItems.Refresh(null, this);
        }
    }

    public void ChangeToDiamondSecondPage()
    {
        if (m_StoreController != null)
        {
            m_StoreController.ChangeToDiamondSecondPage();
        }
    }
}


public class StoreNormalSubItem : MonoBehaviour
{    
    public GameObject DiamondNode;
    public Image IconImage;
    public GameObject DiscountNode;
    public Text DiscountText;
    public Text PriceText;
    public Text AmountText;

    public GameObject MoreNode;

    private TableShop m_Product;
    private StoreNormalItem m_NormalItem;

    public void Refresh(TableShop product,StoreNormalItem normalItem)
    {
        m_NormalItem = normalItem;
        // A null product keeps the previous m_Product and only swaps DiamondNode for MoreNode.
        if (product != null)
        {
            m_Product = product;
            DiscountNode.SetActive(m_Product.discount > 0);
            if (m_Product.discount > 0)
            {
                DiscountText.text = string.Format(JALDATIX.Localization.L("ui_store_discount"), m_Product.discount);
            }
            
            PriceText.text = m_NormalItem.GetPrice(m_Product);
            // "N0" groups thousands and drops decimals, so 12000 shows as "12,000" under an
            // English culture.
            AmountText.text = m_Product.amount.ToString("N0");
            IconImage.sprite = normalItem.GetSprite(m_Product.icon);
        }
        
        DiamondNode.SetActive(product != null);
        MoreNode.SetActive(product == null);
    }

    public void OnProductClicked()
    {
        m_NormalItem.OnProductClicked(m_Product);
    }

    public void OnMoreClick()
    {
        m_NormalItem.ChangeToDiamondSecondPage();
    }
}
