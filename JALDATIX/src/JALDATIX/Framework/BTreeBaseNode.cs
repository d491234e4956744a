namespace JALDATIX.Framework
{
    /// <summary>
    /// Run returns RUNNING while the node needs more ticks, SUCCESS or FAILURE when it has finished,
    /// and BREAK to end the whole tick at once (every composite above passes it up and resets).
    /// A node that finishes resets itself, so it starts over on its next run. Nodes keep their
    /// progress, so a node used in two places of a tree must be a Clone.
    /// </summary>
    public abstract class BTreeBaseNode
    {
        protected string m_Name;

        protected BTreeBaseNode(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public abstract BTreeType Type { get; }

        public abstract BTreeResult Run(BTreeInput input, float dt);

        public virtual void Reset()
        {
        }

        public abstract BTreeBaseNode Clone();

        protected static BTreeBaseNode CloneOf(BTreeBaseNode node)
        {
            return node != null ? node.Clone() : null;
        }
    }
}
