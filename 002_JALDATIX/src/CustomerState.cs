// Where a customer's AI is in its visit; the behaviour tree runs the branch of the current one.
public enum CustomerState
{
    EnterRoom,
    AtBar,
    Leave,
    OutRoom,
}
