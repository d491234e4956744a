namespace JALDATIX.Framework.TimerUtil
{
    /// <summary>
    /// A handle to one of the game's timers (TimerScheduler): Start, StartNextFrame, Stop,
    /// IsActive.
    /// </summary>
    public struct Timer
    {
        readonly int m_Id;

        Timer(int id)
        {
            m_Id = id;
        }

        /// <summary>
        /// Calls callback after delaySeconds of real time; with loop, every delaySeconds until
        /// stopped.
        /// </summary>
        public static Timer Start(float delaySeconds, TimerScheduler.Callback callback, bool loop = false)
        {
            return new Timer(TimerScheduler.Add(delaySeconds, callback, loop));
        }

        /// <summary>
        /// Calls callback once, on the next frame.
        /// </summary>
        public static Timer StartNextFrame(TimerScheduler.Callback callback)
        {
            return new Timer(TimerScheduler.Add(0f, callback, false));
        }

        /// <summary>
        /// True until a one-shot timer has fired or the timer is stopped.
        /// </summary>
        public bool IsActive
        {
            get { return m_Id != 0 && TimerScheduler.Contains(m_Id); }
        }

        public void Stop()
        {
            if (m_Id != 0)
            {
                TimerScheduler.Remove(m_Id);
            }
        }

        public static bool operator ==(Timer a, Timer b)
        {
            return a.m_Id == b.m_Id;
        }

        public static bool operator !=(Timer a, Timer b)
        {
            return a.m_Id != b.m_Id;
        }

        public override bool Equals(object obj)
        {
            return obj is Timer && ((Timer)obj).m_Id == m_Id;
        }

        public override int GetHashCode()
        {
            return m_Id;
        }
    }
}
