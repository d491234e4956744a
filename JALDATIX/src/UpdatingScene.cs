using System;
using System.Collections;
using System.Collections.Generic;
using JALDATIX.Framework;
using UnityEngine;

/// <summary>
/// Script of the AppLoader scene: starts the game's init, downloads the bundles the boot asks for,
/// and reports loadingFinished once init is done and no download is running.
/// </summary>
public class UpdatingScene : SingletonOnce<UpdatingScene>
{
    public bool loadingFinished;
    private int _downloading = 0;

    void Start()
    {
        SingletonPersistent<GameManager>.Instance.InitGame();
        StartCoroutine(WaitInit());
    }

    IEnumerator WaitInit()
    {
        while (!SingletonPersistent<GameManager>.Instance.IsInited || _downloading > 0)
        {
            yield return null;
        }
        loadingFinished = true;
    }

    /// <summary>
    /// Downloads each bundle short path ("group/name.ab"); the callback gets true when all succeeded.
    /// </summary>
    public void StartDownLoadTask(List<string> bundleNames, Action<bool> onFinished)
    {
        int left = bundleNames.Count;
        bool allOk = true;
        if (left == 0)
        {
            onFinished?.Invoke(true);
            return;
        }
        _downloading++;
        foreach (var bundle in bundleNames)
        {
            BundleChecker.Instance.DownloadBundle(bundle, 0, ok =>
            {
                allOk &= ok;
                if (--left == 0)
                {
                    _downloading--;
                    onFinished?.Invoke(allOk);
                }
            }, null);
        }
    }
}
