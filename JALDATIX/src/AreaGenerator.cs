/*
 * Issues area ids that grow by one; Init moves the counter past the largest loaded id, so ids 3
 * and 7 make the next id 8.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaGenerator : Singleton<AreaGenerator>
{
    private int nextId = 1;

    public void Init(List<AreaData> areas)
    {
        nextId = 1;

        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i].id >= nextId)
            {
                nextId = areas[i].id + 1;
            }
        }
    }

    public AreaData CreateArea()
    {
        return new AreaData { id = NextId };
    }

    public int NextId
    {
        // Each read consumes an id, and CreateArea reads it once.
        get { return nextId++; }
    }
}
