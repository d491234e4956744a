/*
 * A package row and its reward badges. Refresh shows the first product's name, price, deal tags
 * and icon, then rebuilds the badges from the package's reward table entry. Diamond and coin
 * rewards set the row's main amount text. Every other reward gets a badge cloned from the
 * BoostItem template, and its icon is filled in once the common atlas loads. StorePackageBoost
 * formats each badge's count as a duration, a remaining time or a multiplier, depending on the
 * prop id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

public class StorePackageItem : StoreItem
{
    public Image IconImage;
    public Text NameText;
    public Text PriceText;
    public GameObject BestNode;
    public GameObject PopNode;
    public GameObject BoostGrid;
    public StorePackageBoost BoostItem;
    public Text AmountText;
    public Image RewardIcon;


    /// <summary>
    /// m_product:当前显示的钻石商城的钻石套餐
    /// best_deal 1:最好的 2：热门推荐
    /// </summary>
    private TableShop m_Product;

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="products"></param>
    /// <param name="index"></param>
    public override void Refresh(List<TableShop> products, int index, 
        StoreController storeController = null, bool playNormal = false)
    {
        base.Refresh(products, index, storeController, playNormal);
                
        // An empty list leaves the widgets and m_Product as they were.
        if (products.Count > 0)
        {
            m_Product = products[0];
            NameText.text = JALDATIX.Localization.L(m_Product.name);
            PriceText.text = GetPrice(m_Product);
            // best_deal 1 shows the best tag, 2 shows the popular tag, and any other value shows
            // neither.
            BestNode.SetActive(m_Product.best_deal == 1);
            PopNode.SetActive(m_Product.best_deal == 2);
            IconImage.sprite = GetSprite(m_Product.icon);
            IconImage.SetNativeSize();

            SetBoostItems();
        }

        
    }

    public void OnProductClicked()
    {
        OnProductClicked(m_Product);
    }

    private void SetBoostItems()
    {
        TableReward tableData = TableManager.GetRewardByID(m_Product.rewardId);

        // A reward id missing from the table leaves the earlier badges in place.
        if (tableData != null)
        {
            //destroy old
            for (int i = BoostGrid.transform.childCount - 1; i >= 0; i--)
            {
                // Removes the previous package's badges, walking backwards over the grid's
                // children.
                GameObject.Destroy(BoostGrid.transform.GetChild(i).gameObject);
            }


            List<RewardProps> rewards = tableData.rewards;
            for (int i = 0; rewards != null && i < rewards.Count; i++)
            {
                TableProps propsTable = TableManager.GetPropsByID(rewards[i].id);

                if (propsTable.id == PropsID.Diamond ||
                    propsTable.id == PropsID.Coin)//钻石and金币
                {
                    // Each RandomValue read rolls again; with several diamond or coin entries, the
                    // last roll is the one shown.
                    AmountText.text = rewards[i].RandomValue.ToString("N0");
                }
                else
                {
                    //create new
                    StorePackageBoost item = UnityEngine.GameObject.Instantiate(BoostItem);
                    // Clones are activated and placed under BoostGrid before their data arrive
                    // from the atlas callback.
                    item.gameObject.SetActive(true);
                    item.transform.SetParent(BoostGrid.transform);
                    item.transform.Reset();
                    // The callback can run after the loop, so it reads the reward through a
                    // copy of the index taken for this iteration.
                    int rewardIndex = i;
                    ResourceManager.LoadCommonAtlas(( atlas) =>
                    {
                        item.GetComponent<StorePackageBoost>().SetData(
                            atlas.GetSprite(propsTable.icon),
                            rewards[rewardIndex].RandomValue,
                            propsTable.id);
                    });
                }
            }
        }
    }

}

public class StorePackageBoost : MonoBehaviour
{
    public Image IcomImage;
    public Text CountText;

    public void SetData(Sprite sprite, int count, int propsId)
    {
        IcomImage.sprite = sprite;
        // For these ids count is a duration, so it is shown as duration text.
        if ((propsId == PropsID.InfiniteEnergy) ||
            (propsId == PropsID.EnergyBuff1) ||
            (propsId == PropsID.UnlimitedSuperCooker) ||
            (propsId == PropsID.UnlimitedInstanceCook) ||
            (propsId == PropsID.UnlimitedFastFeet))
        {
            CountText.text = GameUtils.GetDurationDisplayText(count);
        }
        else if (propsId == PropsID.EnergyBuff1_TS)
        {
            // For EnergyBuff1_TS, count is taken as a point in server time in seconds. Count 1000
            // with server time 400 shows 600. A past value shows 0, and so does a server time of 0
            // or less.
            int timeDiff = 0;
            long currTime = GameUtils.GetServerTimeInSecond();
            if (currTime > 0)
            {
                timeDiff = (int)(count - currTime);
                if (timeDiff < 0)
                {
                    timeDiff = 0;
                }
            }

            CountText.text = GameUtils.GetDurationDisplayText(timeDiff);
        }
        else
        {
            // Other props show as "x" followed by the count, e.g. "x3".
            CountText.text = string.Format("x{0}", count);
        }
    }
}
