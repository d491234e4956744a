/*
 * A tab button that shows a recommend badge when an upgrade of its type is advised for its map.
 * The badge is recalculated after Init and on each UpgradeEvent received between Start and
 * OnDestroy.
 */
using UnityEngine;

public class LevelBeginAndUpgradeTabController : MonoBehaviour, IEventHandler<UpgradeEvent>
{
    public GameObject recommendObj;
    public UpgradeType upgradeType;

    private int _mapId;

    void Start()
    {
        EventManager.Instance.Subscribe(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe(this);
    }

    public void Init(int mapId) {
        _mapId = mapId;

        RefreshTip();
    }

    public void OnNotify(UpgradeEvent message)
    {
        RefreshTip();
    }

    void RefreshTip() {
        Singleton<UpgradeUtil>.Instance.CheckTargetsLevel(_mapId);
		if (Singleton<UpgradeUtil>.Instance.CanRecommendForBtnTip(_mapId, upgradeType, false)) {
			recommendObj.SetActive(true);
        } else {
            recommendObj.SetActive(false);
        }
    }
}
