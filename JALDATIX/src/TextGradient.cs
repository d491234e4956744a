/*
 * Recolors a UI Text mesh with a vertical three-stop gradient: each vertex's height is normalized
 * between the lowest and highest vertex, then mapped through bottomColor, a halfway blend, and
 * topColor. center sets where the halfway color sits along that height.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextGradient : BaseMeshEffect
{
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }
        
        int count = vh.currentVertCount;
        if (count == 0)
            return;
        
        // Vertices are copied out first because the min and max height must be known before any
        // color can be computed.
        List<UIVertex> vertList = new List<UIVertex>();
        for (int i = 0; i < count; i++) 
        {
            UIVertex vertex = new UIVertex();
            vh.PopulateUIVertex(ref vertex, i);
            vertList.Add(vertex);
        }
        
        float highPos   = vertList[0].position.y;
        float bottomPos = vertList[0].position.y;
        for (int i = 1; i < count; i++) 
        {
            float y = vertList[i].position.y;
            if (y > highPos) 
            {
                highPos = y;
            }
            else if (y < bottomPos) 
            {
                bottomPos = y;
            }
        }
        
        float height = highPos - bottomPos;
        for (int i = 0; i < count; i++) 
        {
            UIVertex vertex  = vertList[i];
            // Example: with the lowest vertex at y 0 and the highest at 20, a vertex at y 5 gets
            // 0.25 as its position along the height.
            Color32 color = CenterColor(bottomColor, topColor, (vertex.position.y - bottomPos)/height);
            vertex.color = color;
            
            vh.SetUIVertex(vertex, i);
        }
    }


    /// <summary>
    /// 更通常3段的渐变色
    /// Gradient color with 3 stages, rather than 2.
    /// @bc Bottom Color
    /// @tc Top Color
    /// @time time of color changes 
    /// </summary>
    Color32 CenterColor(Color32 bc, Color32 tc, float time)
    {
        // With center at 0 or 1, every vertex gets a flat bottom or top color.
        if (center == 0) 
        {
            return bc;
        }
        if (center == 1)
        {
            return tc;
        }
        // The middle stop is always the 50% blend of the two fields, regardless of center.
        // Example: center 0.5 and time 0.25 gives a 0.5 blend of bottomColor and that middle
        // color.
        Color32 circleColor = Color32.Lerp(bottomColor, topColor, 0.5f);
        Color32 retColor    = tc;
        if (time < center) 
        {
            retColor = Color32.Lerp(bottomColor, circleColor, time / center);	
        } 
        else 
        {
            retColor = Color32.Lerp(circleColor, topColor, (time - center) / (1 - center));
        }
        
        return retColor;
    }
    
    public Color32 topColor = Color.white;
    public Color32 bottomColor = Color.black;
    [Range(0,1)]
    public  float center = 0.5f;
}
