/*
 * Finds which asset bundles a map or world needs and downloads the missing ones through
 * BundleChecker. Each resource path is matched to a resource row, and that row's group and
 * bundleName form a short path group/bundleName.ab whose state is checked. A coroutine starts the
 * downloads with rising priorities, sums their progress and reports success only if every bundle
 * succeeded. CheckGameResource applies this to the current map, the next map and its world, and
 * two queries report whether a map or world is ready.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using JALDATIX.Framework;

public class GameBundleUtils : SingletonPersistent<GameBundleUtils>
{
  /// <summary>
  /// Returns true only when at least one bundle was queued. Bundles already local or cached are
  /// skipped, and ones already downloading are queued again only with forceStart. If notifyEvent is
  /// set, a StartDownloadMapBundle event carrying mapId follows the start.
  /// </summary>
  public bool StartDownloadMap(int mapId, int priority, bool forceStart = false, Action<bool> onFinish = null, Action<float> onProgress = null, bool notifyEvent = true)
  {
    var map = TableManager.GetMapByID(mapId);
    List<string> mResPath = new List<string>();

    mResPath.Add($"Assets/Games/Res/{map.assetsPah}/{"Data"}");
    mResPath.Add($"Games/Res/Audio/Map{map.id}");
    mResPath.Add($"Games/Res/UI/cook_upgrade/Atlas_Map{map.id}");
    mResPath.Add($"Assets/Games/Res/{map.assetsPah}/{"Prefabs"}");

    List<string> bundleList = new List<string>();
    foreach (var groupPath in mResPath)
    {
      // The predicate matches rows whose dir is an ordinal suffix of the path. A null result is
      // logged and that path is left out.
      var dataResource = TableManager.GetResources(item => groupPath.EndsWith(item.dir, StringComparison.Ordinal));
      if (dataResource == null)
      {
        Debug.LogError(groupPath);
        continue;
      }
      var bundleShortPath = dataResource.group + "/" + dataResource.bundleName + ".ab";
      var state = BundleChecker.Instance.GetBundleState(bundleShortPath);
      if (state != BundleChecker.BundleState.InLocal && state != BundleChecker.BundleState.InCache)
      {
        if (state == BundleChecker.BundleState.Downloading)
        {
          if (forceStart)
          {
            bundleList.Add(bundleShortPath);
          }
        }
        else
        {
          bundleList.Add(bundleShortPath);
        }
      }
    }

    if (bundleList.Count > 0)
    {
      StartDownLoadTask(bundleList, priority, onFinish, onProgress);
      if (notifyEvent)
      {
        EventManager.Instance.Trigger<StartDownloadMapBundle>().Data(mapId).Trigger();
      }
      return true;
    }

    return false;
  }

  /// <summary>
  /// Uses the same selection rules as StartDownloadMap, but for the single world asset path, and
  /// raises no event.
  /// </summary>
  public bool StartDownloadWorld(int worldId, int priority, bool forceStart, Action<bool> onFinish, Action<float> onProgress)
  {
    var map = TableManager.GetWorldByID(worldId);
    List<string> mResPath = new List<string>();

    mResPath.Add($"Games/Res/World/{map.assetPath}");

    List<string> bundleList = new List<string>();
    foreach (var groupPath in mResPath)
    {
      var dataResource = TableManager.GetResources(item => groupPath.EndsWith(item.dir, StringComparison.Ordinal));
      if (dataResource == null)
      {
        Debug.LogError(groupPath);
        continue;
      }
      var bundleShortPath = dataResource.group + "/" + dataResource.bundleName + ".ab";
      var state = BundleChecker.Instance.GetBundleState(bundleShortPath);
      if (state != BundleChecker.BundleState.InLocal && state != BundleChecker.BundleState.InCache)
      {
        if (state == BundleChecker.BundleState.Downloading)
        {
          if (forceStart)
          {
            bundleList.Add(bundleShortPath);
          }
        }
        else
        {
          bundleList.Add(bundleShortPath);
        }
      }
    }

    if (bundleList.Count > 0)
    {
      StartDownLoadTask(bundleList, priority, onFinish, onProgress);
      return true;
    }

    return false;
  }

  void StartDownLoadTask(List<string> bundleList, int priority, Action<bool> onFinish, Action<float> onProgress)
  {
    StartCoroutine(DownloadAsync(bundleList, priority, onFinish, onProgress));
  }

  /// <summary>
  /// Each bundle gets priority base plus its index, so base 100 with three bundles requests 100,
  /// 101 and 102. The callbacks update successCount and failedCount, which this coroutine captures.
  /// The loop below yields every frame until those two add up to the total. Callers start this only
  /// with a non-empty list, so step never divides by zero.
  /// </summary>
  IEnumerator DownloadAsync(List<string> bundleList, int priority, Action<bool> onFinish, Action<float> onProgress)
  {
    var priorityBase = priority;
    float step = 1f / bundleList.Count;
    int successCount = 0;
    int failedCount = 0;
    int totalCount = bundleList.Count;
    for (int i = 0; i < bundleList.Count; i++)
    {
      var priorityOffset = i;
      var bundleShortPath = bundleList[i];

      BundleChecker.Instance.DownloadBundle(bundleShortPath, priorityBase + priorityOffset, ok =>
      {
        if (ok)
        {
          ++successCount;
        }
        else
        {
          ++failedCount;
        }

        if (Config.IsDebug)
        {
          EventManager.Instance.Trigger<DebuggerEvents.DebugSetValue>().Data(bundleShortPath, ok ? "下载成功" : "下载失败").Trigger();
        }
      }, progress => {
        // Progress counts finished successes plus the current bundle's fraction, each worth one
        // step. With four bundles, two done and one at 0.5, it reports 0.5 + 0.125 = 0.625.
        float actualCount = successCount * step + progress * step;
        onProgress?.Invoke(actualCount);
      });
    }

    while (successCount + failedCount < totalCount)
    {
      yield return 0;
    }

    // A single failure makes the result false; nothing is retried here.
    if (successCount != totalCount)
    {
      onFinish?.Invoke(false);
    }
    else
    {
      onFinish?.Invoke(true);
    }
  }

  /// <summary>
  /// Queues the current map at priority 100 and the next map at 2000. The next map's world is
  /// queued at 1000, but only when it differs from the newest unlocked world. With no next map,
  /// only the current map is checked. In debug builds a summary of what started is sent to the
  /// debugger.
  /// </summary>
  public void CheckGameResource()
  {
    var curMapId = GameUtils.GetCurrentMapId();
    bool curMapDownload = StartDownloadMap(curMapId, 100, false, null, null);

    bool nextMapDownload = false;
    bool worldDownload = false;

    var nextMap = Singleton<MainDataManager>.Instance.GetNextMap(curMapId);
    if (nextMap != null)
    {
      nextMapDownload = StartDownloadMap(nextMap.id, 2000, false, null, null);

      var mostRightWorld = Singleton<MainDataManager>.Instance.GetUnlockedNewestWorld();
      var nextMapData = Singleton<MainDataManager>.Instance.GetMapDataById(nextMap.id);
      if (nextMapData != null && mostRightWorld != null && nextMapData.WorldId != mostRightWorld.WorldId)
      {
        worldDownload = StartDownloadWorld(nextMapData.WorldId, 1000, false, null, null);
      }
    }

    if (Config.IsDebug)
    {
      string text = "";
      if (curMapDownload)
      {
        text += "下载当前餐厅 ";
      }
      if (nextMapDownload)
      {
        text += "下载下一个餐厅 ";
      }
      if (worldDownload)
      {
        text += "下载下一个大地图";
      }
      EventManager.Instance.Trigger<DebuggerEvents.DebugSetValue>().Data("自动下载逻辑", text).Trigger();
    }
  }

  /// <summary>
  /// Any Downloading bundle returns Downloading at once. Otherwise any WaitDownLoad bundle makes
  /// the result WaitDownLoad. Otherwise the result is the state of the last bundle checked, or
  /// InCache if no row was found. For example InLocal, WaitDownLoad, InCache gives WaitDownLoad.
  /// </summary>
  public BundleChecker.BundleState GetMapBundleState(int mapId)
  {
    var map = TableManager.GetMapByID(mapId);
    List<string> mResPath = new List<string>();

    mResPath.Add($"Assets/Games/Res/{map.assetsPah}/{"Prefabs"}");
    mResPath.Add($"Assets/Games/Res/{map.assetsPah}/{"Data"}");
    mResPath.Add($"Games/Res/Audio/Map{map.id}");
    mResPath.Add($"Games/Res/UI/cook_upgrade/Atlas_Map{map.id}");

    BundleChecker.BundleState lastState = BundleChecker.BundleState.InCache;
    int waitDownloadCount = 0;
    foreach (var groupPath in mResPath)
    {
      // A missing resource row is logged and skipped, as in the download methods.
      var dataResource = TableManager.GetResources(item => groupPath.EndsWith(item.dir, StringComparison.Ordinal));
      if (dataResource == null)
      {
        Debug.LogError(groupPath);
        continue;
      }
      var bundleShortPath = dataResource.group + "/" + dataResource.bundleName + ".ab";
      var state = BundleChecker.Instance.GetBundleState(bundleShortPath);
      if (state == BundleChecker.BundleState.Downloading)
      {
        return BundleChecker.BundleState.Downloading;
      }
      else if (state == BundleChecker.BundleState.WaitDownLoad)
      {
        ++waitDownloadCount;
        continue;
      }

      lastState = state;
    }

    if (waitDownloadCount > 0) lastState = BundleChecker.BundleState.WaitDownLoad;

    return lastState;
  }

  /// <summary>
  /// Same priority as the map query: Downloading, then WaitDownLoad, then the last other state. The
  /// loop never stops early, so bundleList receives every waiting bundle even when the result is
  /// Downloading.
  /// </summary>
  public BundleChecker.BundleState GetWorldBundleState(int worldId, out List<string> bundleList)
  {
    bundleList = new List<string>();

    var world = TableManager.GetWorldByID(worldId);
    List<string> mResPath = new List<string>();

    mResPath.Add($"Assets/Games/Res/World/World{world.id}/Prefabs");
    mResPath.Add($"Games/Res/Audio/Island{world.id}");

    BundleChecker.BundleState lastState = BundleChecker.BundleState.InCache;
    int waitDownloadCount = 0;
    foreach (var groupPath in mResPath)
    {
      var dataResource = TableManager.GetResources(item => groupPath.EndsWith(item.dir, StringComparison.Ordinal));
      if (dataResource == null)
      {
        Debug.LogError(groupPath);
        continue;
      }
      var bundleShortPath = dataResource.group + "/" + dataResource.bundleName + ".ab";
      var state = BundleChecker.Instance.GetBundleState(bundleShortPath);
      if (state == BundleChecker.BundleState.Downloading)
      {
        lastState = BundleChecker.BundleState.Downloading;
        continue;
      }
      else if (state == BundleChecker.BundleState.WaitDownLoad)
      {
        bundleList.Add(bundleShortPath);
        ++waitDownloadCount;
        continue;
      }

      // Once Downloading is recorded, later local or cached bundles cannot overwrite it.
      if (lastState != BundleChecker.BundleState.Downloading) lastState = state;
    }

    if (lastState == BundleChecker.BundleState.Downloading)
    {
      return BundleChecker.BundleState.Downloading;
    }

    if (waitDownloadCount > 0) return BundleChecker.BundleState.WaitDownLoad;

    return lastState;
  }
}
