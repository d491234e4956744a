/// <summary>
/// 作为 LevelBeginController 的扩展控制器，提供临时关卡的信息显示。
/// </summary>
public class BonusLevelBeginController : LevelBeginController
{
    /// <summary>
    /// Refreshes every prop entry once at startup, and does nothing when the list is unset.
    /// </summary>
    protected void Start()
    {
        if (m_Props != null)
        {
            m_Props.ForEach(obj => obj.Refresh());
        }
    }

    protected override void OnDestroy()
    {
        // get rid of base logic.
    }


    protected override void RefreshUI()
    {
        // bonus level tips.
        m_IsBonusLevel = true;

        // extract extra data.
        int mapId = m_BeginData.map.id;
        // The level row is looked up through the map's own table manager, using the map id and the
        // timeline id from the begin data.
        int levelId = m_BeginData.timeLine.id;
        var map = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
        var level = map.tableManager.GetLevelByID(levelId);

        // stars display.
        string starPart = "";
        var bonusData = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        if (bonusData != null)
        {
            // Shows the next star position over the level count: GetStars() returning 2 with 5
            // entries in lvs gives "3/5". Without bonus data the title ends in a space with no
            // count.
            starPart = $"{bonusData.GetStars() + 1}/{bonusData.lvs.Count}";
        }
        m_Title.text = $"{Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_starlevel_leveltitle)} {starPart}";


        int timeout = level.timeout;
        // Spin levels ignore the table timeout and use the number of timeline items instead, so 8
        // items give a timeout of 8.
        if (level.mode == (int)GameMode.Spin)
        {
            // default timeout (spin time)
            timeout = m_BeginData.timeLine.leveltimelineitems.Count;
        }
        m_ModeController.Init((GameMode)level.mode, timeout, true);
        m_PrimaryController.Init((GoalMode)level.goal, level.goalValue);
        if (m_TargetController != null)
        {
            m_TargetController.ShowTarget(level.target);
        }
        CreateBuffers(false);
    }

}
