/*
 * Anchors one logic level on the world map and attaches a pooled WorldLevelController only while
 * the level is shown. Init stores the level data and re-initialises any current controller. Show
 * takes a controller from WorldPool, Recycle resets and returns it, and a key-claimed event for
 * this level re-initialises it with the flag set to true.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡
/// </summary>
public class WorldLevelRoot : WorldRoot
{
    public WorldLevelController controller;

    protected WorldLevelData data;

    public bool IsLogicLevel(int logicLevelId)
    {
        if (data == null)
            return false;
        return data.logicId == logicLevelId;
    }

    public void Init(WorldLevelData data)
    {
        this.data = data;
        if (this.controller != null)
        {
            this.controller.Init(data, false);
        }
    }

    /// <summary>
    /// 回收
    /// </summary>
    public override void Recycle()
    {
        if (this.controller != null)
        {
            this.controller.Reset();
            Singleton<WorldPool>.Instance.Recycle(this.controller);
            this.controller = null;
        }
    }

    public override void Show()
    {
        if (controller != null)
            return;
        if (data == null)
            return;
        Singleton<WorldPool>.Instance.Create((item) =>
            {
                // A pool callback that arrives after a controller is already attached returns its
                // item, which keeps one controller per root.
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
                    //初始化关卡信息
                    this.controller.Init(data, false);
                }
            });
    }

    public override void OnNotify(WorldKeyClaimedEvent data)
    {
        // Events for other logic levels, or events arriving before data is set, are ignored.
        if (this.data == null || data == null || data.logicLevelId != this.data.logicId)
        {
            return;
        }
        if (this.controller != null)
        {
            this.controller.Init(this.data, true);
        }
    }

    public void ForceRefresh()
    {
        if (this.controller != null)
        {
            this.controller.Init(this.data, false);
        }
    }
}
