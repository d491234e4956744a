/*
 * One tab of the store's tab bar. SelectTable switches it between its light and dark look and
 * turns on the countdown for the daily store. Update then refreshes the countdown text each frame.
 * Once all free items have ended, it makes the controller reload the daily store and updates the
 * red points. RefreshRedPoint shows a red point of 1 on the daily tab while a free box can be
 * bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreTable : MonoBehaviour
{
    public StoreTableType TableType;
    public GameObject LightTable;
    public GameObject DarkTable;
    public GameObject LightRoot;
    public GameObject DarkRoot;

    public Text TimeText;
    public StoreController MainStoreController;
    public RedPointController redPointController;


    private bool m_UpdateTimeText = false;
    private bool m_IsSelected = false;

    public void SetVisible(bool canVisible)
    {
        // Light and dark tables are toggled together; which one looks selected is set by the roots
        // in SelectTable.
        LightTable.SetActive(canVisible);
        DarkTable.SetActive(canVisible);
    }

    public void SelectTable(StoreTableType tableType)
    {
        LightRoot.SetActive(TableType == tableType);
        DarkRoot.SetActive(TableType != tableType);

        m_IsSelected = (TableType == tableType);

        if (TimeText != null)
        {
            TimeText.gameObject.SetActive(TableType == tableType);
        }
        // Set from the selected type, not from this tab. While the daily store is selected every
        // tab has it set, but only the selected tab shows TimeText.
        m_UpdateTimeText = (tableType == StoreTableType.DailyStore);
        RefreshRedPoint();
    }

    void Update()
    {
        if (m_UpdateTimeText && TimeText != null)
        {
            bool isAllFreeEnd;
            // Runs every frame while the flag is set; isAllFreeEnd triggers the reload and the red
            // point event.
            int lastTime = Singleton<StoreManager>.Instance.GetStoreDaily().GetCountDown(out isAllFreeEnd);
            TimeText.text = Utils.GetTimeString2(lastTime);
            if (isAllFreeEnd)
            {
                MainStoreController.ForceRefreshDialy();
                RefreshRedPoint();
                EventManager.Instance.Trigger<RedPointRefreshEvent>().Data(RedPointRefreshType.DailyStore).Trigger();
            }
        }
    }


    public void RefreshRedPoint()
    {
        if (redPointController != null)
        {
            RedPointData redPointData = null;
            switch (this.TableType)
            {
                case StoreTableType.DailyStore:
                    StoreDaily storeDaily = Singleton<StoreManager>.Instance.GetStoreDaily();
                    // Needs the daily store open and at least one free box left to buy.
                    if (storeDaily.IsOpen() && storeDaily.CanBuyCount(StoreDaily.StoreDailyBoxType.FreeBox) > 0)
                    {
                        redPointData = new RedPointData();
                        redPointData.Type = RedPointType.Number;
                        redPointData.Num = 1;                        
                    }
                    
                    break;
                default:
                    break;
            }
            // Show runs for every tab type; with no data from the check above it hides the point.
            redPointController.Show(redPointData);
        }
    }
}
