using System.Collections.Generic;

namespace JALDATIX.Framework
{
    /// <summary>
    /// A RUNNING child holds the sequence there until a later tick. FAILURE or BREAK from a child
    /// ends the sequence with that result; when the last child succeeds the sequence succeeds. NONE
    /// counts as nothing done and moves on. Either way it then starts again from the first child.
    /// </summary>
    public class BTreeSequenceNode : BTreeBaseNode
    {
        private readonly List<BTreeBaseNode> m_Children;
        private int m_Index;

        BTreeSequenceNode(string name, List<BTreeBaseNode> children) : base(name)
        {
            m_Children = children ?? new List<BTreeBaseNode>();
        }

        public static BTreeSequenceNode Create(string name, List<BTreeBaseNode> children)
        {
            return new BTreeSequenceNode(name, children);
        }

        public override BTreeType Type
        {
            get { return BTreeType.Sequence; }
        }

        public override BTreeResult Run(BTreeInput input, float dt)
        {
            while (m_Index < m_Children.Count)
            {
                BTreeBaseNode child = m_Children[m_Index];
                BTreeResult result = child != null ? child.Run(input, dt) : BTreeResult.NONE;
                if (result == BTreeResult.RUNNING)
                {
                    return BTreeResult.RUNNING;
                }
                if (result == BTreeResult.FAILURE || result == BTreeResult.BREAK)
                {
                    Reset();
                    return result;
                }
                m_Index++;
            }
            Reset();
            return BTreeResult.SUCCESS;
        }

        public override void Reset()
        {
            m_Index = 0;
            for (int i = 0; i < m_Children.Count; i++)
            {
                if (m_Children[i] != null)
                {
                    m_Children[i].Reset();
                }
            }
        }

        public override BTreeBaseNode Clone()
        {
            List<BTreeBaseNode> children = new List<BTreeBaseNode>(m_Children.Count);
            for (int i = 0; i < m_Children.Count; i++)
            {
                children.Add(CloneOf(m_Children[i]));
            }
            return new BTreeSequenceNode(m_Name, children);
        }
    }
}
