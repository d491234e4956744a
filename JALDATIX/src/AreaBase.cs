using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Map builds one per AreaData and sets CookContent once the cooker prefab has loaded, so
/// CookContent stays null until then (and for areas without a cooker). A tap that lands on the
/// cooker queues a CookTask: the waiter walks to the area's service tiles and works the cooker.
/// </summary>
public class AreaBase
{
    public AreaData data;

    public AreaBase(AreaData data)
    {
        this.data = data;
    }

    public Content CookContent { get; set; }

    public int AreaId
    {
        get { return data != null ? data.id : -1; }
    }

    /// <summary>
    /// Draws the cooker at its tile row's order, so rows nearer the bottom of the screen draw on
    /// top; the tap marker uses this order + 1.
    /// </summary>
    public void RefreshSortedOrder()
    {
        if (CookContent == null || data == null || LevelManager.Instance == null)
        {
            return;
        }
        Map map = LevelManager.Instance.GetMap();
        if (map == null || map.data == null)
        {
            return;
        }
        CookContent.SortedOrder = map.GetOrderByTile(data.p);
    }

    /// <summary>
    /// Finger down: reports a hit on the cooker's collider so the customers behind it do not take
    /// the touch. Uses the side-effect free test, since a group's IsTouched queues a sub-cooker.
    /// </summary>
    public bool OnTouchBegan(Vector3 worldPosition)
    {
        Content content = CookContent;
        if (content == null || content.IsLocked)
        {
            return false;
        }
        return content.IsTouchedPure(worldPosition);
    }

    /// <summary>
    /// Finger up (also the robot's tap): on a hit the cooker plays its touch feedback, shows the tap
    /// marker and the waiter gets a task to come and use it. Locked cookers ignore taps.
    /// </summary>
    public bool OnTouchEnded(Vector3 worldPosition)
    {
        Content content = CookContent;
        if (content == null || content.IsLocked || !content.IsTouched(worldPosition))
        {
            return false;
        }

        content.OnTouched();
        Waiter waiter = LevelManager.Instance != null ? LevelManager.Instance.GetWaiter() : null;
        if (waiter != null)
        {
            content.SetClickCheck(content);
            waiter.AddTask(new CookTask(waiter, this));
        }
        return true;
    }

    /// <summary>
    /// The tiles the waiter may stand on to use this area; the area's own tile when none are set.
    /// </summary>
    public List<Tile2> GetServiceTiles()
    {
        List<Tile2> tiles = new List<Tile2>();
        if (data != null)
        {
            if (data.ses != null && data.ses.Count > 0)
            {
                tiles.AddRange(data.ses);
            }
            else
            {
                tiles.Add(data.p);
            }
        }
        return tiles;
    }
}
