/*
 * Shows and handles the key counter for a locked map. Init stores the previous map's data and
 * counts the keys claimed across its rounds against its number of key levels, shown as e.g. 3/5. A
 * tap opens the unlock info popup while keys are short; otherwise it raises the previous map's
 * stored stage to its last round and opens the unlock popup for the round after it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using Games.Scripts.World.UI;

public class WorldMapKeyController : MonoBehaviour
{
    public Text numText;

    private WorldMapData _prevMapData;

    /// <summary>
    /// Recomputed from storage on each Init and not updated between calls.
    /// </summary>
    private int _claimedCnt;
    private int _unlockCnt;
    private int _thisMapId;

    public int ClaimedCnt { get { return _claimedCnt; } }

    public int UnlockCnt { get { return _unlockCnt; } }

    public void Init(WorldMapData prevMapData, int thisMapId)
    {
        _prevMapData = prevMapData;
        _thisMapId = thisMapId;

        RefreshKeyNum();
    }

	private void RefreshKeyNum()
	{
        _claimedCnt = 0;
		var rounds = _prevMapData.GetRoundsList();
        var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(_prevMapData.MapId);
        foreach (var item in rounds)
        {
            _claimedCnt += Singleton<MainDataManager>.Instance.GetClaimedKey(storageMap, _prevMapData, item);
        }
		

        _unlockCnt = _prevMapData.keyLevels.Count;
        numText.text = String.Format("{0}/{1}", ClaimedCnt, UnlockCnt);
    }

    private void OnFindKey()
    {
        var arg = new LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg()
        {
            MapData = Singleton<MainDataManager>.Instance.GetMapDataById(_prevMapData.MapId),
            OpenType = LevelBeginGroupController.OpenType.FindKey
        };
        Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start_group", null, arg);
    }

    /// <summary>
    /// Init must run first, since both branches read _prevMapData and the counts.
    /// </summary>
    public void OnClick()
    {
        if (_claimedCnt < _unlockCnt)
        {
            Singleton<UIManager>.Instance.OpenPopWindow("map/popup/Prefabs/ui_map_unlock_info", (window) =>
            {
                var controller = window as WorldMapUnlockInfoController;
                if (controller)
                {
                    controller.Init(_thisMapId);
                }
            });
        }
        else
        {
            var rounds = _prevMapData.GetRoundsList();
            TableRounds lastRounds = rounds[rounds.Count - 1];
            var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(_prevMapData.MapId);
            // The stage is only ever raised here, e.g. stage 8 with a last round of 10 becomes 10,
            // while stage 12 stays 12.
            if (storageMap.stage < lastRounds.id)
            {
                storageMap.stage = lastRounds.id;
            }

            TableRounds activatedRounds = Singleton<MainDataManager>.Instance.GetNextRounds(lastRounds.id);
            Singleton<UIManager>.Instance.OpenPopWindow("map/popup/Prefabs/ck7_map_popup_unlock_restaurant", null, activatedRounds);
        }
    }


}
