/*
 * Builds the diamond store's product lists and feeds them row by row to a SuperScrollView loop
 * list. InitProducts must run first: it filters the shop table into packages and single diamond
 * offers, sorts both and then picks the short first-page selection. DiamondFirstPage decides
 * whether the list shows that selection or the full lists. GetDiamoundListConut and
 * OnGetDiamondItemByIndex both read it, so the row count and the rows match. Each package takes
 * one row, and single offers share rows in pairs.
 */
using System.Collections.Generic;
using SuperScrollView;


public class StoreDiamond
{          
    /// <summary>
    /// Filled by InitProducts; the first-page lists are taken from these.
    /// </summary>
    private List<TableShop> m_ProductsPackage;      //配表出来的数据
    private List<TableShop> m_ProductsNormal;       //配表出来的数据

    private List<TableShop> m_FirstPageShowPackage;   //第一页显示的套餐
    private List<TableShop> m_FirstPageShowNormal;    //第一页显示的钻石

    public bool DiamondFirstPage = true;              //是否是第一页的钻石展示
    /// <summary>
    /// Passed to each row's Refresh; when true the rows play their "normal" animation at once.
    /// </summary>
    public bool PlayNormal = false;                 //是否播放普通动画

    private StoreController m_StoreController;
    //第一页钻石展示出来每个类型展示的数量
    private readonly int FirstPagePackageCount = 2;
    private readonly int FirstPageNormalCount = 3;

    public StoreDiamond(StoreController storeController)
    {
        m_StoreController = storeController;
    }

    /// <summary>
    /// 初始化显示的数据
    /// </summary>
    public void InitProducts()
    {
        m_ProductsPackage = new List<TableShop>();
        m_ProductsNormal = new List<TableShop>();

      
        //需要先对一次性商品进行过滤  
        var buyPacks = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.dp;

        var allShopList = TableManager.GetShopList();
        for (int i = 0; i < allShopList.Count; i++)
        {
            var table = allShopList[i];
            // Skips rows with shopType 1 and any one-time product whose product_id is already in
            // the purchased id list.
            if (table.shopType == 1/*帝国币*/) { continue; }
            if ( table.oneTime == 1/*一次性商品*/)
            {
                if (buyPacks.Count > 0 && buyPacks.Contains(table.product_id)) continue;            
            }
            // productType 1 rows are packages; every other type counts as a single diamond offer.
            if (table.productType == 1)
            {
                m_ProductsPackage.Add(table);
            }
            else
            {
                m_ProductsNormal.Add(table);
            }
        }

        // Packages sort by oneTime ascending, then by price ascending; single offers sort by price
        // ascending only.
        m_ProductsPackage.Sort((s1, s2) =>
        {
            if (s1.oneTime != s2.oneTime)
                return s1.oneTime - s2.oneTime;
            if (s1.price - s2.price > 0)
                return 1;
            return -1;
        });
        m_ProductsNormal.Sort((s1, s2) =>
        {
            if (s1.price - s2.price > 0)
                return 1;
            return -1;
        });

        InitShowPackages(buyPacks);
    }

    /// <summary>
    /// 初始化首页展示的内容,首页只展示2个套餐和3个单个钻石，按照以下规则
    /// 1、优先展示价格大于（最大的已经购买的）价格的前几项
    /// 2、数量不足时，用价格不大于该价格的商品从高到低补在前面
    /// </summary>
    void InitShowPackages(List<string> buyPacks)
    {
        m_FirstPageShowPackage = new List<TableShop>();
        m_FirstPageShowNormal = new List<TableShop>();

        // Stays 0 when nothing was bought, so every product priced above 0 counts as above it.
        float maxPrice = 0f;
        for (int i = 0; i < buyPacks.Count; i++)
        {
            // Purchased ids that have no shop table entry are skipped.
            var item = TableManager.GetShop(obj => obj.product_id == buyPacks[i]);
            if (item != null && item.price > maxPrice)
            {
                maxPrice = item.price;
            }
        }

        m_FirstPageShowPackage = BuildFirstPageShows(m_ProductsPackage, FirstPagePackageCount, maxPrice);
        m_FirstPageShowNormal = BuildFirstPageShows(m_ProductsNormal, FirstPageNormalCount, maxPrice);
    }

