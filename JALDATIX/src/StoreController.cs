/*
 * Runs the store popup with Diamond, Props and DailyStore tabs. OnOpened builds the StoreDiamond
 * helper, refreshes the daily store and selects the tab passed in. SelectTable updates every tab
 * button and fills the chosen list after hiding the other two. The diamond list has a first page
 * that is 1050 wide and cannot scroll; ChangeToDiamondSecondPage widens it to the parent, slides
 * its content in and enables scrolling when the slide ends. The props list puts two shop entries
 * in each row. Closing may also open a reward-video popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class StoreController : UIPopWindow, IEventHandler<CurrencyChangedEvent>
{
    [Header("Diamond")]
    public StoreTable DiamondTable;
    public LoopListView2 DiamondSlider;

    [Header("Props")]
    public StoreTable PropsTable;
    public LoopListView2 PropsSlider;
    private List<TablePropsShop> m_PropsList;

    [Header("Daily")]
    public StoreTable DailyTable;
    public ScrollRect DailySlider;
    public StoreDailyController StoreDailyController;

    [Header("StoreController")]
    private StoreTableType m_StoreType;
    private StoreDiamond m_StoreDiamond;
    private StoreDaily m_StoreDaily;
    private bool _openRewardVideo;

    void Start()
    {
        Singleton<LogMan>.Instance.PopupShop();
        var pos = "diamond";
        switch (m_StoreType)
        {
            case StoreTableType.DailyStore: pos = "daily store"; break;
            case StoreTableType.Diamond: pos = "diamond"; break;
            case StoreTableType.Props: pos = "props"; break;
        }

        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_STORE_POP, pos);
        EventManager.Instance.Subscribe(this);
    }

    private void OnDestroy()
    {
        Singleton<LogMan>.Instance.CloseShop();
        EventManager.Instance.Unsubscribe<CurrencyChangedEvent>(this);
        // On teardown the daily store red point is asked to refresh, since daily purchases may
        // have changed it.
        EventManager.Instance.Trigger<RedPointRefreshEvent>().Data(RedPointRefreshType.DailyStore).Trigger();
    }

    protected override void OnOpened(object arg)
    {
        m_StoreDiamond = new StoreDiamond(this);
        m_StoreDaily = StoreManager.Instance.GetStoreDaily();
        m_StoreDaily.CheckAndRefresh();

        // arg must unbox to a StoreTableType; a null or an incompatible boxed value throws here.
        m_StoreType = (StoreTableType) arg;
        SetTableVisible();
        SelectTable(m_StoreType);
    }

    private void SetTableVisible()
    {
        DiamondTable.SetVisible(true);
        PropsTable.SetVisible(true);
        // The daily tab button is hidden, but SelectTable can still show the daily list.
        DailyTable.SetVisible(false);
    }


    public void SelectTable(StoreTableType type)
    {
        m_StoreType = type;
        DiamondTable.SelectTable(type);
        PropsTable.SelectTable(type);
        DailyTable.SelectTable(type);
        if (type == StoreTableType.Diamond)
        {
            RefreshDiamond();
        }
        else if (type == StoreTableType.Props)
        {
            RefreshProps();
        }
        else if (type == StoreTableType.DailyStore)
        {
            RefreshDaily();
        }
    }

    /// <summary>
    /// The item count is cleared only on a list that InitListView has already set up.
    /// </summary>
    private void HideSlide(LoopListView2 slider)
    {
        slider.gameObject.SetActive(false);
        if (slider.Inited)
        {
            slider.SetListItemCount(0, false);
        }
    }

    /// <summary>
    /// 钻石列表
    /// </summary>
    private void RefreshDiamond()
    {
        HideSlide(PropsSlider);
        HideDailySlider();
        DiamondSlider.gameObject.SetActive(true);
        //---初始值1050
        m_StoreDiamond.DiamondFirstPage = true;
        var diamondRectTrans = DiamondSlider.GetComponent<RectTransform>();
        // The first page is narrowed to 1050 wide; ChangeToDiamondSecondPage later widens it.
        diamondRectTrans.sizeDelta = new Vector2(1050, diamondRectTrans.sizeDelta.y);

        m_StoreDiamond.InitProducts();
        if (!DiamondSlider.Inited)
        {
            LoopListViewInitParam param = LoopListViewInitParam.CopyDefaultInitParam();
            // With such large recycle distances, diamond items are practically never recycled
            // during scrolling.
            param.mDistanceForRecycle0 = 9999999;
            param.mDistanceForRecycle1 = 9999999;
            DiamondSlider.InitListView(m_StoreDiamond.GetDiamoundListConut(), m_StoreDiamond.OnGetDiamondItemByIndex, param);
        }
        else
        {
            DiamondSlider.SetListItemCount(m_StoreDiamond.GetDiamoundListConut(), true);
        }
        // The first page cannot be dragged; MoveObject turns scrolling back on after the
        // second-page slide.
        SetDiamondSliderEnable(false);
        SetContentOffset(DiamondSlider);
    }

    public void ChangeToDiamondSecondPage()
    {
        m_StoreDiamond.DiamondFirstPage = false;
        // The list is deactivated while its item count and width change, then shown again once the
        // slide is under way.
        DiamondSlider.gameObject.SetActive(false);
        DiamondSlider.SetListItemCount(m_StoreDiamond.GetDiamoundListConut(), true);
        var diamondRectTrans = DiamondSlider.GetComponent<RectTransform>();
        diamondRectTrans.sizeDelta = new Vector2(diamondRectTrans.transform.parent.GetComponent<RectTransform>().rect.size.x, diamondRectTrans.sizeDelta.y);

        var content = DiamondSlider.GetComponent<ScrollRect>().content;
        if (content != null)
        {
            // The content moves from x = -200 to 0 over one second.
            StartCoroutine(MoveObject(content.transform, new Vector3(-200, 0, 0), Vector3.zero, 1f));
        }

        DiamondSlider.gameObject.SetActive(true);
        // Runs the same item animation reset that happens when the popup finishes showing.
        OnShowOver();
    }

    /// <summary>
    /// 切换后移动
    /// </summary>
    private IEnumerator MoveObject(Transform transform, Vector3 startPos, Vector3 endPos, float time)
    {
        // Vector3.Lerp clamps its factor to 0..1, so an overshooting last frame still ends exactly
        // at endPos. With time 1 and frames of 0.4 s, the factors are 0.4, 0.8 and then 1.2,
        // clamped to 1, after which the loop exits.
        float dur = 0f;
        while (dur <= time)
        {
            dur += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(startPos, endPos, dur / time);
            yield return null;
        }

        m_StoreDiamond.PlayNormal = true;
        SetDiamondSliderEnable(true);

        yield return null;
    }

    private void SetDiamondSliderEnable(bool enable)
    {
        var touch = DiamondSlider.GetComponent<ScrollRect>();
        if (touch)
        {
            touch.enabled = enable;
        }
    }

    private void InitProps()
    {
        if (m_PropsList == null)
        {
            m_PropsList = TableManager.GetPropsShopList();
            // Rows hold two entries each, so 7 entries give Ceiling(3.5) = 4 rows with one entry
            // in the last. The table list is loaded only on the first call, and later calls just
            // reset the count.
            PropsSlider.InitListView((int) Math.Ceiling(m_PropsList.Count / 2f), OnGetPropsItemByIndex);
        }
        else
        {
            PropsSlider.SetListItemCount((int) Math.Ceiling(m_PropsList.Count / 2f), true);
        }
        var touch = PropsSlider.GetComponent<ScrollRect>();
        if (touch)
        {
            // Scrolling is enabled only with more than 8 entries, which means more than four rows.
            touch.enabled = m_PropsList.Count > 8;
        }
        SetContentOffset(PropsSlider);
    }

    /// <summary>
    /// Row index maps to entries index*2 and index*2+1; row 0 takes entries 0 and 1, matching that
    /// formula. With 7 entries row 3 gets only entry 6, because 7 is not below the count.
    /// </summary>
    private LoopListViewItem2 OnGetPropsItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0 || index >= m_PropsList.Count)
        {
            return null;
        }

        // Every props row is created from the "store_boost" item prefab of the list view.
        LoopListViewItem2 item = listView.NewListViewItem("store_boost");
        var boostItem = item.GetComponent<StoreBoostItem>();

        List<TablePropsShop> list = new List<TablePropsShop>();
        if (index == 0)
        {
            list.Add(m_PropsList[index]);
            if (index + 1 < m_PropsList.Count)
            {
                list.Add(m_PropsList[index + 1]);
            }
        }
        else
        {
            list.Add(m_PropsList[index * 2]);
            if ((index * 2 + 1) < m_PropsList.Count)
            {
                list.Add(m_PropsList[index * 2 + 1]);
            }
        }
        boostItem.Refresh(list, this);
        return item;
    }

    /// <summary>
    /// 解决滑动条右下角的滚动条会遮住最后一行的问题
    /// </summary>
    private void SetContentOffset(LoopListView2 scroll)
    {
        var content = scroll.GetComponent<ScrollRect>().content;
        if (content != null)
        {
            // Each call adds 6 to the content's current local x; it does not set a fixed position.
            var pos = content.transform.localPosition;
            pos.x += 6;
            content.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// 道具列表
    /// </summary>
    private void RefreshProps()
    {
        HideSlide(DiamondSlider);
        HideDailySlider();
        // Leaving the diamond tab sets PlayNormal, as the end of the second-page slide does.
        m_StoreDiamond.PlayNormal = true;
        PropsSlider.gameObject.SetActive(true);
        InitProps();
    }

    /// <summary>
    /// 每日限购
    /// </summary>
    private void RefreshDaily()
    {
        HideSlide(DiamondSlider);
        HideSlide(PropsSlider);
        m_StoreDiamond.PlayNormal = true;
        DailySlider.gameObject.SetActive(true);
        InitDailyBoxs();
    }

    /// <summary>
    /// 每日限购
    /// </summary>
    private void InitDailyBoxs()
    {
        // The daily scroll view is switched off, and StoreDailyController builds the daily items
        // into it.
        DailySlider.enabled = false;
        StoreDailyController.CreateDailySlider(DailySlider, this);
    }

    private void HideDailySlider()
    {
        // The daily items are destroyed when the list is hidden, so the daily tab rebuilds them on
        // its next visit.
        GameObjectVisitor.RemoveAllChildren(DailySlider.content.gameObject);
        DailySlider.gameObject.SetActive(false);
    }

    public void ForceRefreshDialy()
    {
        StoreDailyController.RefreshAllItem();
    }

    /// <summary>
    /// type comes from the tab buttons as an integer; re-clicking the current tab does nothing and
    /// plays no sound.
    /// </summary>
    public void OnTableClick(int type)
    {
        if (m_StoreType == (StoreTableType) type)
        {
            return;
        }
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnSpecial);
        SelectTable((StoreTableType) type);
    }

    public void CloseAfterBuyFinished()
    {
    }

    public void OnNotify(CurrencyChangedEvent msg)
    {
        var type = msg.type;
    }

    public override void OnShowOver()
    {
        base.OnShowOver();
        // Only diamond items that are currently on screen return non-null, and each of them gets
        // its animation reset.
        for (int i = 0; i < m_StoreDiamond.GetDiamoundListConut(); i++)
        {
            var item = DiamondSlider.GetShownItemByIndex(i);
            if (item)
            {
                item.GetComponent<StoreItem>().PlayAnimation(false);
            }
        }
    }

    protected override void OnBtnClose()
    {
        bool openAds = false;
        // The reward-video offer appears only for players who have never purchased, who are on the
        // island and for whom an ad is available at the close-store placement.
        if (!SingletonPersistent<StorageManager>.Instance.IsPurchaged() &&
            Singleton<BackgroundDataManager>.Instance.IsInIsland &&
            SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.CloseStore))
        {
            _openRewardVideo = true;
            openAds = true;
        }

        if (openAds)
        {
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_STORE_AD_POP);
            // The reward popup is opened before base.OnBtnClose closes the store.
            UIManager.Instance.OpenPopWindow("popup/Prefabs/Reward_video", null,
                AdDefine.GameRewardVideoAdsPlace.CloseStore, null, false);
        }
        base.OnBtnClose();
    }
}
