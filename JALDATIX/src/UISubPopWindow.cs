/// <summary>
/// A pop window shown inside the current pop window; it hides and shows with its parent and is
/// destroyed when it closes.
/// </summary>
public class UISubPopWindow : UIPopWindow
{
    private UIPopWindow m_ParentWindow;

    /// <summary>
    /// True from the first OnOpened until the window closes, also while its parent hides it; the
    /// parent shows again only the sub windows that are still open.
    /// </summary>
    public bool IsActivity { get; private set; }

    protected override UIType GetUITpye()
    {
        return UIType.SubPopWindow;
    }

    public void SetParent(UIPopWindow parent)
    {
        m_ParentWindow = parent;
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        IsActivity = true;
    }

    public override void OnHideBack()
    {
        bool closing = m_IsClose;
        base.OnHideBack();
        if (closing)
        {
            IsActivity = false;
            if (m_ParentWindow != null)
            {
                m_ParentWindow.RemoveSubWindow(this);
                m_ParentWindow = null;
            }
            Release();
        }
    }
}
