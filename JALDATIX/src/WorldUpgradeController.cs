/*
 * Upgrade icon for one world map. Init hides it unless the map data exists and the map's first
 * level is open, then sets its highlight through the animator bool "is_light". The icon subscribes
 * to UpgradeEvent in Start, unsubscribes in OnDestroy, and re-runs the highlight check on each
 * notification. Clicking plays a button sound and opens the upgrade view for the map.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldUpgradeController : WorldIcon, IEventHandler<UpgradeEvent> {
    private int _mapId;
    private WorldMapData _mapData;

    void Start ()
    {
        EventManager.Instance.Subscribe<UpgradeEvent> (this);
    }

    void OnDestroy ()
    {
        EventManager.Instance.Unsubscribe<UpgradeEvent> (this);
    }

    public void Init (int mapId)
    {
        _mapId = mapId;
        _mapData = Singleton<MainDataManager>.Instance.GetMapDataById (_mapId);
        if (_mapData == null) {
            this.gameObject.SetActive (false);
            return;
        }
        if (!Singleton<MainDataManager>.Instance.IsLevelOpenByKey (_mapData.FirstLevel)) {
            this.gameObject.SetActive (false);
            return;
        }
        this.gameObject.SetActive (true);
        CheckCanUpgrade ();
    }

    /// <summary>
    /// 检查升级新局
    /// 显示低亮
    /// </summary>
    private void CheckCanUpgrade ()
    {
        // Hidden icons skip the check, so notifications for maps that Init deactivated leave the
        // animator alone.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (Singleton<UpgradeUtil>.Instance.CanRecommendForBtnTip (_mapId)) {
            StorageMap map = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.maps.Find(item => item.mapId == _mapId);
            List<TableLevel> listLev = _mapData.tableManager.GetLevelList ();
            bool perfect = true;
            StorageLevel level;
            // The loop stops at the first level that has no stored record or has p equal to 0, and
            // that lights the icon. For example, if level 2 of levels 1 to 3 is missing, perfect
            // becomes false.
            for (int i = 0; i < listLev.Count; i++) {
                string key = listLev[i].id.ToString ();
                map.levs.TryGetValue(key, out level);
                if (level == null ||level.p == 0) {
                    perfect = false;
                    break;
                }
            }
            if (!perfect) {
                GetComponent<Animator>().SetBool("is_light", true);

            } else {
                GetComponent<Animator>().SetBool("is_light", false);
            }
         
        } else {
            GetComponent<Animator>().SetBool("is_light", false);
        }
    }

    public void OnClicked ()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic (EnumAudioKey.snd_BtnNormal);
        Singleton<UpgradeUtil>.Instance.ShowUpgrade (_mapId, UpgradeController.OpenType.Normal);
    }

    public void _ShowInEditor (int index)
    {
    }

    public void OnNotify (UpgradeEvent message)
    {
        CheckCanUpgrade ();
    }
}
