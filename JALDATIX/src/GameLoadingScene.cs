using System;
using JALDATIX.Framework;

/// <summary>
/// The loading step in front of a level or a map's upgrade screen: fetches missing map bundles,
/// then goes on.
/// </summary>
public class GameLoadingScene
{
    public static GameLoadingScene Create()
    {
        return new GameLoadingScene();
    }

    /// <summary>
    /// Takes the player into the level of param (LevelManager.m_MapId and m_LevelId are already
    /// set by the caller).
    /// </summary>
    public void InitForEnterLevel(LevelBeginParam param)
    {
        PrepareMap(param.mapId, () =>
        {
            SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Level, null, null,
                LevelManager.PreLoad, () => LevelManager.OnPreLoadFinished(param), true);
        });
    }

    /// <summary>
    /// Runs onReady once the map's bundles are here.
    /// </summary>
    public void InitForUpgrade(int mapId, Action onReady)
    {
        PrepareMap(mapId, onReady);
    }

    private void PrepareMap(int mapId, Action onReady)
    {
        BundleChecker.BundleState state = SingletonPersistent<GameBundleUtils>.Instance.GetMapBundleState(mapId);
        if (state == BundleChecker.BundleState.InLocal || state == BundleChecker.BundleState.InCache)
        {
            onReady();
            return;
        }
        Singleton<UIManager>.Instance.ShowLoadingUI((LoadingController loading) =>
        {
            if (loading == null)
            {
                Download(mapId, null, onReady);
                return;
            }
            loading.SetShowEndCallBack(() => Download(mapId, loading, onReady));
        });
    }

    private void Download(int mapId, LoadingController loading, Action onReady)
    {
        Action<bool> finished = (bool ok) =>
        {
            Action next = ok ? onReady : ShowDownloadFailed;
            if (loading != null)
            {
                loading.PlayHide(next);
            }
            else
            {
                next();
            }
        };
        bool started = SingletonPersistent<GameBundleUtils>.Instance.StartDownloadMap(mapId, 0, true, finished, (float progress) =>
        {
            if (loading != null)
            {
                loading.SetProgress(progress);
            }
        });
        // Nothing was left to fetch after all.
        if (!started)
        {
            finished(true);
        }
    }

    private static void ShowDownloadFailed()
    {
        Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.download_fail_desc, EnumTextKey.common_ok, EnumTextKey.download_fail_title);
    }
}
