/// <summary>
/// The level begin of one stage as a window of its own (Level/Prefabs/start), opened with a
/// LevelBeginControllerData: the pause menu's restart and the debug console's play level.
/// </summary>
public class LevelBeginWindowController : UIPopWindow
{
    public LevelBeginController m_LevelBegin;

    /// <summary>
    /// The root LevelBeginController takes; it holds no tabs, so this window offers no upgrade.
    /// </summary>
    public LevelBeginAndUpgradeController m_Root;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        m_LevelBegin.Init(m_Root, arg as LevelBeginController.LevelBeginControllerData);
    }
}
