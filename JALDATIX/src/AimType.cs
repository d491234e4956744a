/// <summary>
/// Where a customer is walking to: nowhere, its seat at the bar, or the exit.
/// </summary>
public enum AimType
{
    None,
    Bar,
    Exit,
}
