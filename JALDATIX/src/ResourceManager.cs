/*
 * Turns asset paths, table rows and fixed bundle names into asynchronous loads through
 * BundleManager, and usually instantiates the loaded prefab before handing the instance or asset
 * to a callback. Most path-based loaders go through LoadAsyncWithAssetPath. It splits a path into
 * a directory and an asset name, picks the resource table row whose dir the directory ends with,
 * and requests "<bundleName>.ab" in that row's group. The common and per-map table loaders reuse
 * an AssetBundle already stored in TableManager.CommonTableBundle or
 * MapTableManager.MapTableManagerBundles, and otherwise load the bundle and may store it. The
 * StreamingAssets methods read the same tables and audio from files through a temporary GameObject
 * carrying a StreamingAssetLoader, which is destroyed after its callback runs.
 */
using JALDATIX.Framework;
using Rentelix.Tools;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.U2D;


/// <summary>
/// Has no fields of its own; any caching it relies on lives in TableManager, MapTableManager and
/// GameManager, so results reach callers only through callbacks, except LoadInResources.
/// </summary>
public static class ResourceManager
{
    #region Load by bundle
    // ------------------------------ load by bundle ------------------------------
    //新接口
    //load async
    public static void LoadAsync<T>(string resName, string bundleName, string group, Action<T> OnFinished = null,
        List<string> loadList = null) where T : UnityEngine.Object
    {
        // The name is added before the request and removed in the completion callback, so a name
        // stays in loadList while its load is in flight. Two loads of the same name add two
        // entries, and each completion removes one.
        if (loadList != null)
        {
            loadList.Add(resName);
        }
            
        // OnFinished is optional; the loaded object is dropped when it is null.
        BundleManager.Instance.LoadAsync<T>(resName, bundleName, group, (T obj) =>
        {
            if (loadList != null)
            {
                loadList.Remove(resName);
            }
                
            if (OnFinished != null)
            {
                OnFinished(obj);
            }
        });
    }

    //下载ab资源包
    public static void LoadGroupBundle(string bundleName, string group, Action<AssetBundle> onFinished)
    {
        // Thin pass-through; the bundle reaches onFinished unchanged.
        BundleManager.Instance.LoadBundleAsync(bundleName, group, onFinished);
    }

    //下载多个ab资源包
    public static void LoadGroupBundles(List<KeyValuePair<string, string>> groups, Action onFinished)
    {
        // With a null or empty list, onFinished runs at once, synchronously.
        if (groups == null || groups.Count == 0)
        {
            if (onFinished != null)
            {
                onFinished();
            }

            return;
        }

        // One entry is taken per step, and the next step starts only from this bundle's completion
        // callback. Bundles therefore load strictly one after another, and onFinished runs once,
        // after the last one. The bundle handed to the callback is ignored.
        var info = groups.Pop();
        LoadGroupBundle(info.Key, info.Value,
            bundle => { LoadGroupBundles(groups, onFinished); });
    }

    public static GameObject LoadInResources(string resName)
    {
        // Synchronous load from a Resources folder rather than from a bundle; the clone is
        // returned directly.
        return Object.Instantiate(Resources.Load(resName, typeof(GameObject))) as GameObject;
    }
    #endregion

