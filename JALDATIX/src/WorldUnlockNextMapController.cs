/*
 * Popup announcing a newly unlocked map. Opened with a TableRounds, it shows that map's
 * unlock-next image, localized texts and the new-map reward list, and plays a cheer. Closing first
 * triggers MapUnlockedEvent; once the close finishes, the reward is granted through
 * GameUtils.ShowReward with the popup's callback. The share button hands a copy of the share
 * transform to the share window.
 */
using UnityEngine;
using JALDATIX.Framework;
using UnityEngine.UI;
using static JALDATIX.Localization;

//解锁新的地图界面显示控制器
public class WorldUnlockNextMapController : UIPopWindow
{
    #region Parameters in the inspector

    public SpriteAssets assets;
    public Transform m_ShareTransform;
    public Text titleText; // "恭喜解锁新的餐厅"
    public Text contentText; // "您将会获得升级积分和金币"
    public Transform rewardGrid;
    public GameObject rewardItemTemplate;
    public Image mainImage; // 地图图片

    #endregion

    TableRounds _rounds;

    /// <summary>
    /// 页面传入的参数为TableRounds.
    /// </summary>
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        this._rounds = arg as TableRounds;
        if (this._rounds == null)
        {
            // A missing argument, or one of the wrong type, stops the opening with an exception.
            throw new UnityEngine.UnityException("WorldUnlockNextRestaurantController Open Error.");
        }

        var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(this._rounds.mapId);
        if (assets != null && mainImage != null && mapData != null)
        {
            var sprite = assets.GetSprite(mapData.Table.unlockNextMapImage);
            if (sprite != null)
            {
                mainImage.sprite = sprite;
            }
        }

        titleText.text = L(EnumTextKey.ui_world_title_newrestaurant);
        contentText.text = L(EnumTextKey.UI_news_desc);        
        //解析奖励数据列表
        ResourceManager.LoadCommonAtlas((atlas) =>
        {
            // The template is active only while it is being cloned, so every copy starts active
            // and the template itself stays hidden.
            rewardItemTemplate.SetActive(true);
            var list = GameUtils.GetRewardList(Singleton<Globals>.Instance.V.newMapReward);
            for (int i = 0; i < list.Count; ++i)
            {
                var data = list[i];
                var item = GameObject.Instantiate(rewardItemTemplate, rewardGrid).transform;
                var icon = item.GetComponentInChildren<Image>();
                var txt = item.GetComponentInChildren<Text>();
                var table = TableManager.GetPropsByID(data.id);
                var spirte = atlas.GetSprite(table.icon);
                if (icon)
                    icon.sprite = spirte;
                if (txt)
                    txt.text = GameUtils.GetPropsCountShowStyle(data.id, data.amount);
            }
            rewardItemTemplate.SetActive(false);
        });

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_Cheer, false, false);
    }

    /// <summary>
    /// This replaces the base hide handling rather than calling it, so that a close grants the
    /// new-map reward and passes the close callback m_CallBack along; a plain hide grants nothing.
    /// </summary>
    public override void OnHideBack()
    {
        m_IsHidding = false;
        if (m_IsClose == true)
        {
            Singleton<UIManager>.Instance.ClosePopWindow(this);
            GameUtils.ShowReward(Singleton<Globals>.Instance.V.newMapReward, "new_map", "", m_CallBack, false, "-1");
        }
        else
        {
            // A hide without a close only deactivates the object and tells UIManager that the hide
            // has ended.
            if (this.gameObject.activeSelf == true)
            {
                this.gameObject.SetActive(false);
            }

            Singleton<UIManager>.Instance.OnPopWindowHideEnded(this);
        }
    }

    public void OnShare()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false);

        Singleton<UIManager>.Instance.OpenTopWindow("share/Prefabs/share_restaurant", (obj) =>
        {
            var ctrl = obj.GetComponent<ShareRestaurantController>();
            if (ctrl != null && m_ShareTransform != null)
            {
                // A copy is passed, so the share window gets its own object rather than the one
                // inside this popup.
                var s = GameObject.Instantiate(m_ShareTransform.gameObject);
                ctrl.Share(s.transform);
            }
        });
    }

    public void OnOk()
    {
        OnBtnClose();
    }

    protected override void OnBtnClose()
    {
        // The event fires before the base close starts, for the OK button and for any other close
        // that goes through this method.
        var evt = EventManager.Instance.Trigger<MapUnlockedEvent>();
        evt.Trigger(); 
        base.OnBtnClose();
    }
}
