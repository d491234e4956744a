namespace JALDATIX.Framework
{
    /// <summary>
    /// What a behaviour tree runs for: each node gets it on every tick (a customer's AI derives
    /// from it).
    /// </summary>
    public class BTreeInput
    {
    }
}
