using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JALDATIX.Framework
{
    /// <summary>
    /// Bundles are named "group/name.ab". One shipped in StreamingAssets is InLocal; any other
    /// waits for a download that fails, as there is no bundle server to fetch from.
    /// </summary>
    public class BundleChecker : Singleton<BundleChecker>
    {
        public enum BundleState
        {
            WaitDownLoad,
            Downloading,
            InCache,
            InLocal,
        }

        private HashSet<string> m_LocalBundles;
        private readonly HashSet<string> m_Downloading = new HashSet<string>();

        /// <summary>
        /// Lists the bundles shipped in StreamingAssets.
        /// </summary>
        public void Init()
        {
            m_LocalBundles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string root = Application.streamingAssetsPath;
            if (!Directory.Exists(root))
            {
                return;
            }
            foreach (string path in Directory.GetFileSystemEntries(root, "*.ab"))
            {
                m_LocalBundles.Add(Path.GetFileName(path));
            }
        }

        /// <summary>
        /// The state of a bundle given as "group/name.ab" (the group part may be left out).
        /// </summary>
        public BundleState GetBundleState(string bundleShortPath)
        {
            if (m_LocalBundles == null)
            {
                Init();
            }
            if (m_LocalBundles.Contains(Path.GetFileName(bundleShortPath)))
            {
                return BundleState.InLocal;
            }
            return m_Downloading.Contains(bundleShortPath) ? BundleState.Downloading : BundleState.WaitDownLoad;
        }

        /// <summary>
        /// Fetches a bundle; answers on a later frame: true with full progress for a bundle already
        /// here, false for any other (there is nowhere to fetch it from).
        /// </summary>
        public void DownloadBundle(string bundleShortPath, int priority, Action<bool> onFinish, Action<float> onProgress)
        {
            BundleManager.Instance.StartCoroutine(Download(bundleShortPath, onFinish, onProgress));
        }

        private IEnumerator Download(string bundleShortPath, Action<bool> onFinish, Action<float> onProgress)
        {
            bool present = GetBundleState(bundleShortPath) == BundleState.InLocal;
            if (!present)
            {
                m_Downloading.Add(bundleShortPath);
            }
            yield return null;
            m_Downloading.Remove(bundleShortPath);
            if (present)
            {
                if (onProgress != null)
                {
                    onProgress(1f);
                }
            }
            else
            {
                Debug.LogWarningFormat("Bundle {0} is not shipped and there is no bundle server: download failed.", bundleShortPath);
            }
            if (onFinish != null)
            {
                onFinish(present);
            }
        }
    }
}
