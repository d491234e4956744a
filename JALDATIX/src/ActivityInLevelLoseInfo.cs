/// <summary>
/// Holds one activity's task type and progress count for the level-lost popup.
/// </summary>
public class ActivityInLevelLoseInfo
{
    public ActivityTaskType Type;
    public EnumActivityType ActivityType;
    public int ProgressNum = 0;
}
