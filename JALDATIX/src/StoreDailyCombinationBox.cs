/*
 * Shows one daily-shop row with two props and handles buying it. Init caches the shared StoreDaily
 * and its storage, then Refresh reads the prop ids (cpBox for the coin row, the dpBox pair at
 * m_Index for a diamond row) along with the remaining count and price. OnBuy charges coins or
 * discounted diamonds and builds the grant list from the same ids. It then raises the counter
 * through BuyBox and passes Refresh as the reward callback, so the row redraws afterwards. m_Props
 * is only set in RefreshProps, so OnBuy depends on Refresh having run, which Init does.
 */
using System;
using System.Collections.Generic;
using JALDATIX;
using SuperScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shop row showing two props: the coin-priced pair, or one diamond pair chosen by index.
/// </summary>
public class StoreDailyCombinationBox : LoopListViewItem2
{
    public GameObject CostNode;
    public GameObject CostCoinNode;
    public GameObject CostDiamondNode;
    public Text CostText;
    public GameObject PurchasedNode;
    public GameObject PurchasedText;
    public GameObject OffNode;
    public Text OffText;
    public Text LeftText;
    public GameObject LeftBg;
    public Image LeftProp;
    public Text LeftPropText;
    public Image RightProp;
    public GameObject InfoNode;

    private StoreDaily.StoreDailyBoxType m_BoxType;
    private StoreDaily m_StoreDaily;
    private StoreController m_StoreController;
    private StorageDailyStore m_Storage;
    /// <summary>
    /// Diamond pair index: pair i covers dpBox[2i] and dpBox[2i+1] and also picks the dp counter;
    /// it stays 0 for the coin row.
    /// </summary>
    private int m_Index;
    /// <summary>
    /// Filled by RefreshProps, and OnBuy reads the granted ids from it; it stays unset for any type
    /// other than the two prop boxes.
    /// </summary>
    private List<int> m_Props;

    public void Init(StoreDaily.StoreDailyBoxType boxType, StoreController storeController, int index = 0)
    {
        m_BoxType = boxType;
        m_StoreController = storeController;
        m_StoreDaily = Singleton<StoreManager>.Instance.GetStoreDaily();
        m_Storage = SingletonPersistent<StorageManager>.Instance.GetStorage().dailyStore;
        m_Index = index;
        Refresh();
    }

    public void Refresh()
    {
        RefreshProps();
        SetPurchaseState();
    }

    private void RefreshProps()
    {
        // Hidden first because only the async icon callback turns it back on, so a reused row does
        // not keep an old count label.
        LeftPropText.gameObject.SetActive(false);
        if (m_BoxType == StoreDaily.StoreDailyBoxType.CoinPropBox)
        {
            m_Props = m_Storage.cpBox;
            // Needs two entries; the coin row is only listed when cpBox is non-empty, and
            // RefreshCoinBox then always adds two ids.
            int id1 = m_Props[0];
            int id2 = m_Props[1];
            int num = 1;
            // Keeps the filler id 3 on the left with a count of 10; if it was already second, the
            // other pick moves right so both icons stay distinct.
            if (m_Props.Contains(3))
            {
                // E.g. cpBox {9,3}: id1 becomes 3 and equals id2, so id2 takes 9; with {3,9}
                // nothing needs swapping.
                id1 = 3;
                num = 10;
                if (id1 == id2)
                {
                    id2 = m_Props[0];
                }
            }
            SetPropIcon(id1, LeftProp, num);

            SetPropIcon(id2, RightProp);
        }
        else if (m_BoxType == StoreDaily.StoreDailyBoxType.DiamondPropBox)
        {
            m_Props = m_Storage.dpBox;
            // E.g. m_Index 2 reads dpBox[4] and dpBox[5]; the index must stay below the 3 or 4
            // pairs that were rolled.
            int id1 = m_Props[m_Index * 2];
            int id2 = m_Props[m_Index * 2 + 1];
            SetPropIcon(id1, LeftProp);
            SetPropIcon(id2, RightProp);
        }
    }

    /// <summary>
    /// Icon loads in an async atlas callback; the count label is always LeftPropText, so only the
    /// left image should get count above 1.
    /// </summary>
    private void SetPropIcon(int id, Image image, int count = 1)
    {
        ResourceManager.LoadCommonAtlas(
                (atlas)=>
                {
                    var props = TableManager.GetPropsByID(id);
                    if (props != null)
                    {
                        image.sprite = atlas.GetSprite(props.icon);
                    }

                    if (count > 1)
                    {
                        LeftPropText.gameObject.SetActive(true);
                        LeftPropText.text = count.ToString();
                    }
                });
    }

