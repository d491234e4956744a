// Stand-in for Unity's AssetBundle, Resources and their async requests. A bundle is a folder
// under StreamingAssets and its assets are its files (AssetFolder); Resources reads a folder
// StreamingAssets/Resources the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();
        internal AssetFolder m_Folder;
        string m_Key;

        static AssetBundle()
        {
            Engine.AddResetHook(() => { lock (s_Loaded) s_Loaded.Clear(); });
        }
        AssetBundle() { }

        /// <summary>Opens the folder at path (a path relative to StreamingAssets is taken from there). A
        /// bundle already open is returned as it is; a missing folder gives an empty bundle, whose art
        /// comes back as placeholders and whose tables and views are missing.</summary>
        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0u); }
        /// <summary>
        /// Unlike Unity, this stub ignores crc, where Unity checks a non-zero value against the
        /// bundle. Unity also gives null with an error for a missing file or for a bundle that is
        /// already loaded.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = new Uri(path).LocalPath;
            if (!Path.IsPathRooted(path)) path = Path.Combine(Application.streamingAssetsPath, path);
            string full = Path.GetFullPath(path).TrimEnd('/', '\\');
            lock (s_Loaded)
            {
                if (s_Loaded.TryGetValue(full, out AssetBundle open)) return open;
                if (!Directory.Exists(full)) Debug.LogWarning("AssetBundle folder not found, loading it empty: " + full);
                var b = new AssetBundle { m_Folder = new AssetFolder(full, true), m_Key = full };
                b.name = Path.GetFileName(full);
                s_Loaded[full] = b;
                return b;
            }
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return LoadFromFileAsync(path, 0u); }
        /// <summary>
        /// The folder is opened at once, on the calling thread, and only the request's completion
        /// waits for the next frame, whereas Unity loads the bundle in the background.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
        {
            var req = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path, crc) };
            return AssetFolder.CompleteNextFrame(req);
        }
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            lock (s_Loaded) return s_Loaded.Values.ToArray();
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in GetAllLoadedAssetBundles()) b.Unload(unloadAllObjects);
        }

        bool Usable()
        {
            if (m_Folder != null) return true;
            Debug.LogError("AssetBundle " + name + " is unloaded");
            return false;
        }

        public bool Contains(string name) { return Usable() && m_Folder.Contains(name); }
        /// <summary>
        /// Unity gives full lower-case asset paths here; this stub gives only lower-case file
        /// names, with views ending in .prefab and sub-folders ending in .spriteatlas.
        /// </summary>
        public string[] GetAllAssetNames() { return Usable() ? m_Folder.AllAssetNames() : new string[0]; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        /// <summary>
        /// A null or empty name gives null here, where Unity throws. A null type is taken as
        /// Object, where Unity throws as well.
        /// </summary>
        public Object LoadAsset(string name, Type type) { return Usable() ? m_Folder.Load(name, type) : null; }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type) { return Usable() ? m_Folder.LoadAll(type) : new Object[0]; }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object a = LoadAsset(name, type);
            return AssetFolder.CompleteNextFrame(new AssetBundleRequest { asset = a, allAssets = a != null ? new[] { a } : new Object[0] });
        }
        public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object { return LoadAllAssetsAsync(typeof(T)); }
        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            Object[] all = LoadAllAssets(type);
            return AssetFolder.CompleteNextFrame(new AssetBundleRequest { asset = all.FirstOrDefault(), allAssets = all });
        }

        /// <summary>Closes the bundle; with true the assets it gave are destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Folder == null) return;
            if (unloadAllLoadedObjects) m_Folder.DestroyLoaded();
            m_Folder = null;
            lock (s_Loaded)
            {
                if (s_Loaded.TryGetValue(m_Key, out AssetBundle b) && ReferenceEquals(b, this)) s_Loaded.Remove(m_Key);
            }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        public Object[] allAssets { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, AssetFolder> s_Folders = new Dictionary<string, AssetFolder>();

        static Resources()
        {
            Engine.AddResetHook(() => { lock (s_Folders) s_Folders.Clear(); });
        }

        /// <summary>The folder that holds the assets of Resources paths: StreamingAssets/Resources.</summary>
        internal static string RootPath { get { return Path.Combine(Application.streamingAssetsPath, "Resources"); } }

        static AssetFolder Folder(string dir)
        {
            string full = Path.GetFullPath(Path.Combine(RootPath, dir)).TrimEnd('/', '\\');
            lock (s_Folders)
            {
                if (!s_Folders.TryGetValue(full, out AssetFolder f)) s_Folders[full] = f = new AssetFolder(full, false);
                return f;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        /// <summary>path is relative to the Resources folder, without extension ("Tables/food").</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            int slash = path.LastIndexOf('/');
            string dir = slash < 0 ? "" : path.Substring(0, slash);
            return Folder(dir).Load(path.Substring(slash + 1), systemTypeInstance ?? typeof(Object));
        }

        /// <summary>Nothing is held beyond what the game keeps: completes on the next frame.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return AssetFolder.CompleteNextFrame(new AsyncOperation());
        }
    }
}
