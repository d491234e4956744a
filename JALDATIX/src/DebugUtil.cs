using UnityEngine;

/// <summary>
/// The game's log helpers: format-style messages passed on to UnityEngine.Debug.
/// </summary>
public static class DebugUtil
{
    public static void Log(string format, params object[] args)
    {
        Debug.Log(Format(format, args));
    }

    public static void LogError(string format, params object[] args)
    {
        Debug.LogError(Format(format, args));
    }

    // A message without arguments is printed as it is, so braces in it need no escaping.
    static string Format(string format, object[] args)
    {
        if (format == null || args == null || args.Length == 0)
        {
            return format;
        }
        return string.Format(format, args);
    }
}
