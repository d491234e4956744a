/*
 * Shows a pooled next-map or back-to-previous-map control under this root, chosen by isNext, and
 * returns it to WorldPool on recycle.
 */
using UnityEngine;

/// <summary>
/// 下一张地图，或，返回上一张地图。
/// </summary>
public class WorldNextOrBackRoot : WorldRoot
{
    public bool isNext = false;
    public WorldNextOrBackController controller;

    public override void Show()
    {
        if (this.controller != null)
            return;

        Singleton<WorldPool>.Instance.Create((item) =>
        {
            // If a controller was attached while creation was pending, the new item goes straight
            // back to the pool.
            if (this.controller != null)
            {
                Singleton<WorldPool>.Instance.Recycle(item);
                return;
            }
            this.controller = item;
            this.controller.transform.SetParent(this.transform);
            this.controller.transform.Reset();
            if (this.controller != null)
            {
                this.controller.Init(isNext);
            }
        });
    }

    public override void Recycle()
    {
        base.Recycle();
        if (this.controller != null)
        {
            Singleton<WorldPool>.Instance.Recycle(this.controller);
            this.controller = null;
        }
    }
}
