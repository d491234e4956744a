/*
 * Shows how many keys the player has claimed against the total available across a range of maps,
 * and opens an unlock info popup for the target map on click.
 */
using UnityEngine;
using Games.Scripts.World.UI;
using UnityEngine.UI;

public class MapUnlockController : MonoBehaviour
{
    public Text keyCount;

    int _mapId;

    public void Init(int mapId)
    {
        _mapId = mapId;
        var currentMapId = GameUtils.GetCurrentMapId();
        // Only a later map gets a count. If the current id is equal, earlier or negative, the
        // whole object is hidden.
        if (currentMapId >= 0 && currentMapId < mapId)
        {
            var matched = 0;
            var total = 0;
            // The range includes both ends: with current map 2 and target 4, claimed and total
            // keys are summed over maps 2, 3 and 4.
            for (var i = currentMapId; i <= mapId; i++)
            {
                var sm = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(i);
                var map = Singleton<MainDataManager>.Instance.GetMapDataById(i);
                var count = Singleton<MainDataManager>.Instance.GetClaimedKey(sm, map);
                matched += count;
                var max = map.keyLevels.Count;
                total += max;
            }

            keyCount.text = string.Format("{0}/{1}", matched, total);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        Singleton<UIManager>.Instance.OpenPopWindow("map/popup/Prefabs/ui_map_unlock_info", delegate (UIPopWindow window)
        {
            var ctrl = window as WorldMapUnlockInfoController;
            if (ctrl)
            {
                ctrl.Init(_mapId);
            }
        });
    }
}
