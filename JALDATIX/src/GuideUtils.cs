/*
 * Static helpers over the stored list of finished guide ids, keyed by UIGuideStep values cast to
 * int.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GuideUtils
{
    public static bool IsGuideFinished(UIGuideStep guide)
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Contains((int)guide);
    }

    /// <summary>
    /// Adds the id only if it is absent, then writes the list back through the setter.
    /// </summary>
    public static void FinishGuide(UIGuideStep guide)
    {
        if (!SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Contains((int)guide))
        {
            List<int> steps = SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps;
            steps.Add((int)guide);
            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps = steps;
        }
    }

    /// <summary>
    /// True only when the guide is unfinished, its table row exists, storage has the trigger map,
    /// and that map's newest level has a logicId equal to the parsed trigger level. The table's
    /// isPass value 1 selects which newest level is fetched. Any missing piece gives false.
    /// </summary>
    public static bool IsGuideTrigged(UIGuideStep step)
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        if (!storage.guide.steps.Contains((int)step))
        {
            TableGuide guide = TableManager.GetGuideByID((int)step);
            if (guide != null)
            {
                MapLevel level = guide.triggerValue;
                if (storage.mapProxy.GetStorageMap(level.mapId) != null)
                {
                    WorldLevelData newestLevel = Singleton<MainDataManager>.Instance.GetNewestLevel(level.mapId, (guide.isPass == 1));
                    LevelInfo triggerLevel = LevelInfo.Parse(level.levelId);
                    if (newestLevel != null && newestLevel.logicId == triggerLevel.Level)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
