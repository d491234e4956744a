/*
 * Loads streaming assets with WWW inside coroutines, joining each path under Const.LocalUrl.
 * LoadText fetches each entry of a key-to-relative-path map one at a time and, once all have
 * finished, passes a new key-to-text map to the callback. LoadAudioAsync fetches one file and
 * hands its AudioClip to the callback. Both run as coroutines on this MonoBehaviour, so
 * deactivating or destroying its GameObject stops any pending load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StreamingAssetLoader : MonoBehaviour
{
    public void LoadText(Dictionary<string,string> assetPathMap, Action<Dictionary<string, string>> onLoaded) 
    {
        StartCoroutine(LoadTextAsync(assetPathMap, onLoaded));
    }

    private IEnumerator LoadTextAsync(Dictionary<string, string> assetPathMap, Action<Dictionary<string, string>> onLoaded)
    {
        Dictionary<string, string> assetMap = new Dictionary<string, string>();

        // Keys are copied into a list so Pop can remove one per pass without touching the caller's
        // dictionary; the loop ends once the list is empty.
        List<string> assetPathList = new List<string>(assetPathMap.Keys);
        while (null != assetPathList && assetPathList.Count > 0)
        {
            string assetKey = assetPathList.Pop();
            string path = Path.Combine(JALDATIX.Framework.Const.LocalUrl, assetPathMap[assetKey]);

            WWW www = new WWW(path);        
            // Each request finishes before the next one starts, so the loads run in sequence.
            yield return www;

            // Keys come from the input dictionary, so Add never meets a duplicate.
            assetMap.Add(assetKey, www.text);
        }

        // With an empty map the loop never yields, so onLoaded runs with an empty dictionary
        // before LoadText returns.
        onLoaded(assetMap);
    }

    public void LoadAudioAsync(string assetPath, Action<AudioClip> onLoaded) 
    {
        StartCoroutine(_LoadAudioAsync(assetPath, onLoaded));
    }

    private IEnumerator _LoadAudioAsync(string assetPath, Action<AudioClip> onLoaded) 
    {
        string path = Path.Combine(JALDATIX.Framework.Const.LocalUrl, assetPath);        
        WWW www = new WWW(path);        
        yield return www;
        // The two false arguments ask for a 2D, non-streaming clip.
        onLoaded(www.GetAudioClip(false, false));
    }
}
