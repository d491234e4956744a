/// <summary>
/// 关卡暂停界面的道具栏的道具，只有已购买的才能选中
/// </summary>
public class LevelPauseBufferController : LevelBeginBufferController
{
    /// <summary>
    /// Set from GetPropsIsState on the first RefreshChoosing only. _inited keeps later refreshes
    /// from overwriting it.
    /// </summary>
    private bool _originChosen;
    private bool _inited;

    protected override void RefreshChoosing(bool isBuyBack)
    {
        InitOriginChosen();
        if (isBuyBack && m_Count > 0)
        {
            // Buying the item back marks it chosen when its count is above 0.
            m_Choose = true;
        }
    }

    private void InitOriginChosen()
    {
        if (_inited)
        {
            return;
        }
        m_Choose = GetPropsIsState();
        _originChosen = m_Choose;
        _inited = true;
    }

    /// <summary>
    /// An item that was chosen from the start ignores clicks.
    /// </summary>
    public override void OnClick()
    {
        if (_originChosen)
        {
            return;
        }
        base.OnClick();
    }

    /// <summary>
    /// True only for items that started unchosen and are chosen now.
    /// </summary>
    public bool ChosenChanged()
    {
        return !_originChosen && m_Choose;
    }
}
