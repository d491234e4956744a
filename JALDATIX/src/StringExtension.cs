public static class StringExtension
{
    /// <summary>
    /// True for null, empty or only white space.
    /// </summary>
    public static bool IsEmptyString(this string text)
    {
        return string.IsNullOrWhiteSpace(text);
    }
}
