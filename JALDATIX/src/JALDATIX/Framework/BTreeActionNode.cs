/*
 * Wraps a delegate as a behaviour tree leaf: Create stores it, each Run passes the input and tick
 * time to it and returns its result, and Clone makes a new node that shares the same delegate.
 */
using System;

namespace JALDATIX.Framework
{
    /// <summary>
    /// Behaviour tree leaf that calls an action every tick it runs and returns the action's result.
    /// </summary>
    public class BTreeActionNode : BTreeBaseNode
    {
        private readonly Func<BTreeInput, float, BTreeResult> m_Action;

        BTreeActionNode(string name, Func<BTreeInput, float, BTreeResult> action) : base(name)
        {
            m_Action = action;
        }

        public static BTreeActionNode Create(string name, Func<BTreeInput, float, BTreeResult> action)
        {
            return new BTreeActionNode(name, action);
        }

        public override BTreeType Type
        {
            get { return BTreeType.Action; }
        }

        public override BTreeResult Run(BTreeInput input, float dt)
        {
            // A node built with a null action fails on every run instead of throwing.
            if (m_Action == null)
            {
                return BTreeResult.FAILURE;
            }
            return m_Action(input, dt);
        }

        public override BTreeBaseNode Clone()
        {
            return new BTreeActionNode(m_Name, m_Action);
        }
    }
}
