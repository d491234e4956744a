/*
 * Small serializable records used as nested values inside table rows, such as the items in
 * TableTimeline's list; each holds only public fields for JSON filling.
 */
using System;
using Object = UnityEngine.Object;

[Serializable]
public class CommonGroup
{
    public string name;
    public string group;
}

[Serializable]
public class GroupAB
{
    public string group;
    public string g;
}

[Serializable]
public class IdWeight
{
    public int id;
    public int weight;
}

[Serializable]
public class IntRegion
{
    public int min;
    public int max;
}

[Serializable]
public class LevelTimelineItem
{
    public float time;
    public int customerType;
    public int[] foods;
}

[Serializable]
public class MapGroup
{
    public int id;
    public string group;
}

[Serializable]
public class SlotSpriteData
{
    public string slot;
    public string sprite;
}
