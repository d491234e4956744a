/*
 * Adds each tick's dt to m_Elapsed and clears it on finishing, so the node can wait again when it
 * is reached later.
 */
namespace JALDATIX.Framework
{
    /// <summary>
    /// Behaviour tree leaf that waits: RUNNING until the given seconds of ticks have passed, then
    /// SUCCESS.
    /// </summary>
    public class BTreeDelayNode : BTreeBaseNode
    {
        private readonly float m_Seconds;
        private float m_Elapsed;

        BTreeDelayNode(string name, float seconds) : base(name)
        {
            m_Seconds = seconds;
        }

        public static BTreeDelayNode Create(string name, float seconds)
        {
            return new BTreeDelayNode(name, seconds);
        }

        public override BTreeType Type
        {
            get { return BTreeType.Decorate; }
        }

        public override BTreeResult Run(BTreeInput input, float dt)
        {
            m_Elapsed += dt;
            // With 1 second and dt 0.4 it gives RUNNING at 0.4 and 0.8 and SUCCESS at 1.2, so it
            // may overshoot by up to one tick; zero or negative seconds succeed on the first tick.
            if (m_Elapsed < m_Seconds)
            {
                return BTreeResult.RUNNING;
            }
            Reset();
            return BTreeResult.SUCCESS;
        }

        public override void Reset()
        {
            m_Elapsed = 0f;
        }

        public override BTreeBaseNode Clone()
        {
            return new BTreeDelayNode(m_Name, m_Seconds);
        }
    }
}
