/*
 * Caches Spine atlas text and texture by asset name and hands them to one waiting callback at a
 * time. A cache hit answers at once. A miss loads through ResourceManager, stores the result and
 * calls back only if the request is still the one held in onLoaded. Clean empties the cache and
 * drops loads in flight until Start is called.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AvatarPool : Singleton<AvatarPool>
{
    Dictionary<string, TextAsset> atlasMap = new Dictionary<string, TextAsset>();
    Dictionary<string, Texture2D> textureMap = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Only the newest pending callback is held. A later request replaces it and a cache hit clears
    /// it, so earlier callers never hear back.
    /// </summary>
    private Action<TextAsset, Texture2D> onLoaded = null;

    bool isRunning = true;

    public void GetSpineAtlas(string assetName, Action<TextAsset, Texture2D> callback)
    {
        if (atlasMap.ContainsKey(assetName))
        {
            onLoaded = null;
            callback.Invoke(atlasMap[assetName], textureMap[assetName]);
            return;
        }
        onLoaded = callback;
        ResourceManager.LoadAvatarClothes(assetName, (atlasText, texture) =>
        {
            // Clean sets this false, and loads that finish afterwards are dropped without being
            // cached.
            if (!isRunning)
            {
                return;
            }
            if(!atlasMap.ContainsKey(assetName))
            {
                atlasMap.Add(assetName, atlasText);
                textureMap.Add(assetName, texture);
            }
            // Only the request still waiting gets the asset, also when an earlier load of the same
            // asset has already filled the cache.
            if (onLoaded != null && onLoaded == callback)
            {
                onLoaded.Invoke(atlasText, texture);
                onLoaded = null;
            }
        });
    }

    public void PreLoad(string assetName, TextAsset atlasText, Texture2D texture)
    {
        atlasMap.AddOrModify(assetName, atlasText);
        textureMap.AddOrModify(assetName, texture);
    }

    public void Clean()
    {
        isRunning = false;
        onLoaded = null;
        atlasMap.Clear();
        textureMap.Clear();
    }

    public void Start()
    {
        isRunning = true;
    }
}