    private void SetPurchaseState()
    {
        // Config buyCount minus the stored counter; 0 switches the row to its purchased view.
        int count = m_StoreDaily.CanBuyCount(m_BoxType, m_Index);
        PurchasedNode.SetActive(count == 0);
        PurchasedText.SetActive(count == 0);
        LeftText.gameObject.SetActive(count > 0);
        LeftBg.gameObject.SetActive(count > 0);
        CostNode.SetActive(count > 0);
        // Currency icons depend only on the type; CostNode already hides both once the row is sold
        // out.
        CostCoinNode.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.CoinPropBox);
        CostDiamondNode.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.DiamondPropBox);
        // For a diamond row this is the undiscounted pair sum; the discount is applied below.
        int cost = m_StoreDaily.GetPrice(m_BoxType, m_Index);
        if (count > 0)
        {
            LeftText.text = string.Format(Localization.L(EnumTextKey.UI_dailydeals_left), count);
            CostText.text = cost.ToString();
        }

        // The discount badge only appears on diamond rows that can still be bought.
        OffNode.SetActive(m_BoxType == StoreDaily.StoreDailyBoxType.DiamondPropBox && count > 0);
        if (m_BoxType == StoreDaily.StoreDailyBoxType.DiamondPropBox)
        {
            // The cost is multiplied by dpOff/100, so a dpOff of 80 charges 80% of the base price.
            OffText.text = string.Format(Localization.L(EnumTextKey.UI_dailydeals_off), m_Storage.dpOff.ToString() + "%");
            // Shown price = floor(base * dpOff / 100); e.g. base 45 at 80 gives 36. The integer
            // division already floors.
            cost = Mathf.FloorToInt(cost * m_Storage.dpOff / 100);
            CostText.text = cost.ToString();
        }
    }

    public void OnInfo()
    {
        TipText.Create(TipType.Up, m_StoreDaily.GetBoxTip(m_BoxType), InfoNode.transform.position);
    }

    /// <summary>
    /// The discount must match the display; the purchase counter is only raised after the currency
    /// is actually taken.
    /// </summary>
    public void OnBuy()
    {
        bool buySuccess = false;
        // Coin rows are charged this base sum unchanged.
        int cost = m_StoreDaily.GetPrice(m_BoxType, m_Index);
        List<Props> list = new List<Props>();
        if (m_BoxType == StoreDaily.StoreDailyBoxType.CoinPropBox)
        {
            // Items are only granted when CostCoin reports that the coins were taken.
            if (Singleton<CoinManager>.Instance.CostCoin(cost, "buy_dailydeals"))
            {
                buySuccess = true;
                for (var i = 0; i < m_Props.Count; i++)
                {
                    int id = m_Props[i];
                    // The filler id 3 grants 10 to match the "10" shown on its icon; every other
                    // id grants 1.
                    Props p = new Props()
                    {
                        id = id,
                        amount = (id == 3) ? 10 : 1
                    };
                    list.Add(p);
                }
            }
            else
            {
                Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/diamond_exchange", (window) =>
                {
                    DiamondExchangeController w = window as DiamondExchangeController;
                    if (w != null)
                    {
                        var nessCoin = new Dictionary<int, int>();
                        // Shortfall passed to the exchange window, e.g. a cost of 500 with 320
                        // coins held gives 180.
                        nessCoin.Add((int)CurrencyType.COIN, cost - Singleton<CoinManager>.Instance.GetCoin());
                        // Passes OnBuy as the retry, so after converting the shortfall the
                        // purchase is attempted again.
                        w.SetData(nessCoin, Localization.L(EnumTextKey.UI_dress_nocoins_title), Localization.L(EnumTextKey.UI_dress_buycoins), OnBuy, "buy_dailydeals_extra",string.Empty, BuyFail);
                    }
                });
            }
        }
        else if (m_BoxType == StoreDaily.StoreDailyBoxType.DiamondPropBox)
        {
            // Same formula as the display, e.g. a base of 45 at dpOff 50 charges 22.
            cost = Mathf.FloorToInt(cost * m_Storage.dpOff / 100);
            if (Singleton<DiamondManager>.Instance.CostDiamond(cost, "buy_dailydeals", m_Storage.dpOff.ToString()))
            {
                buySuccess = true;
                for (int i = m_Index * 2; i <= (m_Index * 2 + 1); i++)
                {
                    int id = m_Props[i];
                    Props p = new Props()
                    {
                        id = id,
                        amount = 1
                    };
                    list.Add(p);
                }
            }
            else
            {
                // Without enough diamonds nothing is granted, and the controller is asked to open
                // table 0.
                m_StoreController.OnTableClick(0);
            }
        }

        if (buySuccess)
        {
            // The counter rises before the reward popup, whose Refresh callback then redraws the
            // new count or the sold-out state.
            m_StoreDaily.BuyBox(m_BoxType, m_Index);
            GameUtils.ShowReward(list, "buy_dailydeals", "", Refresh);
        }
    }

    public void BuyFail()
    {
        // Failure callback handed to the coin exchange window; it switches the store to the
        // Diamond table.
        m_StoreController.SelectTable(StoreTableType.Diamond);
    }
}
