/*
 * Popup shown when a rounds is completed. It looks up the next rounds and words itself either as a
 * new-map unlock, with that map's unlock image, or as a batch of new levels on the same map.
 * Pressing unlock records the rounds id as the map's stored stage. It then either runs onUnlocked
 * for the same map, or after the hide opens the new-restaurant popup with the next rounds and
 * hands onUnlocked on to it.
 */
using UnityEngine;
using UnityEngine.UI;
using JALDATIX.Framework;
using static JALDATIX.Localization;


public class WorldUnlockNextController : UIPopWindow
{
    public class PopupArg
    {
        public int roundsId;
    }

    public Text m_TitleText;
    public Text m_DescText;
    public Text m_DoneText;
    public Image m_MapImage;
    public SpriteAssets m_Assets;

    public System.Action onUnlocked;

    TableRounds rounds;
    TableRounds unlockRounds;
    bool isClickedUnlock = false;
    bool _isUnlockNextMap = false;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        var data = arg as WorldUnlockNextController.PopupArg;

        this.rounds = TableManager.GetRoundsByID(data.roundsId);
        // When the rounds or the next rounds is missing the popup keeps its prefab texts, and
        // OnUnlock skips the parts that need them.
        if (rounds == null)
            return;
        this.unlockRounds = Singleton<MainDataManager>.Instance.GetNextRounds(rounds.id);
        if (this.unlockRounds == null)
            return;

        //解锁地图
        if (this.unlockRounds.mapId != this.rounds.mapId)
        {
            if (m_DoneText)
                m_DoneText.gameObject.SetActive(false);
            m_DescText.text = string.Format(L(EnumTextKey.UI_unlocknew_restaurant), L(rounds.title));
            m_TitleText.text = L(EnumTextKey.ui_world_title_newrestaurant);

            var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(this.unlockRounds.mapId);
            if (m_Assets != null && m_MapImage != null && mapData != null)
            {
                var sprite = m_Assets.GetSprite(mapData.Table.unlockImage);
                if (sprite != null)
                {
                    m_MapImage.sprite = sprite;
                }
            }
        }
        else //解锁当前地图上的下组关卡
        {
            // Example: a region from 1010 to 1050 gives floor(40 / 10) + 1 = 5.
            var count = Mathf.FloorToInt((this.unlockRounds.levelRegion.max - this.unlockRounds.levelRegion.min) / 10f) + 1;
            m_DescText.text = string.Format(L(EnumTextKey.UI_unlocknew_levels), L(this.rounds.title), count);
            m_TitleText.text = string.Format(L(EnumTextKey.ui_world_title_newlevels), count);
        }
    }

    public void OnUnlock()
    {
        // After the first press, further presses do nothing.
        if (isClickedUnlock) return;
        isClickedUnlock = true;

        //记录领取Key
        if (this.rounds != null)
        {
            var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(this.rounds.mapId, true);
            // The stored stage only moves forward; a lower rounds id leaves it unchanged.
            if (mapStorage.stage < rounds.id)
                mapStorage.stage = rounds.id;
        }

        if (this.rounds == null || this.unlockRounds == null)
        {
            OnBtnClose();
            return;
        }

        if (this.unlockRounds.mapId != this.rounds.mapId)
        {
            _isUnlockNextMap = true;
        }
        else
        {
            //当前地图领取Key
            if (onUnlocked != null)
            {
                // The callback is cleared after it runs, so it fires at most once here.
                onUnlocked();
                onUnlocked = null;
            }
        }
        OnBtnClose();
    }

    public override void OnHideBack()
    {
        base.OnHideBack();
        //播放新地图的对话框
        if (_isUnlockNextMap)
            Singleton<UIManager>.Instance.OpenPopWindow("map/popup/Prefabs/ck7_map_popup_unlock_restaurant", (System.Action<UIPopWindow>)null, this.unlockRounds, onUnlocked, false);
    }
}
