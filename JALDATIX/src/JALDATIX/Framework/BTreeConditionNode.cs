/*
 * Chooses between two child nodes by the result of a condition child and keeps driving the chosen
 * one over later ticks through m_Running. Reset clears that choice and resets all three children;
 * Clone builds a copy with its own cloned children and no branch in progress.
 */
namespace JALDATIX.Framework
{
    /// <summary>
    /// Once a branch has started it keeps running on later ticks without asking the condition
    /// again, until it finishes; the node returns the branch's result. A missing branch returns the
    /// condition's own result, so Create(name, check, null, onFail) does nothing while check holds.
    /// </summary>
    public class BTreeConditionNode : BTreeBaseNode
    {
        private readonly BTreeBaseNode m_Condition;
        private readonly BTreeBaseNode m_OnSuccess;
        private readonly BTreeBaseNode m_OnFailure;
        /// <summary>
        /// Null while no branch is in progress; the condition is run only while this is null.
        /// </summary>
        private BTreeBaseNode m_Running;

        BTreeConditionNode(string name, BTreeBaseNode condition, BTreeBaseNode onSuccess, BTreeBaseNode onFailure) : base(name)
        {
            m_Condition = condition;
            m_OnSuccess = onSuccess;
            m_OnFailure = onFailure;
        }

        public static BTreeConditionNode Create(string name, BTreeBaseNode condition, BTreeBaseNode onSuccess, BTreeBaseNode onFailure)
        {
            return new BTreeConditionNode(name, condition, onSuccess, onFailure);
        }

        public override BTreeType Type
        {
            get { return BTreeType.Condition; }
        }

        public override BTreeResult Run(BTreeInput input, float dt)
        {
            if (m_Running == null)
            {
                // A null condition counts as SUCCESS, so the success branch is taken.
                BTreeResult check = m_Condition != null ? m_Condition.Run(input, dt) : BTreeResult.SUCCESS;
                if (check == BTreeResult.RUNNING)
                {
                    return BTreeResult.RUNNING;
                }
                if (check == BTreeResult.BREAK)
                {
                    // BREAK resets all children, so the next tick starts over from the condition.
                    Reset();
                    return check;
                }
                // Any settled result other than FAILURE, such as NONE, picks the success branch.
                m_Running = check == BTreeResult.FAILURE ? m_OnFailure : m_OnSuccess;
                if (m_Running == null)
                {
                    return check;
                }
            }

            BTreeResult result = m_Running.Run(input, dt);
            if (result != BTreeResult.RUNNING)
            {
                // Clearing the branch makes the next tick ask the condition again; with SUCCESS
                // and a branch giving RUNNING, RUNNING, SUCCESS, the node returns the same three
                // results and runs the condition only on the first tick.
                Reset();
            }
            return result;
        }

        public override void Reset()
        {
            m_Running = null;
            if (m_Condition != null)
            {
                m_Condition.Reset();
            }
            if (m_OnSuccess != null)
            {
                m_OnSuccess.Reset();
            }
            if (m_OnFailure != null)
            {
                m_OnFailure.Reset();
            }
        }

        public override BTreeBaseNode Clone()
        {
            return new BTreeConditionNode(m_Name, CloneOf(m_Condition), CloneOf(m_OnSuccess), CloneOf(m_OnFailure));
        }
    }
}