    /// <summary>
    /// Expects the list sorted by ascending price, as InitProducts leaves it. It first takes the
    /// cheapest products priced above maxPrice, then fills the front with the dearest ones at or
    /// below it, so ascending order is kept. For prices 1, 3, 5, 10, 20, maxPrice 5 and showLength
    /// 3: the first pass takes 10 and 20, and the second finds 5 and inserts it first, giving 5,
    /// 10, 20. Fewer products than showLength give a shorter list.
    /// </summary>
    List<TableShop> BuildFirstPageShows(List<TableShop> productsArray, int showLength, float maxPrice)
    {
        List<TableShop> temp = new List<TableShop>();
        for (int i = 0; i < productsArray.Count; i++)
        {
            if (productsArray[i].price > maxPrice)
            {
                temp.Add(productsArray[i]);
                if (temp.Count == showLength)
                {
                    break;
                }
            }
        }

        if (temp.Count < showLength)
        {
            for (int j = productsArray.Count - 1; j >= 0; j--)
            {
                if (productsArray[j].price <= maxPrice)
                {
                    temp.Insert(0, productsArray[j]);
                    if (temp.Count == showLength)
                    {
                        break;
                    }
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// 获得钻石商城Catch Size
    /// </summary>
    public int GetDiamoundListConut()
    {
        // First page count: one row per shown package plus ceil(n/2) rows for n shown diamond
        // offers, at most 2 + ceil(3/2) = 4.
        if (DiamondFirstPage)
        {
            return m_FirstPageShowPackage.Count + (int) System.Math.Ceiling(((float)m_FirstPageShowNormal.Count) / 2);
        }
        // Full lists: 4 packages and 5 single offers give 4 + 3 = 7 rows.
        return m_ProductsPackage.Count + (int)System.Math.Ceiling((float)((float)m_ProductsNormal.Count / 2));
    }

    /// <summary>
    /// ListView刷新钻石商城数据
    /// </summary>
    public LoopListViewItem2 GetDiamondViewItem(LoopListView2 listView, int index, int packageCount, 
        List<TableShop> productsPackage, List<TableShop> productsNormal)
    {
        LoopListViewItem2 item;
        // Rows below packageCount hold one package each; later rows hold up to two single offers.
        if (index < packageCount)
        {
            item = listView.NewListViewItem("store_package");
            StorePackageItem itemScript = item.GetComponent<StorePackageItem>();
            List<TableShop> currentProducts = new List<TableShop>();
            currentProducts.Add(productsPackage[index]);
            itemScript.Refresh(currentProducts, index, m_StoreController, PlayNormal);
        }
        else
        {
            // Row tableIndex holds single offers tableIndex*2 and tableIndex*2+1. With 2 packages,
            // row 4 gives tableIndex 2 and offers 4 and 5. An odd number of offers leaves the last
            // row with one.
            int tableIndex = index - packageCount;
            item = listView.NewListViewItem("store_row");
            StoreNormalItem itemScript = item.GetComponent<StoreNormalItem>();
            List<TableShop> currentProducts = new List<TableShop>();
            if (tableIndex == 0)
            {
                currentProducts.Add(productsNormal[tableIndex]);
                if (tableIndex + 1 < productsNormal.Count)
                {
                    currentProducts.Add(productsNormal[tableIndex + 1]);
                }
            }
            else
            {
                currentProducts.Add(productsNormal[tableIndex * 2]);
                if (tableIndex * 2 + 1 < productsNormal.Count)
                {
                    currentProducts.Add(productsNormal[tableIndex * 2 + 1]);
                }
            }
            itemScript.Refresh(currentProducts, index, m_StoreController, PlayNormal);
        }

        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }
        return item;
    }

    public LoopListViewItem2 OnGetDiamondItemByIndex(LoopListView2 listView, int index)
    {
        // Indexes outside the current row count return null instead of a row.
        if (index < 0 || index >= GetDiamoundListConut())
        {
            return null;
        }

        if (DiamondFirstPage)
        {
            return GetDiamondViewItem(listView, index, m_FirstPageShowPackage.Count, m_FirstPageShowPackage, m_FirstPageShowNormal);
        }
        return GetDiamondViewItem(listView, index, m_ProductsPackage.Count, m_ProductsPackage, m_ProductsNormal);
    }
}
