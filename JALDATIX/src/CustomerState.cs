/// <summary>
/// Where a customer's AI is in its visit; the behaviour tree runs the branch of the current one.
/// </summary>
public enum CustomerState
{
    EnterRoom,
    AtBar,
    Leave,
    OutRoom,
}
