// The game's timers reached through a TimerUtil prefix (TimerUtil.Timer.StartNextFrame).
using JALDATIX.Framework.TimerUtil;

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
