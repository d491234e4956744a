
/// <summary>
/// Base for activities shown as entrance icons. It keeps the entrance id, which GetTableEntrance
/// uses to look up the entrance table row, plus whether the icon was added to the panel and the
/// icon view set through SetIcon. isIconLoading is a public flag for callers.
/// </summary>
public class IconActivity : ActivityBase 
{
    private int m_EntranceId;
    private bool m_IsAddToPanel;
    private ActivityEntranceIcon m_Icon;

    public bool isIconLoading;

    public IconActivity(EnumActivityType type, TableActivity activityData) : base(type, activityData)
    {
    }

    public TableEntrance GetTableEntrance()
    {
        return TableManager.GetEntranceByID(EntranceId);
    }

    public int EntranceId
    {
        get { return m_EntranceId; }
        set { m_EntranceId = value; }
    }

    public bool IsAddToPanel
    {
        get { return m_IsAddToPanel; }
        set { m_IsAddToPanel = value; }
    }

    public ActivityEntranceIcon Icon
    {
        get { return m_Icon; }
    }

    public void SetIcon(ActivityEntranceIcon icon)
    {
        m_Icon = icon;
    }
}
