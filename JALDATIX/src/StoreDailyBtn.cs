/*
 * Entry button for the store that shows a number badge of 1 while the daily store is open and its
 * free box can still be claimed. It subscribes to red point refresh events in Start and
 * unsubscribes in OnDestroy, reacting only to the DailyStore type. Clicking opens the store popup
 * on the Daily tab or the Gold tab.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StoreDailyBtn : RedPointEntryBtn, IEventHandler<RedPointRefreshEvent>
{
    private bool m_IsOpenDailyStore = false;

    protected override void Start()
    {
        EventManager.Instance.Subscribe<RedPointRefreshEvent>(this);
        base.Start();

        // Visibility uses the general store's storeOpenLimit, not dailyStoreOpenLimit.
        gameObject.SetActive(GameUtils.IsPassLevel(Singleton<Globals>.Instance.V.storeOpenLimit));
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<RedPointRefreshEvent>(this);
    }

    public override void RefreshRedPoint()
    {
        StoreDaily storeDaily = Singleton<StoreManager>.Instance.GetStoreDaily();

        // Cached for OnClick, so the chosen tab reflects the most recent red point refresh.
        m_IsOpenDailyStore = storeDaily.IsOpen();

        RedPointData data = null;

        if (m_IsOpenDailyStore && storeDaily.CanBuyCount(StoreDaily.StoreDailyBoxType.FreeBox) > 0)
        {
            data = new RedPointData()
            {
                Type = RedPointType.Number,
                Num = 1
            };
        }

        redPointCtrl.Show(data);
    }

    public void OnNotify(RedPointRefreshEvent message)
    {
        if (message.redPointType == RedPointRefreshType.DailyStore)
        {
            RefreshRedPoint();
        }
    }

    public void OnClick()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // Opens the popup only when the top window is not already the store prefab, so repeated
        // clicks do not stack it.
        if (Singleton<UIManager>.Instance.GetTopPopWindow() == null || (Singleton<UIManager>.Instance.GetTopPopWindow() != null && Singleton<UIManager>.Instance.GetTopPopWindow().name != "store/Prefabs/store"))
        {
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_STORE_OPEN);
            var tableType = m_IsOpenDailyStore ? StoreTableType.Daily : StoreTableType.Gold;
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, tableType, null, false);
        }
    }
}
