/*
 * Reads the stored A/B test record and turns it into suffixes for common table names and chapter
 * maps. GetABTestGroup picks the group whose version key is the highest one not above the current
 * config cap. GetABGroups then matches that group and the stored version against the AB group
 * table, and the suffix methods search the matched row by table name or map id. ReloadCommonTable
 * marks the stored record dirty when the debug flag is set, then reloads common table data and
 * re-initialises globals and main data in its callback.
 */
using System;

public class ABTestManager : Singleton<ABTestManager>
{
    // 是否使用自定义AB测试数据（调试使用）
    public bool AbTestDataFromServer = false;

    // 获取ab测试数据
    public StorageABTestData GetAbtests()
    {
        // Returns null when storage is not yet available, so every caller must handle a missing
        // record.
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        if (storage != null)
        {
            return storage.global.abtestsInfo;
        }
        return null;
    }

    // 获取ab测试组，可能为空
    public string GetABTestGroup()
    {
        StorageABTestData data = GetAbtests();
        string testGroup = string.Empty;
        // maxGV starts at 0, so keys of 0 or below are never chosen and the result stays empty.
        int maxGV = 0;
        // -1 means no config is loaded, which removes the upper cap on the keys that can be
        // picked.
        int currLevelGV = -1;
        if (Singleton<Globals>.Instance.V != null)
        {
            currLevelGV = Singleton<Globals>.Instance.V.gvMax;
        }
        if (data != null && data.testGroup != null)
        {
            foreach (var item in data.testGroup)
            {
                // Keeps the highest key not above the cap, whatever the dictionary order; e.g.
                // keys 1, 3 and 5 with gvMax 4 pick 3.
                if (item.Key > maxGV)
                {
                    if (currLevelGV != -1 && item.Key > currLevelGV)
                    {
                        continue;
                    }
                    maxGV = item.Key;
                    testGroup = item.Value;
                }
            }
        }
        return testGroup;
    }

    // 获取ab测试版本
    public int GetABTestVersion()
    {
        StorageABTestData data = GetAbtests();
        if (data == null)
        {
            // A missing record falls back to version 1.
            return 1;
        }
        return data.gv;
    }

    // AB分组是否开启
    public bool GetABTestIsOpen()
    {
        return false;
    }

    // 获取章节后缀
    public string GetABTestSuffix(string commonTableName)
    {
        string abSuffix = "";
        if (GetABTestIsOpen())
        {
            var group = GetABTestGroup();
            if (!string.IsNullOrEmpty(group))
            {
                int gv = GetABTestVersion();
                var abGroups = GetABGroups(gv, group);
                if (abGroups != null)
                {
                    var groupSuffix = abGroups.commonGroups;
                    // The name match ignores case and uses ordinal comparison, and the first
                    // matching entry wins.
                    for (int i = 0; i < groupSuffix.Count; i++)
                    {
                        if (String.Compare(groupSuffix[i].name, commonTableName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            var suffix = groupSuffix[i].group;
                            // An empty group or "a" is the default and leaves the suffix empty;
                            // any other group, e.g. "b", yields "-b".
                            if (string.IsNullOrEmpty(suffix) || (suffix == "a"))
                            {
                                break;
                            }
                            abSuffix = "-" + suffix;
                            break;
                        }
                    }
                }
            }
        }

        return abSuffix;
    }

    // 章节分组后缀
    public string GetMapABTestSuffix(int mapId)
    {
        string abSuffix = "";
        if (GetABTestIsOpen())
        {
            var group = GetABTestGroup();
            if (!string.IsNullOrEmpty(group))
            {
                int gv = GetABTestVersion();
                var abGroups = GetABGroups(gv, group);
                if (abGroups != null)
                {
                    var mapGroups = abGroups.mapGroups;
                    for (int i = 0; i < mapGroups.Count; i++)
                    {
                        // Same rules as the table lookup but matched by map id; e.g. group "c" on
                        // the matching map gives "-c".
                        if (mapGroups[i].id == mapId)
                        {
                            var suffix = mapGroups[i].group;
                            if (string.IsNullOrEmpty(suffix) || (suffix == "a"))
                            {
                                break;
                            }
                            abSuffix = "-" + suffix;
                            break;
                        }
                    }
                }
            }
        }

        return abSuffix;
    }

    // 获取ab分组
    private TableABGroups GetABGroups(int gV, string g)
    {
        // Linear scan in which both the version and the group name must match exactly
        // (case-sensitive); returns the first match, or null if none.
        var list = TableManager.GetABGroupsList();
        for (int i = 0; i < list.Count; i++)
        {
            if (gV == list[i].gV && g == list[i].g)
            {
                return list[i];
            }
        }
        return null;
    }

    public void ReloadCommonTable()
    {
       // The flag is cleared first, so the forced refresh runs once per time the flag is set.
       if(AbTestDataFromServer)
       {
           AbTestDataFromServer = false;
           //强制刷新
           var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
           storage.global.abtestsInfo = storage.global.abtestsInfo;
           storage.global.abtestsInfo.IsDirty = true;
       }
       // After the tables load, Globals is re-initialised before MainDataManager, so data setup
       // reads the reloaded config values.
       ResourceManager.LoadCommonTableData(() =>
       {
           Singleton<Globals>.Instance.Init();  // 全局变量reInit一下版本
           Singleton<MainDataManager>.Instance.Init(null); // 数据初始化 
       },true);
    }
    
    public static bool USE_EDITOR_AB_SUFFIX = false;
    private static string AB_TEST_SUFFIX_IN_EDITOR = ""; // 编辑器模式AB后缀

    public static string GetAbSuffixInEditor() 
    {
        // Only an empty cache triggers a read, so an empty saved suffix is read from local storage
        // again on every call.
        if (String.IsNullOrEmpty(AB_TEST_SUFFIX_IN_EDITOR))
        {
            AB_TEST_SUFFIX_IN_EDITOR = LocalStorage.GetGlobalString("ab_test_suffix_in_editor", "");
        }
        return AB_TEST_SUFFIX_IN_EDITOR;
    }

    public static void SaveAbSuffixInEditor(string abSuffix) 
    {
        AB_TEST_SUFFIX_IN_EDITOR = abSuffix;
        // Save is called right away so the editor suffix is written to local storage at once, not
        // left for a later save.
        LocalStorage.SetGlobalString("ab_test_suffix_in_editor", abSuffix);
        LocalStorage.Save();
    }
}
