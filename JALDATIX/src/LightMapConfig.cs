/*
 * At startup, replaces the scene's lightmap list with the assigned textures as color lightmaps; a
 * null or empty array leaves existing lightmap settings untouched.
 */
using UnityEngine;

/// <summary>
/// 这个脚本用来标记需要设置的光照贴图
/// </summary>
public class LightMapConfig : MonoBehaviour
{
    //烘焙过的光照数据
    public Texture2D[] lightmaps;
    void Start()
    {
    
        if (lightmaps != null && lightmaps.Length != 0)
        {
            LightmapData[] _lightMapData = new LightmapData[lightmaps.Length];
            for (int i = 0; i < lightmaps.Length; i++)
            {
                _lightMapData[i] = new LightmapData();
                _lightMapData[i].lightmapColor = lightmaps[i];
            }
            LightmapSettings.lightmaps = _lightMapData;
        }
    }
}
