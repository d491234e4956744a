/*
 * Parses an "x-y" string into the mask center that the ShowMask guide action uses.
 */
using System;
using UnityEngine;

public class GuideMaskConfig
{
    public Vector2 center = Vector2.zero; //位置

    /// <summary>
    /// For example, "120-300" gives (120, 300). Null, empty or a single part leaves (0, 0), and a
    /// part that fails to parse becomes 0.
    /// </summary>
    public static GuideMaskConfig Parse(string config)
    {
        GuideMaskConfig gconfig = new GuideMaskConfig();
        if (!String.IsNullOrEmpty(config))
        {
            String[] confs = config.Split(new char[] { '-' });
            if (confs.Length >= 2)
            {
                int x = 0;
                int y = 0;
                int.TryParse(confs[0], out x);
                int.TryParse(confs[1], out y);
                gconfig.center.x = x;
                gconfig.center.y = y;
            }
        }

        return gconfig;
    }
}
