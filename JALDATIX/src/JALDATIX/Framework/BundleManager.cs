using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JALDATIX.Framework
{
    /// <summary>
    /// A bundle is <StreamingAssets>/<bundleName> (".ab" is added when the name lacks it), opened
    /// once per name and group and kept. Callbacks come at once for a bundle already open,
    /// otherwise once it has been opened (a frame later).
    /// </summary>
    public class BundleManager : SingletonPersistent<BundleManager>
    {
        private const string BundleExtension = ".ab";

        private readonly Dictionary<string, AssetBundle> m_Bundles = new Dictionary<string, AssetBundle>();
        private readonly Dictionary<string, List<Action<AssetBundle>>> m_Loading = new Dictionary<string, List<Action<AssetBundle>>>();

        /// <summary>
        /// A bundle's file name: the name as given, with ".ab" added when it lacks it.
        /// </summary>
        public static string BundleFileName(string bundleName)
        {
            return bundleName.EndsWith(BundleExtension, StringComparison.OrdinalIgnoreCase) ? bundleName : bundleName + BundleExtension;
        }

        private static string Key(string bundleName, string group)
        {
            return (group ?? "") + "/" + BundleFileName(bundleName);
        }

        /// <summary>
        /// The bundle, opened once and kept; null (after logging) when no bundle name is given or it
        /// cannot be opened.
        /// </summary>
        public void LoadBundleAsync(string bundleName, string group, Action<AssetBundle> onFinished)
        {
            if (string.IsNullOrEmpty(bundleName))
            {
                Debug.LogErrorFormat("Error: bundle name is empty. group = {0}", group);
                if (onFinished != null)
                {
                    onFinished(null);
                }
                return;
            }
            string key = Key(bundleName, group);
            AssetBundle bundle;
            if (m_Bundles.TryGetValue(key, out bundle) && bundle != null)
            {
                if (onFinished != null)
                {
                    onFinished(bundle);
                }
                return;
            }
            List<Action<AssetBundle>> waiting;
            if (m_Loading.TryGetValue(key, out waiting))
            {
                waiting.Add(onFinished);
                return;
            }
            m_Loading.Add(key, new List<Action<AssetBundle>> { onFinished });
            StartCoroutine(OpenBundle(key, BundleFileName(bundleName)));
        }

        private IEnumerator OpenBundle(string key, string fileName)
        {
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
            yield return request;
            AssetBundle bundle = request.assetBundle;
            if (bundle != null)
            {
                m_Bundles[key] = bundle;
            }
            else
            {
                Debug.LogErrorFormat("Error: bundle NOT loaded. {0}", path);
            }
            List<Action<AssetBundle>> waiting = m_Loading[key];
            m_Loading.Remove(key);
            foreach (Action<AssetBundle> callback in waiting)
            {
                if (callback == null)
                {
                    continue;
                }
                try
                {
                    callback(bundle);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        /// <summary>
        /// One asset of a bundle; null when the bundle does not open. (Art a bundle lacks comes
        /// back as the engine's blank placeholder.)
        /// </summary>
        public void LoadAsync<T>(string assetName, string bundleName, string group, Action<T> onFinished) where T : Object
        {
            LoadBundleAsync(bundleName, group, bundle =>
            {
                T asset = bundle != null ? bundle.LoadAsset<T>(assetName) : null;
                if (asset == null)
                {
                    Debug.LogErrorFormat("Error: asset NOT found. asset = {0}, bundle = {1}", assetName, bundleName);
                }
                if (onFinished != null)
                {
                    onFinished(asset);
                }
            });
        }

        public void LoadSpriteAsync(string bundleName, string group, string spriteName, Action<Sprite> onFinished)
        {
            LoadAsync<Sprite>(spriteName, bundleName, group, onFinished);
        }

        /// <summary>
        /// Every asset of the type in a bundle, by asset name (the first of a name wins); empty when
        /// the bundle does not open.
        /// </summary>
        public void LoadAllAsync<T>(string bundleName, string group, Action<Dictionary<string, T>> onFinished) where T : Object
        {
            LoadBundleAsync(bundleName, group, bundle =>
            {
                var assets = new Dictionary<string, T>();
                if (bundle != null)
                {
                    foreach (T asset in bundle.LoadAllAssets<T>())
                    {
                        if (asset != null && !assets.ContainsKey(asset.name))
                        {
                            assets.Add(asset.name, asset);
                        }
                    }
                }
                if (onFinished != null)
                {
                    onFinished(assets);
                }
            });
        }

        public void LoadAllAsync(string bundleName, string group, Action<Dictionary<string, Object>> onFinished)
        {
            LoadAllAsync<Object>(bundleName, group, onFinished);
        }

        /// <summary>
        /// Forgets a kept bundle and closes it (unless kept under another group too); with
        /// unloadAllObjects the assets it gave go too. The next request opens it again.
        /// </summary>
        public void Remove(string bundleName, string group, bool unloadAllObjects)
        {
            if (string.IsNullOrEmpty(bundleName))
            {
                return;
            }
            string key = Key(bundleName, group);
            AssetBundle bundle;
            if (m_Bundles.TryGetValue(key, out bundle))
            {
                m_Bundles.Remove(key);
                // The same file opened under another group is the same bundle; it stays open.
                if (bundle != null && !m_Bundles.ContainsValue(bundle))
                {
                    bundle.Unload(unloadAllObjects);
                }
            }
        }
    }
}
