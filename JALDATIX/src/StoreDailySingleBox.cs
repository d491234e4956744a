/*
 * One store cell for the free, free-ad or coin box. Init stores the box type and the shared
 * StoreDaily, and Refresh switches the artwork and purchase-state nodes from CanBuyCount. OnBuy
 * grants a random reward pack, records the purchase through BuyBox, and passes Refresh as the
 * reward window's callback.
 */
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

public class StoreDailySingleBox : LoopListViewItem2
{
    public GameObject FreeBox;
    public GameObject CoinBox;
    public GameObject DiamondBox;
    public GameObject CostNode;
    public GameObject CostCoinNode;
    public GameObject CostDiamondNode;
    public Text CostText;
    public GameObject FreeNode;
    public GameObject PurchasedNode;
    public GameObject FreeAdNode;
    public Text PurchasedText;
    public Text LeftText;
    public GameObject LeftBg;
    public GameObject InfoNode;

    private StoreDaily.StoreDailyBoxType m_BoxType;
    private StoreDaily m_StoreDaily;
    private StoreController m_StoreController;

    public void Init(StoreDaily.StoreDailyBoxType boxType, StoreController storeController)
    {
        m_BoxType = boxType;
        m_StoreController = storeController;
        m_StoreDaily = Singleton<StoreManager>.Instance.GetStoreDaily();
        Refresh();
    }

    public void Refresh()
    {
        SetBoxType();
        SetPurchaseState();
    }

    private void SetBoxType()
    {
        // The free-ad box reuses the free box artwork.
        FreeBox.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.FreeBox || m_BoxType == StoreDaily.StoreDailyBoxType.FreeAdBox);
        CoinBox.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.CoinBox);
    }

    private void SetPurchaseState()
    {
        int count = m_StoreDaily.CanBuyCount(m_BoxType);
        // A count of 0 shows the purchased state, labelled sold out for the coin box and claimed
        // for the others.
        PurchasedNode.SetActive(count == 0);
        PurchasedText.gameObject.SetActive(count == 0);
        LeftText.gameObject.SetActive(count > 0);
        LeftBg.gameObject.SetActive(count > 0);
        CostNode.SetActive(m_BoxType != StoreDaily.StoreDailyBoxType.FreeBox && m_BoxType != StoreDaily.StoreDailyBoxType.FreeAdBox && count > 0);
        FreeNode.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.FreeBox && count > 0);
        FreeAdNode.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.FreeAdBox && count > 0);
        PurchasedText.text = Localization.L(m_BoxType == StoreDaily.StoreDailyBoxType.CoinBox ? EnumTextKey.UI_dailydeals_soldout : EnumTextKey.common_clamed);
        CostDiamondNode.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.CoinBox);
        // The coin cost node is always hidden; only the coin box shows a price, in diamonds.
        CostCoinNode.SetActive(false);
        if (count > 0)
        {
            LeftText.text = string.Format(Localization.L(EnumTextKey.UI_dailydeals_left), count);
            // The free-ad box also gets a price text, 0 from GetPrice, but its CostNode is hidden.
            if (m_BoxType != StoreDaily.StoreDailyBoxType.FreeBox)
            {
                CostText.text = m_StoreDaily.GetPrice(m_BoxType).ToString();
            }
        }
    }

    public void OnInfo()
    {
        TipText.Create(TipType.Up, m_StoreDaily.GetBoxTip(m_BoxType), InfoNode.transform.position);
    }

    public void OnBuy()
    {
        TableDailyStore config = m_StoreDaily.GetStoreDailyBox(m_BoxType);
        bool buySuccess = false;
        if (m_BoxType == StoreDaily.StoreDailyBoxType.FreeBox)
        {
            buySuccess = true;
            Singleton<UIManager>.Instance.ShowBoxRewardMsgBox(GameUtils.RandomRewardPack(config.rewardPackId), "free_dailybox", UIShowBoxRewards.UIShowBoxType.FreeBox, Refresh);
        }
        else if (m_BoxType == StoreDaily.StoreDailyBoxType.FreeAdBox)
        {
            if (SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.DailyFreeBox))
            {
                // The ad path records its purchase inside the ad callback rather than through
                // buySuccess, so the box counts only once that callback runs.
                SingletonPersistent<AdManager>.Instance.ShowRewardAds(AdDefine.GameRewardVideoAdsPlace.DailyFreeBox, (rewardId) =>
                {
                    TableDailyStore singleConfig = m_StoreDaily.GetStoreDailyBox(m_BoxType);
                    Singleton<UIManager>.Instance.ShowBoxRewardMsgBox(GameUtils.RandomRewardPack(singleConfig.rewardPackId), "freeAd_dailybox", UIShowBoxRewards.UIShowBoxType.FreeBox, Refresh);
                    m_StoreDaily.BuyBox(m_BoxType);
                });
            }
            else
            {
                Singleton<UIManager>.Instance.ShowMsgBox(Localization.L(EnumTextKey.ui_energyadsprepare), Localization.L(EnumTextKey.common_ok), null, true, true);
            }
        }
        else if (m_BoxType == StoreDaily.StoreDailyBoxType.CoinBox)
        {
            if (Singleton<DiamondManager>.Instance.CostDiamond(config.costDiamond, "buy_dailydeals"))
            {
                buySuccess = true;
                Singleton<UIManager>.Instance.ShowBoxRewardMsgBox(GameUtils.RandomRewardPack(config.rewardPackId), "buy_dailydeals", UIShowBoxRewards.UIShowBoxType.CoinBox, Refresh);
            }
            else
            {
                // When CostDiamond fails, no purchase is recorded and the store switches to table
                // 0.
                m_StoreController.OnTableClick(0);
            }
        }
        if (buySuccess)
        {
            m_StoreDaily.BuyBox(m_BoxType);
            // After the free claim, the cell turns itself into the free-ad box and the shared list
            // is rebuilt. The daily tab's red point is refreshed because the free count changed.
            if (m_BoxType == StoreDaily.StoreDailyBoxType.FreeBox)
            {
                m_StoreController.DailyTable.RefreshRedPoint();
                m_BoxType = StoreDaily.StoreDailyBoxType.FreeAdBox;
                m_StoreDaily.RefreshDailyBoxsList();
            }
        }
    }
}
