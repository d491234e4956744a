/*
 * Holds a pooled upgrade controller for one map under this root. Show creates it, Recycle returns
 * it to WorldPool, and a key-claim event naming this map re-initialises it.
 */
using UnityEngine;

public class WorldUpgradeRoot : WorldRoot
{
    public WorldUpgradeController controller;
    public int mapId;

    public void Init(int mapId)
    {
        this.mapId = mapId;
        if (controller != null)
            controller.Init(mapId);
    }

    public override void Recycle()
    {
        if (controller != null)
        {
            Singleton<WorldPool>.Instance.Recycle(controller);
            controller = null;
        }
    }

    public override void Show()
    {
        // Nothing is created while a controller exists, or before Init has set a positive map id.
        if (controller != null || mapId <= 0)
            return;

        Singleton<WorldPool>.Instance.Create(delegate (WorldUpgradeController item)
        {
            // If a controller is already attached when this callback runs, the new item goes
            // straight back to the pool, so only one controller stays under this root.
            if (controller != null)
            {
                Singleton<WorldPool>.Instance.Recycle(item);
            }
            else
            {
                controller = item;
                controller.transform.SetParent(transform);
                controller.transform.Reset();
                if (controller != null)
                    controller.Init(mapId);
            }
        });
    }

    public override void OnNotify(WorldKeyClaimedEvent data)
    {
        // Only events whose upgradeMapId matches this root's map refresh the controller.
        if (data == null || data.upgradeMapId != mapId)
            return;

        if (controller != null)
            controller.Init(mapId);
    }

    public void ForceRefresh()
    {
        if (controller != null)
            controller.Init(mapId);
    }
}
