// Where a customer is walking to: nowhere, its seat at the bar, or the exit.
public enum AimType
{
    None,
    Bar,
    Exit,
}
