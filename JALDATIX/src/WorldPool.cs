/*
 * Pools four kinds of map UI controllers (level icons, chests, upgrade icons and next-or-back
 * icons), each in its own list. Create hands out a pooled instance after showing it, or loads the
 * matching prefab through ResourceManager.LoadUI. It always answers through a callback, which may
 * come later than Create returns. Recycle hides a controller and adds it to its list unless it is
 * already there. Preload warms the pools by chaining level, key and upgrade warm-ups through
 * callbacks. Clean releases and empties the level, key and upgrade lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldPool : Singleton<WorldPool>
{
    /// <summary>
    /// Per-type lists of hidden controllers; Create and Clean treat null entries as absent.
    /// </summary>
    private List<WorldLevelController> queueLevel = new List<WorldLevelController>();
    private List<WorldKeyController> queueKey = new List<WorldKeyController>();
    private List<WorldUpgradeController> queueUpgrade = new List<WorldUpgradeController>();
    private List<WorldNextOrBackController> queueNextOrBack = new List<WorldNextOrBackController>();

    /// <summary>
    /// The warm-ups run one after another: count level icons, then one key, then one upgrade icon.
    /// Only then is onLoaded called, so it runs after all three prefabs are available.
    /// </summary>
    public void Preload(System.Action onLoaded, int count)
    {
        PreLoadLevel(() =>
        {
            PreLoadKey(() =>
            {
                PreLoadUpgrade(onLoaded, 1);
            }, 1);
        }, count);
    }


    private void PreLoadLevel(System.Action onLoaded, int count)
    {
        Create((WorldLevelController controller) =>
        {
            // Clones the first controller count - 1 times, then recycles the clones and the
            // original. With count 3 and an empty pool, the pool ends with three hidden level
            // icons; a count of 1 or less pools only the one.
            for (int i = 0; i < count - 1; i++)
            {
                WorldLevelController _controller = UnityEngine.Object.Instantiate<WorldLevelController>(controller);
                Recycle(_controller);
            }
            Recycle(controller);
            onLoaded();
        });
    }

    private void PreLoadKey(System.Action onLoaded, int count)
    {
        Create((WorldKeyController controller) =>
        {
            for (int i = 0; i < count - 1; i++)
            {
                WorldKeyController _controller = UnityEngine.Object.Instantiate<WorldKeyController>(controller);
                Recycle(_controller);
            }
            Recycle(controller);
            onLoaded();
        });
    }

    private void PreLoadUpgrade(System.Action onLoaded, int count)
    {
        Create((WorldUpgradeController controller) =>
        {
            for (int i = 0; i < count - 1; i++)
            {
                WorldUpgradeController _controller = UnityEngine.Object.Instantiate<WorldUpgradeController>(controller);
                Recycle(_controller);
            }
            Recycle(controller);
            onLoaded();
        });
    }

    /// <summary>
    /// Null entries are skipped because a destroyed Unity object compares equal to null; each list
    /// is cleared after its entries are released.
    /// </summary>
    public void Clean()
    {
        for (int i = 0; i < queueLevel.Count; i++)
        {
            if (queueLevel[i] != null)
            {
                queueLevel[i].Release();
            }
        }

        queueLevel.Clear();

        for (int i = 0; i < queueKey.Count; i++)
        {
            if (queueKey[i] != null)
            {
                queueKey[i].Release();
            }
        }
        queueKey.Clear();

        for (int i = 0; i < queueUpgrade.Count; i++)
        {
            if (queueUpgrade[i] != null)
            {
                queueUpgrade[i].Release();
            }
        }
        queueUpgrade.Clear();
    }

    public void Create(System.Action<WorldLevelController> onLoaded)
    {
        WorldLevelController controller = null;

        // Takes a pooled instance with Pop when the list is not empty. The null check also catches
        // a pooled entry whose object has been destroyed, which then leads to loading a fresh
        // prefab.
        if (queueLevel.Count > 0)
        {
            controller = queueLevel.Pop();
        }
        if (controller != null)
        {
            controller.Show();
            onLoaded(controller);
        }
        else
        {
            // The prefab arrives through the callback, so onLoaded may run after Create has
            // returned. If the loaded object has no WorldLevelController, onLoaded receives null.
            ResourceManager.LoadUI("map/choose_level/Prefabs/choose_level_icon", (GameObject obj) =>
            {
                controller = obj.GetComponent<WorldLevelController>();
                onLoaded(controller);
            });
        }
    }

    /// <summary>
    /// Same flow as the level overload, using the chest prefab and the key pool.
    /// </summary>
    public void Create(System.Action<WorldKeyController> onLoaded)
    {
        WorldKeyController controller = null;

        if (queueKey.Count > 0)
        {
            controller = queueKey.Pop();
        }
        if (controller != null)
        {
            controller.Show();
            onLoaded(controller);
        }
        else
        {
            ResourceManager.LoadUI("map/choose_level/Prefabs/level_chest", (GameObject obj) =>
            {
                controller = obj.GetComponent<WorldKeyController>();
                onLoaded(controller);
            });
        }
    }

    public void Create(System.Action<WorldUpgradeController> onLoaded)
    {
        WorldUpgradeController controller = null;

        if (queueUpgrade.Count > 0)
        {
            controller = queueUpgrade.Pop();
        }
        if (controller != null)
        {
            controller.Show();
            onLoaded(controller);
        }
        else
        {
            ResourceManager.LoadUI("map/choose_level/Prefabs/upgrade_icon", (GameObject obj) =>
            {
                controller = obj.GetComponent<WorldUpgradeController>();
                onLoaded(controller);
            });
        }
    }

    public void Create(System.Action<WorldNextOrBackController> onLoaded)
    {
        WorldNextOrBackController controller = null;

        if (queueNextOrBack.Count > 0)
        {
            controller = queueNextOrBack.Pop();
        }
        if (controller != null)
        {
            controller.Show();
            onLoaded(controller);
        }
        else
        {
            ResourceManager.LoadUI("map/choose_level/Prefabs/next_or_back_icon", (GameObject obj) =>
            {
                controller = obj.GetComponent<WorldNextOrBackController>();
                onLoaded(controller);
            });
        }
    }

    /// <summary>
    /// Adds the controller only if it is not pooled yet, so recycling twice keeps one entry, but
    /// the controller is hidden either way; null is ignored.
    /// </summary>
    public void Recycle(WorldLevelController controller)
    {
        if (controller == null) return;
        if (queueLevel.Find(rr => rr == controller) == null)
        {
            queueLevel.Add(controller);
        }
        controller.Hide();
    }

    public void Recycle(WorldKeyController controller)
    {
        if (controller == null) return;
        if (queueKey.Find(rr => rr == controller) == null)
        {
            queueKey.Add(controller);
        }
        controller.Hide();
    }

    public void Recycle(WorldUpgradeController controller)
    {
        if (controller == null) return;
        if (queueUpgrade.Find(rr => rr == controller) == null)
        {
            queueUpgrade.Add(controller);
        }
        controller.Hide();
    }

    public void Recycle(WorldNextOrBackController controller)
    {
        if (controller == null) return;
        if (queueNextOrBack.Find(rr => rr == controller) == null)
        {
            queueNextOrBack.Add(controller);
        }
        controller.Hide();
    }
}
