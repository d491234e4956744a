/// <summary>
/// Build flavour that Config picks the server addresses and the app secret by.
/// </summary>
public enum BuildStatus
{
    DEBUG,
    RELEASE,
    LOG,
    ONLINE,
    TEST,
}
