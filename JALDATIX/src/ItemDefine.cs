/// <summary>
/// Item ids of reward letters whose count is a time, not an amount (each id is the number at the
/// end of its name): 18, 20, 21 and 22 hold a duration in seconds, 19 an end time in server
/// seconds.
/// </summary>
public static class ItemDefine
{
    public const int INFO_XSPIN_ALL_TIME_18 = 18;
    public const int XSPIN_END_TIME_19 = 19;
    public const int ELITESPINBAG_ALL_TIME_20 = 20;
    public const int XSPIN_POINT_TIME_21 = 21;
    public const int XSPIT_PACKAGE_CASH_22 = 22;
}
