/// <summary>
/// L(): the localised text of a text key, through LanguageManager.
/// </summary>
public static class TextKeyExtension
{
    public static string L(this EnumTextKey key)
    {
        return Singleton<LanguageManager>.Instance.GetStringByKey(key);
    }

    public static string L(this string key)
    {
        return Singleton<LanguageManager>.Instance.GetStringByKey(key);
    }
}
