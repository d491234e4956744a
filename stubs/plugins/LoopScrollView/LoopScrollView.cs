// Stand-in for the loop scroll view library: a list that builds every entry through the game's callbacks under its content, and scrolls to an entry.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LoopScrollViewExtern
{
    /// <summary>
    /// Base of the components on a LoopScrollView's item prefabs.
    /// </summary>
    public class LoopScrollItem : MonoBehaviour
    {
        internal string m_PrefabName;
        internal int m_Index = -1;
        internal Vector2 m_Size;
        internal float m_StartPos;
    }

    /// <summary>
    /// Entries are laid out one after another from the content's start: left to right when
    /// m_Horizontal is set, top to bottom otherwise, each as large as the size callback says.
    /// Scrolling moves the content's localPosition (x goes negative, y positive, as the list scrolls
    /// on).
    /// </summary>
    public class LoopScrollView : MonoBehaviour
    {
        /// <summary>The item prefabs, found by name in GetItem.</summary>
        public List<GameObject> m_ItemPrefabs = new List<GameObject>();
        /// <summary>The items' parent; when unset, the content of a ScrollRect on this object, or this transform.</summary>
        public RectTransform m_Content;
        public bool m_Horizontal;
        public float m_Spacing;

        Func<LoopScrollView, int, LoopScrollItem> m_OnGetItem;
        Func<int, Vector2> m_OnGetItemSize;
        bool m_Inited;
        int m_FocusIndex = -1;
        float m_ListLength;
        Coroutine m_Scrolling;
        readonly List<LoopScrollItem> m_Items = new List<LoopScrollItem>();
        readonly Dictionary<string, List<LoopScrollItem>> m_Pools = new Dictionary<string, List<LoopScrollItem>>();

        public RectTransform content
        {
            get
            {
                if (m_Content != null) return m_Content;
                ScrollRect scroll = GetComponent<ScrollRect>();
                if (scroll != null && scroll.content != null) return scroll.content;
                return GetComponent<RectTransform>();
            }
        }

        Transform Container
        {
            get
            {
                RectTransform c = content;
                return c != null ? (Transform)c : transform;
            }
        }

        public bool IsInit()
        {
            return m_Inited;
        }

        /// <summary>Builds entries 0..count-1 through getItem (which calls GetItem), sized by getItemSize.</summary>
        public void Init(int count, Func<LoopScrollView, int, LoopScrollItem> getItem, Func<int, Vector2> getItemSize)
        {
            m_OnGetItem = getItem;
            m_OnGetItemSize = getItemSize;
            // Recycled to the front of the pools, so each entry tends to get its item back.
            for (int i = m_Items.Count - 1; i >= 0; i--) Recycle(m_Items[i]);
            m_Items.Clear();
            m_Inited = true;
            float pos = 0f;
            for (int i = 0; i < count && m_OnGetItem != null; i++)
            {
                LoopScrollItem item = m_OnGetItem(this, i);
                if (item == null) break;
                item.m_Index = i;
                item.m_Size = m_OnGetItemSize != null ? m_OnGetItemSize(i) : Vector2.zero;
                item.m_StartPos = pos;
                float length = m_Horizontal ? item.m_Size.x : item.m_Size.y;
                // Each item's centre sits half its size after its start.
                item.transform.localPosition = m_Horizontal ? new Vector3(pos + length * 0.5f, 0f, 0f) : new Vector3(0f, -pos - length * 0.5f, 0f);
                RectTransform rt = item.GetComponent<RectTransform>();
                if (rt != null && item.m_Size != Vector2.zero) rt.sizeDelta = item.m_Size;
                m_Items.Add(item);
                pos += length + m_Spacing;
            }
            m_ListLength = Math.Max(0f, pos - m_Spacing);
            RectTransform c = content;
            if (c != null && c != GetComponent<RectTransform>())
            {
                Vector2 size = c.sizeDelta;
                if (m_Horizontal) size.x = m_ListLength; else size.y = m_ListLength;
                c.sizeDelta = size;
            }
        }

        /// <summary>An item of the named prefab, from the pool or newly made under the content.</summary>
        public LoopScrollItem GetItem(string prefabName)
        {
            List<LoopScrollItem> pool;
            if (m_Pools.TryGetValue(prefabName, out pool))
            {
                while (pool.Count > 0)
                {
                    LoopScrollItem pooled = pool[0];
                    pool.RemoveAt(0);
                    if (pooled == null) continue;
                    pooled.gameObject.SetActive(true);
                    return pooled;
                }
            }
            foreach (GameObject prefab in m_ItemPrefabs)
            {
                if (prefab == null || prefab.name != prefabName) continue;
                GameObject go = Instantiate(prefab, Container, false);
                go.name = prefab.name;
                go.SetActive(true);
                LoopScrollItem item = go.GetComponent<LoopScrollItem>();
                if (item == null) item = go.AddComponent<LoopScrollItem>();
                item.m_PrefabName = prefabName;
                return item;
            }
            Debug.LogError("LoopScrollView: no item prefab named " + prefabName);
            return null;
        }

        void Recycle(LoopScrollItem item)
        {
            if (item == null) return;
            item.m_Index = -1;
            item.gameObject.SetActive(false);
            List<LoopScrollItem> pool;
            if (!m_Pools.TryGetValue(item.m_PrefabName, out pool))
            {
                pool = new List<LoopScrollItem>();
                m_Pools[item.m_PrefabName] = pool;
            }
            pool.Insert(0, item);
        }

        public LoopScrollItem GetItemByIndex(int index)
        {
            if (index < 0 || index >= m_Items.Count) return null;
            return m_Items[index];
        }

        public void SetFocusIndex(int index)
        {
            m_FocusIndex = index;
        }

        public LoopScrollItem GetFocusItem()
        {
            return GetItemByIndex(m_FocusIndex);
        }

        /// <summary>
        /// Scrolls so the entry lies at the top (start), middle or bottom (end) of the view, over
        /// duration seconds, then calls onFinished.
        /// </summary>
        public void ScrollToItem(int index, ScrollToEnum scrollTo, float duration = 0f, Action onFinished = null)
        {
            LoopScrollItem item = GetItemByIndex(index);
            RectTransform c = content;
            if (item == null || c == null)
            {
                if (onFinished != null) onFinished();
                return;
            }
            float length = m_Horizontal ? item.m_Size.x : item.m_Size.y;
            float view = ViewLength;
            float scroll = item.m_StartPos;
            if (scrollTo == ScrollToEnum.Middle) scroll = item.m_StartPos + length * 0.5f - view * 0.5f;
            else if (scrollTo == ScrollToEnum.Down) scroll = item.m_StartPos + length - view;
            scroll = Mathf.Clamp(scroll, 0f, Mathf.Max(0f, m_ListLength - view));
            Vector3 target = c.localPosition;
            if (m_Horizontal) target.x = -scroll; else target.y = scroll;
            if (m_Scrolling != null) StopCoroutine(m_Scrolling);
            m_Scrolling = null;
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                c.localPosition = target;
                if (onFinished != null) onFinished();
                return;
            }
            m_Scrolling = StartCoroutine(MoveContent(c, target, duration, onFinished));
        }

        IEnumerator MoveContent(Transform c, Vector3 target, float duration, Action onFinished)
        {
            Vector3 from = c.localPosition;
            float t = 0f;
            while (t < duration)
            {
                yield return null;
                t += Time.deltaTime;
                c.localPosition = Vector3.Lerp(from, target, t / duration);
            }
            m_Scrolling = null;
            if (onFinished != null) onFinished();
        }

        float ViewLength
        {
            get
            {
                RectTransform rt = GetComponent<RectTransform>();
                if (rt == null) return 0f;
                return m_Horizontal ? rt.rect.width : rt.rect.height;
            }
        }
    }
}
