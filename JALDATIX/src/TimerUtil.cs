using JALDATIX.Framework.TimerUtil;

/// <summary>
/// The game's timers reached through a TimerUtil prefix (TimerUtil.Timer.StartNextFrame).
/// </summary>
public static class TimerUtil
{
    public static class Timer
    {
        public static global::JALDATIX.Framework.TimerUtil.Timer StartNextFrame(TimerScheduler.Callback callback)
        {
            return global::JALDATIX.Framework.TimerUtil.Timer.StartNextFrame(callback);
        }
    }
}