    #region Load prefab
    // ------------------------------ load prefab ------------------------------
    //根据相对路径加载prefab，用于测试
    public static void LoadPrefab(string assetPath, Action<GameObject> onLoaded)
    {
        // The suffix is added only when it is missing, compared case-insensitively. For example,
        // "Shop/Table" becomes "Shop/Table.prefab", while "Shop/Table.PREFAB" is kept as is. The
        // asset name is later taken without the extension.
        if (!assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            assetPath += ".prefab";

        LoadAsyncWithAssetPath<GameObject>(string.Format("Assets/Games/Res/{0}", assetPath), prefab =>
        {
            var instance = Object.Instantiate(prefab) as GameObject;
            onLoaded(instance);
        });
    }

    // ------------------------------ load world ------------------------------
    public static void LoadWorld(string assetPath, Action<WorldController> onLoaded)
    {
        if (!assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            assetPath += ".prefab";

        LoadAsyncWithAssetPath<GameObject>(string.Format("Assets/Games/Res/World/{0}", assetPath),
            prefab =>
            {
                var instance = Object.Instantiate(prefab);
                // The callback gets whatever GetComponent returns, which is null when the prefab
                // root has no WorldController.
                var world = instance.GetComponent<WorldController>();

                onLoaded(world);
            });
    }

    // ------------------------------ Load Map ------------------------------
    // 加载地图
    public static void LoadMapContent(string assetPath, Action<Content> onLoaded)
    {
        if (!assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            assetPath += ".prefab";

        var path = string.Format("Assets/Games/Res/Map/{0}", assetPath);
        LoadAsyncWithAssetPath<GameObject>(path, prefab =>
        {
            if (prefab == null)
            {
                // Only the failing path is logged here.
                Debug.LogError(path);
            }

            var instance = Object.Instantiate(prefab);
            var content = instance.GetComponent<Content>();

            onLoaded(content);
        });
    }

    // 加载地图的背景图
    public static void LoadMapBackground(string assetPath, string bgName, Action<Transform> onLoaded)
    {
        // For example, assetPath "Map/Map3" and bgName "bg_01.prefab" give
        // "Assets/Games/Res/Map/Map3/Background/bg_01.prefab".
        var path = string.Format("Assets/Games/Res/{0}/Background/{1}", assetPath, bgName);

        GameObject bg = null;
        // The kind of background is chosen by the background name: a name ending in ".prefab"
        // means an instantiated prefab, anything else means a sprite wrapped in a new object.
        if (bgName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
        {
            LoadAsyncWithAssetPath<GameObject>(path, prefab =>
            {
                // A missing prefab still completes the call, with null instead of a transform.
                if (prefab == null)
                {
                    Debug.LogErrorFormat("Load background prefab error. path invalid. {0}", path);
                    onLoaded(null);
                    return;
                }

                bg = Object.Instantiate(prefab) as GameObject;
                onLoaded(bg.transform);
            });
        }
        else
        {
            // The sprite name goes through the same lookup; LoadAsyncWithAssetPath strips any
            // extension from bgName to get the asset name.
            LoadAsyncWithAssetPath<Sprite>(path, prefab =>
            {
                if (prefab != null)
                {
                    bg = new GameObject("Background");

                    SpriteRenderer bgRender = bg.AddComponent<SpriteRenderer>();
                    // A sorting order of -1 draws the background behind renderers left at the
                    // default order 0 in the same sorting layer.
                    bgRender.sortingOrder = -1;
                    bgRender.sprite = prefab;

                    onLoaded(bg.transform);
                }
                else
                {
                    onLoaded(null);
                }
            });
        }
    }

    // 根据地图id与版本号，加载对应的map table数据
    public static void LoadMapTableData(int mapId, Action<MapTableManager> onLoaded = null)
    {
        // The suffix is fetched before the branch, so the cached and freshly loaded paths parse
        // tables with the same A/B suffix.
        string ABTestSuffix = ABTestManager.Instance.GetMapABTestSuffix(mapId);
        AssetBundle cachedBundle;
        // Only the bundle is cached per map id; the tables are parsed again from it on every call.
        if (MapTableManager.MapTableManagerBundles.TryGetValue(mapId, out cachedBundle))
        {
            MapTableManager manager = MapTableManager.LoadTables(cachedBundle, ABTestSuffix);
            if (onLoaded != null)
            {
                onLoaded(manager);
            }
        }
        else
        {
            // This lookup matches dir exactly, unlike the EndsWith lookups elsewhere. For example,
            // mapId 5 needs a row whose dir is "Games/Tables/Data/Map/Map5".
            string groupPath = string.Format("Games/Tables/Data/Map/Map{0}", mapId);
            var table = TableManager.GetResources(obj => groupPath == obj.dir);
            BundleManager.Instance.LoadBundleAsync(table.bundleName + ".ab", table.group, bundle =>
            {
                MapTableManager map = MapTableManager.LoadTables(bundle, ABTestSuffix);
                // Two overlapping loads of the same map both miss the cache; without this check
                // the second Add would throw on the duplicate key.
                if(!MapTableManager.MapTableManagerBundles.ContainsKey(mapId))
                {
                    MapTableManager.MapTableManagerBundles.Add(mapId, bundle);
                } 

                if (onLoaded != null)
                {
                    onLoaded(map);
                }
            });
        }
    }

    public static void LoadMapData(int mapId, Action<string> onLoaded)
    {
        var map = TableManager.GetMapByID(mapId);
        // The map row supplies the folder (assetsPah) and the data file name. The path is then
        // split back into a directory for the table lookup and a file name without extension for
        // the asset.
        var fullName = string.Format("Assets/Games/Res/{0}/Data/{1}", map.assetsPah, map.mapData);
        var groupPath = Path.GetDirectoryName(fullName);
        var assetName = Path.GetFileNameWithoutExtension(fullName);
        var table = TableManager.GetResources(obj => groupPath.EndsWith(obj.dir, StringComparison.OrdinalIgnoreCase));

        BundleManager.Instance.LoadAsync<TextAsset>(assetName, table.bundleName + ".ab", table.group, (asset) =>
        {
            // Only the text of the TextAsset is passed on, not the asset itself.
            onLoaded(asset.text);
        });
    }

    // ------------------------------ Load Common ------------------------------
    public static void LoadCommonTableData(Action onLoaded = null, bool cachBundle = false)
    {
        // A cached bundle exists only if an earlier call passed cachBundle as true; otherwise
        // every call loads data_common.ab again.
        if (TableManager.CommonTableBundle != null)
        {
            // The suffix function is passed as a delegate, so TableManager can ask for a suffix
            // per common table name.
            TableManager.LoadTables(TableManager.CommonTableBundle, GetCommonTableAbTestSuffix);
            if (onLoaded != null)
            {
                onLoaded();
            }
        }
        else
        {
            BundleManager.Instance.LoadBundleAsync("data_common.ab", "data_all", bundle =>
            {
                TableManager.LoadTables(bundle, GetCommonTableAbTestSuffix);

                if (cachBundle)
                {
                    TableManager.CommonTableBundle = bundle;
                }

                if (onLoaded != null)
                {
                    onLoaded();
                }
            });
        }        
    }

    /// <summary>
    /// 传人公共table名字，返回对应的ab测试后缀
    /// </summary>
    /// <returns></returns>
    private static string GetCommonTableAbTestSuffix(string commonTableName)
    {
        // Maps one common table name to its suffix; it is used by both the bundle and the
        // StreamingAssets loaders of common tables.
        return ABTestManager.Instance.GetABTestSuffix(commonTableName);
    }

    // ------------------------------ 与食物相关的资源 --------------------------------
    public static void LoadFoodPrefabs(string mapPath, List<FoodIcon> prefabs, int foodId, Action<List<GameObject>> onLoaded)
    {
        string path = string.Format("Assets/Games/Res/{0}/Prefabs", mapPath);
        List<GameObject> objs = new List<GameObject>();
        string groupPath = path;
        var table = TableManager.GetResources(item => { return groupPath.EndsWith(item.dir, StringComparison.OrdinalIgnoreCase); });
        // All GameObjects of the bundle arrive at once, and the later ContainsKey and indexer look
        // them up by asset name.
        BundleManager.Instance.LoadAllAsync<GameObject>(table.bundleName + ".ab", table.group, assets =>
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                // Entries with an empty icon or an asset the bundle lacks are logged and skipped.
                // The returned list can therefore be shorter than prefabs, and its indices need
                // not line up with it.
                if(string.IsNullOrEmpty(prefabs[i].icon))
                {
                    Debug.LogErrorFormat("Error: Invalid food icon name. partId = {0}, foodId = {1}", prefabs[i].partId, foodId);
                    continue;
                }

                // The icon value may carry a folder and extension; only the bare file name is
                // matched against the bundle.
                var assetName = Path.GetFileNameWithoutExtension(prefabs[i].icon);
                if (!assets.ContainsKey(assetName))
                {
                    Debug.LogErrorFormat("Error: NOT found. food icon = {0}", prefabs[i].icon);
                    continue;
                }

                var prefab = Object.Instantiate(assets[assetName]) as GameObject;
                objs.Add(prefab);
            }

            onLoaded(objs);
        });
    }

    // ------------------------------ 与角色相关的资源 ------------------------------
    //载入顾客形象
    public static void LoadCharacter(string assetPath, Action<RoleRenderer> onLoaded)
    {
        LoadAsyncWithAssetPath<GameObject>(string.Format("Assets/Games/Res/Character/{0}.prefab", assetPath), prefab =>
        {
            RoleRenderer ro = null;
            ro = Object.Instantiate(prefab).GetComponent<RoleRenderer>();
            // The relative path given by the caller is stored on the RoleRenderer of the new
            // instance.
            ro.AssetPath = assetPath;

            onLoaded(ro);
        });
    }

    // 加载在地图上的角色
    public static void LoadCharacters(List<TableCustomerAvatar> avatars, Action<RoleRenderer> eachLoaded, Action allLoaded)
    {
        string bundle = "char_customer";
        // All customer prefabs come from one fixed bundle whose group has the same name as the
        // bundle.
        BundleManager.Instance.LoadBundleAsync(bundle + ".ab", bundle, (b) =>
        {
            var objs = b.LoadAllAssets<GameObject>();
            foreach (var obj in objs)
            {
                // Every loaded prefab is compared with every avatar. An avatar name listed twice
                // therefore yields two instances, and eachLoaded fires only for instances that
                // carry a RoleRenderer.
                foreach (var avatar in avatars)
                {
                    if (avatar.name == obj.name)
                    {
                        var role = Object.Instantiate(obj).GetComponent<RoleRenderer>();
                        if (role)
                        {
                            role.AssetPath = avatar.assetsPah;
                            if (eachLoaded != null)
                            {
                                eachLoaded(role);
                            }
                        }
                    }
                }
            }

            // allLoaded runs after the loops, so it follows every eachLoaded call of this load.
            if (allLoaded != null)
            {
                allLoaded();
            }
        });
    }

    // ------------------------------ 与界面相关的资源 ------------------------------
    //载入界面相关
    public static void LoadLevelUI(string prefabName, Action<GameObject> onLoaded)
    {
        LoadAsyncWithAssetPath<GameObject>(string.Format("Assets/Games/Res/UI/Level/Prefabs/{0}.prefab", prefabName), prefab =>
        {
            var instance = Object.Instantiate(prefab) as GameObject;
            onLoaded(instance);
        });
    }

    public static void LoadUI(string prefabName, Action<GameObject> onLoaded)
    {
        var assetPath = string.Format("Assets/Games/Res/UI/{0}.prefab", prefabName);
        LoadAsyncWithAssetPath<GameObject>(assetPath, prefab =>
        {
            // The missing path is logged only when Config.IsDebug is set.
            if (prefab == null && Config.IsDebug)
            {
                Debug.LogError("can't load " + assetPath);
            }
            var instance = Object.Instantiate(prefab) as GameObject;
            onLoaded(instance);
        });
    }

    // 载入关卡中的一个物体
    public static void LoadLevelObject(string assetPath, Action<GameObject> onLoaded)
    {
        LoadAsyncWithAssetPath<GameObject>(string.Format("Assets/Games/Res/Map/{0}.prefab", assetPath), prefab =>
        {
            var instance = Object.Instantiate(prefab);
            onLoaded(instance);
        });
    }

    // ------------------------------ 与服装相关的资源 ------------------------------
    // 加载一个服装atlas，一个服装的json，一个服装贴图
    public static void LoadAvatarClothes(string assetName, Action<TextAsset, Texture2D> onLoaded)
    {
        var groupPath = "Games/Res/Character/actress";
        // Exact dir match, as in LoadMapTableData.
        var table = TableManager.GetResources(item => { return groupPath == item.dir; });

        var atlasName = string.Format("{0}.atlas", assetName);
        BundleManager.Instance.LoadBundleAsync(table.bundleName + ".ab", table.group, bundle =>
        {
            // The texture is named assetName and its atlas text "<assetName>.atlas", both in the
            // same bundle. LoadAsset yields null for a missing one, and that null is passed on.
            var tex = bundle.LoadAsset<Texture2D>(assetName);
            var text = bundle.LoadAsset<TextAsset>(atlasName);
            onLoaded(text, tex);
        });
    }

    // 预加载所有的avatargraphic资源到对象池，可提高返回的效率
    public static void PreLoadAvatarGraphicAll(Action<GameObject> onLoaded)
    {
        // Same prefab as LoadAvatarGraphic. Here, though, the whole bundle is also used to fill
        // AvatarPool.
        string assetPath = "Assets/Games/Res/Character/actress/WaitressGraphic.prefab";
        string assetName = Path.GetFileNameWithoutExtension(assetPath);
        string groupPath = Path.GetDirectoryName(assetPath);

        TableResources table = TableManager.GetResources(item => { return groupPath.EndsWith(item.dir, StringComparison.OrdinalIgnoreCase); });

        // Unlike the other direct-table loaders, this one reports a missing table row by calling
        // onLoaded with null.
        if (table == null)
        {
            Debug.LogErrorFormat("Error: Resource table NOT found. assetPath = {0}, groupPath = {1}",
                assetPath, groupPath);

            onLoaded(null);
            return;
        }

        BundleManager.Instance.LoadBundleAsync(table.bundleName + ".ab", table.group, bundle =>
        {
            List<String> texNames = new List<string>();

            List<TableAvatar> alist = TableManager.GetAvatarList();
            // Only avatars of type 0 that are marked active (active == 1) get their textures
            // preloaded.
            int fashionType = 0;
            for (int i = 0; i < alist.Count; i++)
            {
                if (alist[i].avatarType == fashionType && alist[i].active == 1)
                {
                    texNames.Add(alist[i].assetName);
                }
            }

            GameObject graphicObj = null;
            // Loading every asset once lets the loop below search the array for each name, instead
            // of making one bundle request per avatar.
            var objs = bundle.LoadAllAssets();
            if (objs != null && objs.Length > 0)
            {
                // Both the name and the type are checked because assets of different types in one
                // bundle can share a name.
                UnityEngine.Object obj = objs.ArrayFind((item) => { return item.name == assetName && item is GameObject; });
                if (obj != null)
                {
                    graphicObj = Object.Instantiate(obj) as GameObject;
                }

                for (int i = 0; i < texNames.Count; i++)
                {
                    string texName = texNames[i];
                    string atlasName = string.Format("{0}.atlas", texName);
                    obj = objs.ArrayFind((item) => { return item.name == texName && item is Texture2D; });
                    // An avatar missing either its texture or its "<name>.atlas" text is skipped
                    // without a log.
                    if (obj == null) continue;

                    Texture2D tex = obj as Texture2D;
                    obj = objs.ArrayFind((item) => { return item.name == atlasName && item is TextAsset; });
                    if (obj == null) continue;

                    TextAsset atlasText = obj as TextAsset;

                    AvatarPool.Instance.PreLoad(texName, atlasText, tex);
                }
            }

            // graphicObj stays null when the prefab is not in the bundle; the callback still runs
            // after the pool has been filled.
            onLoaded(graphicObj);
        });
    }

    //加载叠层人形图
    public static void LoadAvatarGraphic(Action<GameObject> onLoaded)
    {
        LoadAsyncWithAssetPath<GameObject>("Assets/Games/Res/Character/actress/WaitressGraphic.prefab", prefab =>
        {
            var instance = Object.Instantiate(prefab);
            onLoaded(instance);
        });
    }

    //老版AvatarGraphic.prefab  20181009
    public static void LoadAvatarGraphicLite(Action<GameObject> onLoaded)
    {
        LoadAsyncWithAssetPath<GameObject>("Assets/Games/Res/Character/actress/AvatarGraphic.prefab", prefab =>
        {
            var instance = Object.Instantiate(prefab);
            onLoaded(instance);
        });
    }

    //加载vip人形图
    public static void LoadVipAvatarGraphic(Action<GameObject> onLoaded)
    {
        LoadAsyncWithAssetPath<GameObject>("Assets/Games/Res/Character/vip_idle/VipGraphic.prefab", prefab =>
        {
            var instance = Object.Instantiate(prefab);
            onLoaded(instance);
        });
    }

    //根据相对路径加载角色，这里的路径只需要填写到模型名
    public static void LoadNpc(string relativePath, Action<GameObject> onLoaded)
    {
        string groupPath = "Assets/Games/Res/World/Character";

        // The caller gives only the model path, so the extension is always appended here.
        relativePath = relativePath + ".prefab";

        Debug.LogError(relativePath);
        // This uses the overload that takes a table row, found by the
        // "Assets/Games/Res/World/Character" folder; the asset name is the file name of
        // relativePath.
        LoadAsyncWithAssetPath<GameObject>(TableManager.GetResources(item => { return groupPath.EndsWith(item.dir, StringComparison.OrdinalIgnoreCase); }), relativePath, prefab =>
        {
            var instance = Object.Instantiate(prefab);
            onLoaded(instance);
        });
    }

    //载入故事中的人物
    public static void LoadStoryAvatar(string assetPath, Action<GameObject> onLoaded)
    {
        LoadAsyncWithAssetPath<GameObject>(string.Format("Assets/Games/Res/Character/{0}.prefab", assetPath), prefab =>
        {
            var instance = Object.Instantiate(prefab);
            onLoaded(instance);
        });
    }

    //载入音频
    public static void LoadAudio(TableAudio table, Action<AudioClip> onLoaded, bool isAsync = true)
    {
        // With isAsync set, the clip is requested by name through BundleManager. Otherwise the
        // bundle is loaded and the clip is read from it with a synchronous LoadAsset. Either way
        // the result arrives through the callback.
        if (isAsync)
        {
            BundleManager.Instance.LoadAsync<AudioClip>(table.name,
                table.bundleName + ".ab", table.group, (asset) =>
                {
                    onLoaded(asset);
                });
        }
        else
        {
            BundleManager.Instance.LoadBundleAsync(table.bundleName + ".ab", table.group, (bundle) =>
            {
                var clip = bundle.LoadAsset<AudioClip>(table.name);
                onLoaded(clip);
            });
        }
    }

    /// <summary>
    /// The loaded objects are discarded; the callback only signals that the common atlas bundle has
    /// been loaded.
    /// </summary>
    public static void LoadUICommonResource(Action onLoaded)
    {
        //加载界面饼图
        BundleManager.Instance.LoadAllAsync("ui_common_atlas.ab",
            "ui_common_atlas",
            obj =>
            {
                onLoaded();
            });
    }

    public static void LoadCommonAtlas(Action<SpriteAtlas> onLoaded)
    {
        //加载界面饼图
        if (SingletonPersistent<GameManager>.Instance.CommonAtlas != null)
        {
            onLoaded(SingletonPersistent<GameManager>.Instance.CommonAtlas);
            return;
        }

        BundleManager.Instance.LoadAsync<SpriteAtlas>("ATLAS_UI_COMMON",
            "ui_common_atlas.ab",
            "ui_common_atlas",
            (Object) =>
            {
                onLoaded(Object);
            });
    }

    public static void LoadClothIconAtlas(Action<SpriteAtlas> onLoaded)
    {
        //加载界面饼图
        if (SingletonPersistent<GameManager>.Instance.ClothIconAtlas != null)
        {
            onLoaded(SingletonPersistent<GameManager>.Instance.ClothIconAtlas);
            return;
        }

        // The cloth icon atlas has its own bundle file but uses the ui_common_atlas group.
        BundleManager.Instance.LoadAsync<SpriteAtlas>("ATLAS_UI_CLOTH_ICON"
            , "ui_clothicon_atlas.ab",
            "ui_common_atlas",
            (Object) =>
            {
                onLoaded(Object);
            });
    }

    public static void LoadAtlas(string name, string group, string bundleName, Action<SpriteAtlas> onLoaded)
    {
        // The table row must match both group and bundleName; without such a row the callback gets
        // null and nothing is loaded. name is the asset name inside the bundle.
        var table = TableManager.GetResources(item => { return item.group == group && item.bundleName == bundleName; });
        if (table == null)
        {
            onLoaded(null);
            return;
        }

        BundleManager.Instance.LoadAsync<SpriteAtlas>(name,
               table.bundleName + ".ab", table.group, (asset) =>
               {
                   onLoaded(asset);
               });
    }

    public static void LoadSpriteAssets(string name, string group, string bundleName, Action<JALDATIX.Framework.SpriteAssets> onLoaded)
    {
        // Same lookup and null handling as LoadAtlas, for a SpriteAssets asset.
        var table = TableManager.GetResources(item => { return item.group == group && item.bundleName == bundleName; });
        if (table == null)
        {
            onLoaded(null);
            return;
        }

        BundleManager.Instance.LoadAsync<JALDATIX.Framework.SpriteAssets>(name,
               table.bundleName + ".ab", table.group, (asset) =>
               {
                   onLoaded(asset);
               });
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetPath"></param>
    /// <param name="onLoaded"></param>
    public static void LoadAsyncWithAssetPath<T>(string assetPath, Action<T> onLoaded) where T : UnityEngine.Object
    {
        // For example, "Assets/Games/Res/UI/Shop.prefab" gives asset name "Shop" and directory
        // "Assets/Games/Res/UI". That directory matches a row whose dir is a suffix of it, such as
        // "Games/Res/UI".
        string assetName = Path.GetFileNameWithoutExtension(assetPath);
        string groupPath = Path.GetDirectoryName(assetPath);
        TableResources table = TableManager.GetResources(item => { return groupPath.EndsWith(item.dir, StringComparison.OrdinalIgnoreCase); });

        if (table == null)
        {
            Debug.LogErrorFormat("Error: Resource table NOT found. assetPath = {0}, groupPath = {1}",
                assetPath, groupPath);

            // Without a table row the callback still runs, synchronously, with null (the default
            // of a UnityEngine.Object type).
            onLoaded(default(T));
            return;
        }

        BundleManager.Instance.LoadAsync<T>(assetName, table.bundleName + ".ab", table.group, (asset) =>
        {
            onLoaded(asset);
        });
    }

    public static void LoadAsyncWithAssetPath<T>(TableResources table, string relativePath, Action<T> onLoaded) where T : UnityEngine.Object
    {
        // Only the file name survives. For example, dir "Games/Res/World/Character" with
        // relativePath "npc/Guard.prefab" gives asset name "Guard".
        string assetName = Path.GetFileNameWithoutExtension(Path.Combine("Assets", Path.Combine(table.dir, relativePath)));
        BundleManager.Instance.LoadAsync<T>(assetName, table.bundleName + ".ab", table.group, (asset) =>
        {
            onLoaded(asset);
        });
    }
    #endregion

    #region Load by StreamingAsset
    // ------------------------------ load by StreamingAsset ------------------------------
    /// <summary>
    /// 在OSX上，通过streamingAsset加载地图配置文件, 包括ABTest的表
    /// </summary>
    /// <param name="mapId"></param>
    /// <param name="onLoaded"></param>
    /// <param name="ABTestSuffix"></param>
    public static void LoadMapTableDataInOSX(int mapId, Action<MapTableManager> onLoaded, string ABTestSuffix = "")
    {
        TableManager.GetMapByID(mapId);
        var tableNames = MapTableManager.GetTableList();
        Dictionary<string, string> tableFileNames = new Dictionary<string, string>();
        for (int i = 0; i < tableNames.Count; i ++ )
        {
            // For example, map 3 and table "shop" give "a_data/map3/shop.json". Entries are keyed
            // by table name, so a repeated name would make Add throw.
            string tableFileName = string.Format("a_data/map{0}/{1}.json", mapId, tableNames[i]);
            tableFileNames.Add(tableNames[i], tableFileName);
        }

        // Each call creates its own loader object, and the callback destroys it after onLoaded has
        // run.
        GameObject go = new GameObject("MapDataLoader");
        StreamingAssetLoader loader = go.AddComponent<StreamingAssetLoader>();
        loader.LoadText(tableFileNames, (Dictionary<string, string> tableDatas) =>
        {
            MapTableManager map = MapTableManager.LoadTables(tableDatas, ABTestSuffix);
            if (onLoaded != null)
            {
                onLoaded(map);
            }

            GameObject.Destroy(go);
        });
    }

    // 在OSX上，通过streamingAsset加载共同数据：od_op表、translation、language等
    public static void LoadCommonTableDataInOSX(Action onLoaded)
    {
        var tableFileNames = TableManager.GetTableList();
        Dictionary<string, string> fileNames = new Dictionary<string, string>();
        for (int i = 0; i < tableFileNames.Count; i ++ )
        {
            // Common tables share one folder. For example, table "language" is read from
            // "a_data/common/language.json".
            string tableFileName = string.Format("a_data/common/{0}.json", tableFileNames[i]);
            fileNames.Add(tableFileNames[i], tableFileName);
        }


        GameObject go = new GameObject("CommonDataLoader");
        StreamingAssetLoader loader = go.AddComponent<StreamingAssetLoader>();
        loader.LoadText(fileNames, (Dictionary<string, string> tableDatas) =>
        {
            // Uses the same per-table suffix lookup as the bundle-based LoadCommonTableData.
            TableManager.LoadTables(tableDatas, GetCommonTableAbTestSuffix);
            if (onLoaded != null)
            {
                onLoaded();
            }

            GameObject.Destroy(go);
        });
    }

    // 在OSX上，通过streamingAsset加载音频
    public static void LoadAudioInOSX(TableAudio table, Action<AudioClip> onLoaded)
    {
        // The clip path is built from the table's group and name, with no extension added.
        string path = string.Format("a_data/audio/{0}/{1}", table.group, table.name);
        // Same temporary-loader pattern as the table loaders: one GameObject per clip, destroyed
        // after the callback.
        GameObject go = new GameObject("CommonDataLoader");
        StreamingAssetLoader loader = go.AddComponent<StreamingAssetLoader>();
        loader.LoadAudioAsync(path, (clip) =>
        {
            if (onLoaded != null)
            {
                onLoaded(clip);
            }

            GameObject.Destroy(go);
        });
    }
    #endregion
}
