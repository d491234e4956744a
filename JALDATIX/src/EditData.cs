/*
 * Plain data holders handed to the map editor's states when a mode is entered. The shared base
 * keeps a timer, the selected content, the dragged object and a show-all flag. Each mode subclass
 * adds its selected indexes and the prototype lists it edits, for areas, the prepare spot,
 * customer dinners and static areas.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEditData
{
    public int timer;
    public PrototypeContent selected;
    public MouseDragger dragged;
    public bool showAll = true;
}

#region Area
public class AreaEditItem
{
    public Prototype ptArea;
    public bool isLocked;
    public List<Prototype> ptServices = new List<Prototype>();
}

public class AreaEditData : MapEditData
{
    /// <summary>
    /// Must be a valid index into the map's area list, because ResetAreaContent indexes areas with
    /// it directly.
    /// </summary>
    public int areaIdx;
    public int serviceIdx;
    public List<AreaEditItem> areas = new List<AreaEditItem>();
}
#endregion

#region Prepare
public class PrepareEditData : MapEditData
{
    public Prototype prototype;
}
#endregion

#region CustomerArea
public class CustomerEditItem
{
    public Prototype ptArea;
    public List<Prototype> ptServices = new List<Prototype>();
}

public class CustomerEditData : MapEditData
{
    public int areaIdx;
    public int serviceIdx;
    public List<CustomerEditItem> dinners = new List<CustomerEditItem>();
}
#endregion

#region Static
public class StaticEditData : MapEditData
{
    public int areaIdx;
    public List<Prototype> ptAreas = new List<Prototype>();
}
#endregion
