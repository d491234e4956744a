/*
 * Shop popup for one avatar, opened with its integer id. It loads the avatar row, shows a timed
 * offer and, when the row allows it, a forever offer, and tracks which one is selected. On buy it
 * charges coin, diamond or coupon, adds the clothes and closes. A short balance stops the
 * purchase: missing coin opens an exchange popup whose callback retries OnBuy, while missing
 * diamond or coupon shows a message.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using static JALDATIX.Localization;


public class DressupShop : UISubPopWindow
{
  public DressupShopItem m_Product;
  public DressupShopItem m_ProductForever;
  public Image m_ImageIcon;
  public Text m_TextName;
  DressupShopItem _currentProduct;
  /// <summary>
  /// The setter deselects the old item before selecting the new one. Assigning the same item again
  /// does nothing.
  /// </summary>
  DressupShopItem CurrentProduct
  {
    get { return _currentProduct; }
    set
    {
      if (_currentProduct != value)
      {
        if (_currentProduct != null)
        {
          _currentProduct.Selected = false;
        }
        _currentProduct = value;
        if (_currentProduct != null)
        {
          _currentProduct.Selected = true;
        }
      }
    }
  }

  TableAvatar m_Table = null;

  protected override void OnOpened(System.Object arg)
  {
    base.OnOpened(arg);

    int id = (int)arg;
    m_Table = TableManager.GetAvatarByID(id);
    if (m_Table == null)
    {
      return;
    }

    m_TextName.text = L(m_Table.name);

    // Show is called with selected false, so every open clears the highlight on both items.
    m_Product.Show(m_Table.priceType, m_Table.price, m_Table.validity, false);

    if (m_Table.foreverPriceType == -2)
    {
      m_ProductForever.Hide();
    }
    else
    {
      m_ProductForever.Show(m_Table.foreverPriceType, m_Table.foreverPrice, -1, false);
    }

    // On a reopen the earlier selection is kept. The setter skips an unchanged value, so Selected
    // is set directly to restore the highlight that Show just cleared.
    if (CurrentProduct == null)
    {
      CurrentProduct = m_Product;
      Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_TRY_BUY, id.ToString());
    }
    else
    {
      CurrentProduct.Selected = true;
    }
  }

  public void OnSelected(bool isForever)
  {
    var targetProdut = isForever ? m_ProductForever : m_Product;

    // Only a real change of offer is logged. Clicking the offer that is already selected just
    // reassigns it.
    if (targetProdut != CurrentProduct)
    {
      Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_BUY_SELECT, m_Table.id.ToString(), isForever ? "1" : "0");
    }

    CurrentProduct = targetProdut;
  }

  public void OnBuy()
  {
    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

    if (CurrentProduct != null && m_Table != null)
    {
      Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_BUY, m_Table.id.ToString());

      // The forever offer uses foreverPriceType and foreverPrice, the timed one priceType and
      // price. A price type that matches no case charges nothing and still grants the clothes.
      bool isForever = CurrentProduct == m_ProductForever;
      int priceType = isForever ? m_Table.foreverPriceType : m_Table.priceType;
      int price = isForever ? m_Table.foreverPrice : m_Table.price;

      switch (priceType)
      {
        case EnumAvatarPriceType.Coin:
          if (Singleton<CoinManager>.Instance.GetCoin() < price)
          {
            Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/diamond_exchange", window =>
            {
              var _targetPop = window as DiamondExchangeController;
              if (_targetPop != null)
              {
                // Entry 2 holds the shortfall: a price of 500 with 320 coin gives 180.
                var coinDict = new Dictionary<int, int>
                {
                  [2] = price - Singleton<CoinManager>.Instance.GetCoin()
                };

                _targetPop.SetData(coinDict, L(EnumTextKey.UI_dress_nocoins_title), L(EnumTextKey.UI_dress_buycoins), () => OnBuy(), 
                  "buy_cloth_extra", m_Table.id.ToString(), null);
              }
            });

            return;
          }

          if (price > 0)
          {
            Singleton<CoinManager>.Instance.CostCoin(price, "buy_cloth", m_Table.id.ToString());
          }
          break;
        case EnumAvatarPriceType.Diamomd:
          if (Singleton<DiamondManager>.Instance.GetDiamond() < price)
          {
            GameUtils.PopWindowWhenGemNotEnough();
            return;
          }

          if (price > 0)
          {
            Singleton<DiamondManager>.Instance.CostDiamond(price, "buy_cloth", m_Table.id.ToString());
          }
          break;
        case EnumAvatarPriceType.Coupon:
          if (Singleton<CurrencyManager>.Instance.GetCoupon() < price)
          {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.common_tips_needcoupon, EnumTextKey.common_ok);
            return;
          }

          // A price of 0 passes the balance check and grants the item without a charge call.
          if (price > 0)
          {
            Singleton<CurrencyManager>.Instance.CostCoupon(price, "buy_cloth", false, m_Table.id.ToString());
          }
          break;
      }

      GameUtils.AddNewClothes(m_Table, isForever, m_ImageIcon.sprite);
    }

    // Reached after a purchase, or when no product or row is set. The early returns on a short
    // balance leave the popup open.
    OnBtnClose();
  }
}
