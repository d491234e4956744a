// A customer's state while it is still choosing what to order: it takes no service, so taps do nothing.
public class CustomerThinkingState : CustomerBarState
{
}
