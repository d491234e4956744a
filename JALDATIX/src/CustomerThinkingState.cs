/// <summary>
/// A customer's state while it is still choosing what to order: it takes no service, so taps do
/// nothing.
/// </summary>
public class CustomerThinkingState : CustomerBarState
{
}
