/*
 * Runs one child per tick, picked from a dictionary by the key a selector computes from the input
 * and dt, and remembers the last key to spot changes. Reset forgets the key and resets every
 * branch; Clone clones each branch but keeps the same selector delegate.
 */
using System;
using System.Collections.Generic;

namespace JALDATIX.Framework
{
    /// <summary>
    /// When the key changes, the branch left behind is reset, so coming back to it starts it over.
    /// A key without a branch gives FAILURE.
    /// </summary>
    public class BTreeSwitchNode<T> : BTreeBaseNode
    {
        private readonly Func<BTreeInput, float, T> m_Selector;
        private readonly Dictionary<T, BTreeBaseNode> m_Branches;
        /// <summary>
        /// Tells a first key apart from one that merely equals default(T).
        /// </summary>
        private bool m_HasKey;
        private T m_Key;

        BTreeSwitchNode(string name, Func<BTreeInput, float, T> selector, Dictionary<T, BTreeBaseNode> branches) : base(name)
        {
            m_Selector = selector;
            m_Branches = branches ?? new Dictionary<T, BTreeBaseNode>();
        }

        public static BTreeSwitchNode<T> Create(string name, Func<BTreeInput, float, T> selector, Dictionary<T, BTreeBaseNode> branches)
        {
            return new BTreeSwitchNode<T>(name, selector, branches);
        }

        public override BTreeType Type
        {
            get { return BTreeType.Switch; }
        }

        public override BTreeResult Run(BTreeInput input, float dt)
        {
            if (m_Selector == null)
            {
                // With no selector every tick fails and no key is kept.
                return BTreeResult.FAILURE;
            }
            T key = m_Selector(input, dt);
            if (!m_HasKey || !EqualityComparer<T>.Default.Equals(key, m_Key))
            {
                BTreeBaseNode left;
                // For keys A, A, B, A the third tick resets A's branch and the fourth resets B's,
                // so A starts over instead of resuming.
                if (m_HasKey && m_Branches.TryGetValue(m_Key, out left) && left != null)
                {
                    left.Reset();
                }
                // The key is kept even when no branch matches, so each later tick fails until the
                // selector returns a key that has a branch.
                m_Key = key;
                m_HasKey = true;
            }

            BTreeBaseNode branch;
            if (!m_Branches.TryGetValue(key, out branch) || branch == null)
            {
                return BTreeResult.FAILURE;
            }
            // A branch that finishes is not reset here; it is reset only when the key moves off it
            // or on Reset.
            return branch.Run(input, dt);
        }

        public override void Reset()
        {
            m_HasKey = false;
            m_Key = default(T);
            foreach (BTreeBaseNode branch in m_Branches.Values)
            {
                if (branch != null)
                {
                    branch.Reset();
                }
            }
        }

        public override BTreeBaseNode Clone()
        {
            Dictionary<T, BTreeBaseNode> branches = new Dictionary<T, BTreeBaseNode>();
            foreach (KeyValuePair<T, BTreeBaseNode> pair in m_Branches)
            {
                branches.Add(pair.Key, CloneOf(pair.Value));
            }
            return new BTreeSwitchNode<T>(m_Name, m_Selector, branches);
        }
    }
}
