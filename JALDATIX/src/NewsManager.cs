using System.Collections.Generic;

/// <summary>
/// The news the settings screen shows: which news items the player has seen (their ids are in the
/// save).
/// </summary>
public class NewsManager
{
    /// <summary>
    /// The news items on offer now. The first commit holds no news source (no table, no server call), so the
    /// list stays empty and every item counts as shown.
    /// </summary>
    private readonly List<int> m_NewsIds = new List<int>();

    /// <summary>
    /// True when every news item on offer has been seen, so the settings button needs no red point.
    /// </summary>
    public bool NewsShown
    {
        get
        {
            List<int> seen = SingletonPersistent<StorageManager>.Instance.GetStorage().news.newsIds;
            for (int i = 0; i < m_NewsIds.Count; i++)
            {
                if (seen == null || !seen.Contains(m_NewsIds[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Forgets which news were seen (a new list is assigned, so the save notices the change).
    /// </summary>
    public void ClearStorage()
    {
        SingletonPersistent<StorageManager>.Instance.GetStorage().news.newsIds = new List<int>();
    }
}
