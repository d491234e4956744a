/*
 * Queued URL loader with a disk cache keyed by the MD5 hex of the URL. LoadAsync turns each
 * request into one or two tasks. Update, which must be called repeatedly since this is a plain
 * class, runs them one at a time in order: a cache read finishes in one call, a download over
 * several. Cached files live in cknetcache under persistentDataPath. Non-cached requests use
 * cktemp, which the constructor wipes.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class WWWCache : Singleton<WWWCache>
{
    const string cacheName = "cknetcache";
    public string cachePath
    {
        get { return Path.Combine(Application.persistentDataPath, cacheName); }
    }

    const string tempName = "cktemp";
    public string tempPath
    {
        get { return Path.Combine(Application.persistentDataPath, tempName); }
    }

    abstract class Task
    {
        public string url;
        public string tag;
        public string path;
        public bool isCache;
        /// <summary>
        /// Freshness window in hours, compared with the cached file's last write time.
        /// </summary>
        public float validity;
        /// <summary>
        /// Receives the tag and the bytes. It is not called when a download fails.
        /// </summary>
        public Action<string, byte[]> OnLoaded;
        public Task(string url, string tag, string path, bool isCache, float validity, Action<string, byte[]> OnLoaded)
        {
            this.url = url;
            this.tag = tag;
            this.path = path;
            this.isCache = isCache;
            this.validity = validity;
            this.OnLoaded = OnLoaded;
        }
        public abstract TaskState Update();
    }

    private enum TaskState
    {
        NOTHING,
        DOING,
        FINISHED,
    }

    // 当数据已经缓存时，直接加载
    class FrameLoadTask : Task
    {
        public FrameLoadTask(string url, string tag, string path, bool isCache, float validity, Action<string, byte[]> OnLoaded)
            : base(url, tag, path, isCache, validity, OnLoaded)
        {
        }

        public override TaskState Update()
        {
            Debug.Log("Load from cache : " + this.tag);
            // isCache false means the file sits in the temp folder, hence the negation.
            var data = WWWCache.Instance.LoadFromCacheDirect(this.path, !this.isCache);
            if (OnLoaded != null)
            {
                OnLoaded(this.tag, data);
            }
            return TaskState.FINISHED;
        }
    }

    // 数据尚未缓存时、或者数据过期时，需要下载
    class DownLoadTask : Task
    {
        protected TaskState state;
        protected WWW www;
        public DownLoadTask(string url, string tag, string path, bool isCache, float validity, Action<string, byte[]> OnLoaded)
            : base(url, tag, path, isCache, validity, OnLoaded)
        {
        }

        public override TaskState Update()
        {
            // The first Update only starts the WWW request and reports DOING, so a download takes
            // at least two Update calls.
            if (this.state == TaskState.NOTHING)
            {
                Debug.Log("Load from www : " + this.url);
                this.www = new WWW(url);
                this.state = TaskState.DOING;
            }
            else if (this.state == TaskState.DOING)
            {
                if (this.www.isDone || !string.IsNullOrEmpty(this.www.error))
                {
                    this.state = TaskState.FINISHED;
                    // On error nothing is cached and OnLoaded is skipped. Either way the request
                    // is disposed and the task ends.
                    if (string.IsNullOrEmpty(this.www.error))
                    {
                        Debug.Log("try to cache : " + this.tag);
                        WWWCache.Instance.SaveToCache(this.path, this.www.bytes, !this.isCache);
                        if (OnLoaded != null)
                        {
                            OnLoaded(this.tag, this.www.bytes);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("www download error : " + this.www.error);
                    }
                    this.www.Dispose();
                }
            }
            return this.state;
        }
    }

    /// <summary>
    /// Task being run. Only a DownLoadTask stays here across calls, since a FrameLoadTask finishes
    /// within one Update.
    /// </summary>
    Task current;
    List<Task> tasks = new List<Task>();

    /// <summary>
    /// The cache folder survives between runs, while the temp folder is deleted and recreated on
    /// each construction.
    /// </summary>
    public WWWCache()
    {
        //初始化
        if (!Directory.Exists(cachePath))
        {
            Directory.CreateDirectory(cachePath);
        }
        if (Directory.Exists(tempPath))
        {
            Directory.Delete(tempPath, true);
        }
        Directory.CreateDirectory(tempPath);
    }

    ~WWWCache()
    {

    }

    /// <summary>
    /// Calling it through Instance is enough to construct the singleton and run the folder setup.
    /// </summary>
    public void Dummy()
    {

    }

    public void Update()
    {
        // Tasks run first in, first out, and the next is taken only after current finishes.
        if (this.current == null && this.tasks.Count > 0)
        {
            this.current = this.tasks[0];
            this.tasks.RemoveAt(0);
        }

        if (this.current == null)
        {
            return;
        }

        TaskState state = this.current.Update();
        if (state == TaskState.DOING)
        {
            return;
        }
        else if (state == TaskState.FINISHED)
        {
            this.current = null;
        }
    }

    public void LoadAsync(string url, string tag, Action<string, byte[]> OnLoaded, bool isCache = true, float validity = 24f)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        string path = Md5Sum(url);
        // A cached copy is always delivered first. A download is also queued only when isCache is
        // true and the file is older than validity hours, so OnLoaded fires twice: stale data,
        // then fresh. For example, a file written 30 hours ago with validity 24 queues both tasks.
        if (this.IsCached(path, !isCache))
        {
            this.tasks.Add(new FrameLoadTask(url, tag, path, isCache, validity, OnLoaded));
            if (!isCache || this.InValidity(path, validity))
            {
                return;
            }
        }
        // With no cached copy, a single download task is queued.
        this.tasks.Add(new DownLoadTask(url, tag, path, isCache, validity, OnLoaded));
    }

    public void LoadAsync(string url, string tag, Action<string, Sprite> OnLoaded, bool isCache = true, float validity = 24f)
    {
        this.LoadAsync(url, tag, (_tag, img) =>
        {
            Sprite sprite = null;
            Texture2D texture = new Texture2D(1, 1);
            // LoadImage resizes the 1x1 texture to the decoded image. If decoding fails, the
            // callback still runs with a null sprite.
            if (texture.LoadImage(img))
            {
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (OnLoaded != null)
            {
                OnLoaded(_tag, sprite);
            }
        }, isCache, validity);
    }

    public void Cancel(string tag)
    {
        // Removes only the first queued task with this tag and leaves a running download alone.
        // Breaking right after Remove stops the foreach before it continues over the changed list.
        foreach (var task in this.tasks)
        {
            if (task.tag == tag)
            {
                this.tasks.Remove(task);
                break;
            }
        }
    }

    public void CancelAll()
    {
        this.tasks.Clear();
        if (this.current != null)
        {
            // The running task can't be stopped, so its callback is dropped instead. Its download
            // still finishes and is written to disk.
            this.current.OnLoaded = null;
        }
    }

    public string SaveToCache(string path, byte[] data, bool isTemp = false)
    {
        string full_path = isTemp ? Path.Combine(tempPath, path) : Path.Combine(cachePath, path);
        // File.Create overwrites an existing entry, which also refreshes the write time that
        // InValidity reads.
        using (FileStream file_stream = File.Create(full_path))
        {
            file_stream.Write(data, 0, data.Length);
        }
        return full_path;
    }

    bool InValidity(string path, float validity)
    {
        // Always looks in the cache folder; LoadAsync only reaches this when isCache is true,
        // where that is the file's location.
        DateTime dtime = File.GetLastWriteTime(Path.Combine(cachePath, path));
        double hours = (DateTime.Now - dtime).TotalHours;
        // True while the file is still fresh: written 10 hours ago with validity 24 gives 10 < 24,
        // so no download is queued.
        return hours < validity;
    }

    bool IsCached(string path, bool isTemp)
    {
        return File.Exists(isTemp ? Path.Combine(tempPath, path) : Path.Combine(cachePath, path));
    }

    byte[] LoadFromCacheDirect(string path, bool isTemp)
    {
        string full_path = isTemp ? Path.Combine(tempPath, path) : Path.Combine(cachePath, path);
        using (Stream stream = File.OpenRead(full_path))
        {
            // Reads the whole file into memory at once.
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, (int)stream.Length);
            return data;
        }
    }

    public static string Md5Sum(string strToEncrypt)
    {
        byte[] bytes = new UTF8Encoding().GetBytes(strToEncrypt);
        byte[] hashBytes = new MD5CryptoServiceProvider().ComputeHash(bytes);

        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, e.g. 10 gives "a", padded to "0a". The
            // 16-byte hash yields 32 characters, used as the file name.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        return hashString.PadLeft(32, '0');
    }
}
