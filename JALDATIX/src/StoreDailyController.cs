/*
 * Builds one UI item per entry of the daily box list under a scroll view's content. Free, free-ad
 * and coin boxes use the single-box prefab, and both prop box types use the combination prefab.
 * RefreshAllItem re-initialises the existing items in place by position. A running counter hands
 * each diamond prop box its index in list order, which selects its dp counter and dpBox pair.
 */
using System.Collections.Generic;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class StoreDailyController : MonoBehaviour
{
    public GameObject SingleBox;
    public GameObject CombinationBox;

    /// <summary>
    /// The same list instance that StoreDaily rebuilds.
    /// </summary>
    private List<StoreDaily.StoreDailyBoxType> m_dailyBoxsList;
    private StoreController m_StoreController;
    private List<GameObject> m_Items;
    private int m_DiamodPropBoxIndex;

    public int GetDailyBoxListConut()
    { 
        return m_dailyBoxsList.Count;
    }
    public void CreateDailySlider(ScrollRect slider, StoreController storeController)
    {
        m_dailyBoxsList = Singleton<StoreManager>.Instance.GetStoreDaily().GetDailyBoxsList();
        m_Items = new List<GameObject>();
        m_StoreController = storeController;
        // Reset so the first diamond prop box in the list gets index 0.
        m_DiamodPropBoxIndex = 0;
        for (int i = 0; i < m_dailyBoxsList.Count; i++)
        {
            var type = m_dailyBoxsList[i];
            var item = CreatePrefabName(type);
            item.transform.SetParent(slider.content.transform);
            item.transform.Reset();
            item.SetActive(true);
            m_Items.Add(item);
            RefreshItem(item, type);
        }
    }

    public void RefreshAllItem()
    {
        // Items are reused by position. This works because the list always has six slots and slot
        // changes (FreeBox/FreeAdBox, CoinPropBox/DiamondPropBox) stay within one prefab kind.
        m_dailyBoxsList = Singleton<StoreManager>.Instance.GetStoreDaily().GetDailyBoxsList();
        m_DiamodPropBoxIndex = 0;
        for (int i = 0; i < m_dailyBoxsList.Count; i++)
        {
            var type = m_dailyBoxsList[i];
            RefreshItem(m_Items[i], type);
        }
    }

    private GameObject CreatePrefabName(StoreDaily.StoreDailyBoxType type)
    {
        switch (type)
        {
            case StoreDaily.StoreDailyBoxType.FreeBox:
            case StoreDaily.StoreDailyBoxType.FreeAdBox:
            case StoreDaily.StoreDailyBoxType.CoinBox:
            {
                return Instantiate(SingleBox);
            }
            default:
            {
                return Instantiate(CombinationBox);
            }
        }
    }

    private void RefreshItem(GameObject item, StoreDaily.StoreDailyBoxType type)
    {
        switch (type)
        {
            case StoreDaily.StoreDailyBoxType.FreeBox:
            case StoreDaily.StoreDailyBoxType.FreeAdBox:
            case StoreDaily.StoreDailyBoxType.CoinBox:
            {
                item.GetComponent<StoreDailySingleBox>().Init(type, m_StoreController);
            }
                break;
            default:
            {
                var script = item.GetComponent<StoreDailyCombinationBox>();
                if (type == StoreDaily.StoreDailyBoxType.CoinPropBox)
                {
                    script.Init(type, m_StoreController);
                }
                else
                {
                    // Post-increment hands out 0, 1, 2… to diamond boxes in list order.
                    script.Init(type, m_StoreController, m_DiamodPropBoxIndex++);
                }
            }
                break;
        }
    }
}
