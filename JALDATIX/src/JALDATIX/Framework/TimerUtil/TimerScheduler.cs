using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.Framework.TimerUtil
{
    /// <summary>
    /// A hidden persistent behaviour ticks the timers each Update by real (unscaled) time. It is
    /// made on the first timer and made again, with no timers left, once the scene objects have
    /// been cleared (a new run).
    /// </summary>
    public class TimerScheduler : MonoBehaviour
    {
        public delegate void Callback();

        class Entry
        {
            public int id;
            public float interval;
            public float due;
            public int frame;
            public bool loop;
            public Callback callback;
        }

        static TimerScheduler s_Driver;
        static readonly List<Entry> s_Entries = new List<Entry>();
        static int s_NextId;

        /// <summary>
        /// Adds a timer and returns its id. A timer never fires in the frame it was started in, so
        /// a delay of 0 fires on the next frame.
        /// </summary>
        internal static int Add(float delay, Callback callback, bool loop)
        {
            EnsureDriver();
            var entry = new Entry
            {
                id = ++s_NextId,
                interval = Mathf.Max(0f, delay),
                due = Time.unscaledTime + Mathf.Max(0f, delay),
                frame = Time.frameCount,
                loop = loop,
                callback = callback,
            };
            s_Entries.Add(entry);
            return entry.id;
        }

        internal static void Remove(int id)
        {
            s_Entries.RemoveAll(e => e.id == id);
        }

        internal static bool Contains(int id)
        {
            return s_Entries.Exists(e => e.id == id);
        }

        static void EnsureDriver()
        {
            if (s_Driver != null)
            {
                return;
            }
            // No driver means a new run: timers of the last one went with their objects.
            s_Entries.Clear();
            var go = new GameObject("TimerScheduler");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            s_Driver = go.AddComponent<TimerScheduler>();
        }

        void Update()
        {
            if (s_Driver != this)
            {
                return;
            }
            float now = Time.unscaledTime;
            int frame = Time.frameCount;
            foreach (Entry e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e) || frame <= e.frame || now + 1e-4f < e.due)
                {
                    continue;
                }
                // A method of an object destroyed since is not called; its timer ends.
                UnityEngine.Object owner = e.callback != null ? e.callback.Target as UnityEngine.Object : null;
                if (e.callback == null || (!ReferenceEquals(owner, null) && owner == null))
                {
                    s_Entries.Remove(e);
                    continue;
                }
                if (e.loop)
                {
                    e.frame = frame;
                    e.due += e.interval;
                    if (e.due <= now)
                    {
                        e.due = now + e.interval;
                    }
                }
                else
                {
                    s_Entries.Remove(e);
                }
                try
                {
                    e.callback();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
