namespace JALDATIX.Framework
{
    /// <summary>
    /// Each tick the condition is asked first (unless the body is still running from an earlier
    /// tick); when it returns exitResult the loop ends with SUCCESS. Otherwise the body runs one
    /// pass and the loop reports RUNNING, so the next pass comes on the next tick. A body that
    /// fails or breaks ends the loop with that result.
    /// </summary>
    public class BTreeWhileNode : BTreeBaseNode
    {
        private readonly BTreeBaseNode m_Condition;
        private readonly BTreeBaseNode m_Body;
        private readonly BTreeResult m_ExitResult;
        private bool m_BodyRunning;

        BTreeWhileNode(string name, BTreeBaseNode condition, BTreeBaseNode body, BTreeResult exitResult) : base(name)
        {
            m_Condition = condition;
            m_Body = body;
            m_ExitResult = exitResult;
        }

        public static BTreeWhileNode Create(string name, BTreeBaseNode condition, BTreeBaseNode body, BTreeResult exitResult)
        {
            return new BTreeWhileNode(name, condition, body, exitResult);
        }

        public override BTreeType Type
        {
            get { return BTreeType.While; }
        }

        public override BTreeResult Run(BTreeInput input, float dt)
        {
            if (!m_BodyRunning)
            {
                BTreeResult check = m_Condition != null ? m_Condition.Run(input, dt) : BTreeResult.SUCCESS;
                if (check == BTreeResult.RUNNING)
                {
                    return BTreeResult.RUNNING;
                }
                if (check == m_ExitResult)
                {
                    Reset();
                    return BTreeResult.SUCCESS;
                }
                if (check == BTreeResult.BREAK)
                {
                    Reset();
                    return check;
                }
            }

            BTreeResult result = m_Body != null ? m_Body.Run(input, dt) : BTreeResult.SUCCESS;
            if (result == BTreeResult.RUNNING)
            {
                m_BodyRunning = true;
                return BTreeResult.RUNNING;
            }
            m_BodyRunning = false;
            if (result == BTreeResult.FAILURE || result == BTreeResult.BREAK)
            {
                Reset();
                return result;
            }
            return BTreeResult.RUNNING;
        }

        public override void Reset()
        {
            m_BodyRunning = false;
            if (m_Condition != null)
            {
                m_Condition.Reset();
            }
            if (m_Body != null)
            {
                m_Body.Reset();
            }
        }

        public override BTreeBaseNode Clone()
        {
            return new BTreeWhileNode(m_Name, CloneOf(m_Condition), CloneOf(m_Body), m_ExitResult);
        }
    }
}
