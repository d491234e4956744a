/// <summary>
/// Entry button for dress-up. While the feature is locked it hides itself. Otherwise it shows the
/// avatar red-point count and refreshes it on each avatar red-point refresh event.
/// </summary>
public class DressUpEntryBtn : RedPointEntryBtn,IEventHandler<RedPointRefreshEvent>
{
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // A locked button is deactivated and never subscribes to refresh events.
        if(IsLocked())
        {
            gameObject.SetActive(false);
            return;
        }
        EventManager.Instance.Subscribe<RedPointRefreshEvent>(this);
    }
    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<RedPointRefreshEvent>(this);
    }
    public override void RefreshRedPoint()
    {
        base.RefreshRedPoint();
        int num = AvatarController.GetRedPointNum();
        // Any positive count shows a number badge; zero hides it.
        if (num > 0)
        {
            redPointCtrl.Show(new RedPointData() { Type = RedPointType.Number, Num = num });
        }
        else
        {
            redPointCtrl.Hide();
        }
    }

    bool IsLocked()
    {
        bool flag = false;
        MapLevel levelData = Singleton<Globals>.Instance.V.avatarUnlock;
        // With no unlock level configured, the feature counts as unlocked.
        if (levelData != null)
        {
            var mapStorage = StorageMapExtension.GetStorageMap(SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy, levelData.mapId, true);
            if (mapStorage != null)
            {
                WorldLevelData newestLevel = Singleton<MainDataManager>.Instance.GetNewestLevel(levelData.mapId, true);
                // Locked when the unlock map has no newest level or CompareLevel against the
                // unlock level returns 1. A map with no storage is locked as well.
                if (newestLevel == null || newestLevel.CompareLevel(levelData.levelId) == 1)
                {
                    flag = true;
                }
            }
            else
            {
                flag = true;
            }
        }
        return flag;
    }
    public void OnNotify(RedPointRefreshEvent message)
    {
        // Refresh events for other red-point types are ignored.
        if (message.redPointType != RedPointRefreshType.Avata)
        {
            return;
        }
        RefreshRedPoint();
    }

}
