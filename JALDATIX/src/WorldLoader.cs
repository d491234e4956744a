/*
 * Drives the preload for switching to the Island world as a numbered step machine. PreLoad takes a
 * progress value and returns the next one. Along the way it starts three asynchronous loads: the
 * world prefab, the WorldController's own preload, and the bundles of resources flagged for
 * preload. Their callbacks bump a shared static counter. ChangeToWorld stores the target world id
 * in static state before handing PreLoad and OnPreLoadFinished to SceneMan. That id must be set
 * first, because step 1 reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine;

public class WorldLoader
{
    /// <summary>
    /// Counter that the load callbacks increment. The waiting steps 2, 6 and 8 return it, so it
    /// becomes 3, 7 or 9 once the matching callback has run.
    /// </summary>
    private static int _progress = 0;
    private static int _worldId = 1;

    public static int PreLoad(int progress)
    {
        // Step 1 sets the counter to 2 before starting the load, so a callback that fires at once
        // still moves it on to 3.
        if (progress == 1)
        {
            _progress = 2;
            ResourceManager.LoadWorld(TableManager.GetWorldByID(_worldId).assetPath, (WorldController controller) =>
            {
                _progress++;
                if (controller)
                {
                    Canvas canvas = controller.GetComponentInChildren<Canvas>();
                    /*
                     * 为什么使用主摄像机的worldcamera?
                     * 因为全局特效的Ui也需要canvas, 因为使用3D模型不能使用overlay, 导致Canvas如果挂在覆盖的Camera上
                     * 那么下一次创建的3D模型就会被拿走worldCamera.
                     */
                    if (canvas != null)
                    {
                        canvas.worldCamera = Camera.main;
                    }
                }
            });
        }
        else if (progress == 3)
        {
            // Step 3 waits for the WorldController singleton: it returns 4 once one exists and 3
            // until then, without touching the counter.
            if (SingletonOnce<WorldController>.Instance != null)
            {
                return 4;
            }
            return 3;
        }
        else if (progress == 5)
        {
            // Steps 5 and 7 follow the same pattern as step 1, presetting the waiting value before
            // the asynchronous call.
            _progress = 6;
            SingletonOnce<WorldController>.Instance.PreLoad(() =>
            {
                _progress++;
            });
        }
        else if (progress == 7)
        {
            _progress = 8;
            // Collects each distinct (bundleName, group) pair among the resources marked preload;
            // for example, three rows sharing one bundle and group yield one entry.
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            List<TableResources> resList = TableManager.GetResourcesList();
            for (int i = 0; i < resList.Count; i++)
            {
                if (resList[i].preload)
                {
                    if (list.FindIndex((KeyValuePair<string, string> item) =>
                    {
                        return item.Key == resList[i].bundleName && item.Value == resList[i].group;
                    }) < 0)
                    {
                        list.Add(new KeyValuePair<string, string>(resList[i].bundleName, resList[i].group));
                    }
                }
            }
            ResourceManager.LoadGroupBundles(list, () =>
            {
                _progress++;
            });
        }
        else if (progress == 2 || progress == 6 || progress == 8)
        {
            // 等待加载回调
        }
        else if (progress < 9)
        {
            // Steps 0 and 4 simply advance by one.
            _progress = progress + 1;
        }
        else
        {
            // From 9 on, the value jumps by ten, so 9 becomes 19.
            _progress = progress + 10;
        }
        return _progress;
    }

    public static void OnPreLoadFinished()
    {
        Singleton<LogMan>.Instance.LoginStat();
        SingletonOnce<WorldController>.Instance.OnLoaded();
    }

    /// <summary>
    /// 跳转到地图
    /// </summary>
    public static void ChangeToWorld(int worldId)
    {
        // Ids below 1 are raised to 1.
        _worldId = Mathf.Max(1, worldId);
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Island, null, null, PreLoad, OnPreLoadFinished, true);
    }

    /// <summary>
    /// 跳转到地图
    /// </summary>
    public static void ChangeToWorld(WorldMapData mapData)
    {
        // A null map keeps the last stored world id; the same holds below when no world is found
        // for the map id.
        ChangeToWorld(mapData != null ? mapData.WorldId : _worldId);
    }

    /// <summary>
    /// 跳转到地图
    /// </summary>
    public static void ChangeToWorldByMap(int mapId)
    {
        WorldData worldData = Singleton<MainDataManager>.Instance.GetWorldDataByMapId(mapId);
        ChangeToWorld(worldData != null ? worldData.WorldId : _worldId);
    }
}
