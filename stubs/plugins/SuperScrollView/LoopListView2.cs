// Stand-in for the loop list view library's list: builds every entry through the game's callback under the ScrollRect's content, lays them out, pools them, scrolls and snaps.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView
{
    /// <summary>
    /// One item prefab a list can create, found by the prefab's name in NewListViewItem.
    /// </summary>
    [Serializable]
    public class ItemPrefabConfData
    {
        public GameObject mItemPrefab = null;
        /// <summary>Space after each item of this prefab, along the list.</summary>
        public float mPadding = 0;
        /// <summary>Items made into the pool when the list is initialised.</summary>
        public int mInitCreateCount = 0;
        /// <summary>Offset of the items across the list.</summary>
        public float mStartPosOffset = 0;
    }

    /// <summary>
    /// Distances (in list units) at which items are made and recycled. Every entry is built here, so
    /// the values are kept but do not change what is shown.
    /// </summary>
    public class LoopListViewInitParam
    {
        public float mDistanceForRecycle0 = 300;
        public float mDistanceForNew0 = 200;
        public float mDistanceForRecycle1 = 300;
        public float mDistanceForNew1 = 200;

        public static LoopListViewInitParam CopyDefaultInitParam()
        {
            return new LoopListViewInitParam();
        }
    }

    /// <summary>
    /// Sits on the GameObject of a ScrollRect; items go under the ScrollRect's content (or under this
    /// transform when there is none). Scrolling moves the content's anchoredPosition along the list.
    /// </summary>
    public class LoopListView2 : MonoBehaviour
    {
        public List<ItemPrefabConfData> mItemPrefabDataList = new List<ItemPrefabConfData>();
        public ListItemArrangeType mArrangeType = ListItemArrangeType.TopToBottom;
        /// <summary>Snap points, as pivots of the viewport and of an item (0.5 = centre).</summary>
        public Vector2 mViewPortSnapPivot = new Vector2(0.5f, 0.5f);
        public Vector2 mItemSnapPivot = new Vector2(0.5f, 0.5f);

        Func<LoopListView2, int, LoopListViewItem2> m_OnGetItemByIndex;
        LoopListViewInitParam m_InitParam;
        int m_ItemTotalCount;
        float m_ListLength;
        readonly List<LoopListViewItem2> m_Shown = new List<LoopListViewItem2>();
        readonly Dictionary<string, List<LoopListViewItem2>> m_Pools = new Dictionary<string, List<LoopListViewItem2>>();

        public bool Inited { get; private set; }
        public int ShownItemCount { get { return m_Shown.Count; } }

        bool IsVertical
        {
            get { return mArrangeType == ListItemArrangeType.TopToBottom || mArrangeType == ListItemArrangeType.BottomToTop; }
        }

        RectTransform Content
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                return scroll != null ? scroll.content : null;
            }
        }

        Transform Container
        {
            get
            {
                RectTransform content = Content;
                return content != null ? (Transform)content : transform;
            }
        }

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, LoopListViewInitParam initParam = null)
        {
            m_OnGetItemByIndex = onGetItemByIndex;
            m_InitParam = initParam ?? LoopListViewInitParam.CopyDefaultInitParam();
            if (!Inited)
            {
                Inited = true;
                foreach (ItemPrefabConfData conf in mItemPrefabDataList)
                {
                    if (conf == null || conf.mItemPrefab == null) continue;
                    for (int i = 0; i < conf.mInitCreateCount; i++) Recycle(CreateItem(conf), false);
                }
            }
            SetListItemCount(itemTotalCount, true);
        }

        /// <summary>
        /// An item of the named prefab, from the pool or newly made under the content; called by the
        /// list's callback.
        /// </summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            List<LoopListViewItem2> pool;
            if (m_Pools.TryGetValue(itemPrefabName, out pool))
            {
                while (pool.Count > 0)
                {
                    LoopListViewItem2 pooled = pool[0];
                    pool.RemoveAt(0);
                    if (pooled == null) continue;
                    pooled.gameObject.SetActive(true);
                    return pooled;
                }
            }
            foreach (ItemPrefabConfData conf in mItemPrefabDataList)
            {
                if (conf != null && conf.mItemPrefab != null && conf.mItemPrefab.name == itemPrefabName) return CreateItem(conf);
            }
            Debug.LogError("LoopListView2: no item prefab named " + itemPrefabName);
            return null;
        }

        LoopListViewItem2 CreateItem(ItemPrefabConfData conf)
        {
            GameObject go = Instantiate(conf.mItemPrefab, Container, false);
            go.name = conf.mItemPrefab.name;
            go.SetActive(true);
            LoopListViewItem2 item = go.GetComponent<LoopListViewItem2>();
            if (item == null) item = go.AddComponent<LoopListViewItem2>();
            item.m_PrefabName = conf.mItemPrefab.name;
            item.ParentListView = this;
            return item;
        }

        // Items recycled by a rebuild go to the front of their pool, so each entry tends to get its item back.
        void Recycle(LoopListViewItem2 item, bool atFront)
        {
            if (item == null) return;
            item.ItemIndex = -1;
            item.gameObject.SetActive(false);
            List<LoopListViewItem2> pool;
            if (!m_Pools.TryGetValue(item.m_PrefabName, out pool))
            {
                pool = new List<LoopListViewItem2>();
                m_Pools[item.m_PrefabName] = pool;
            }
            if (atFront) pool.Insert(0, item); else pool.Add(item);
        }

        /// <summary>
        /// Changes the entry count and builds the entries again; resetPos scrolls back to the start,
        /// otherwise the scroll is kept within the new length.
        /// </summary>
        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            float scroll = resetPos ? 0f : Scroll;
            m_ItemTotalCount = Math.Max(0, itemCount);
            Rebuild();
            Scroll = Mathf.Clamp(scroll, 0f, MaxScroll);
        }

        /// <summary>Asks the callback again for every shown entry.</summary>
        public void RefreshAllShownItem()
        {
            float scroll = Scroll;
            Rebuild();
            Scroll = Mathf.Clamp(scroll, 0f, MaxScroll);
        }

        void Rebuild()
        {
            for (int i = m_Shown.Count - 1; i >= 0; i--) Recycle(m_Shown[i], true);
            m_Shown.Clear();
            if (m_OnGetItemByIndex == null) return;
            for (int i = 0; i < m_ItemTotalCount; i++)
            {
                LoopListViewItem2 item = m_OnGetItemByIndex(this, i);
                // The callback answers null past the entries it has.
                if (item == null) break;
                item.ItemIndex = i;
                m_Shown.Add(item);
            }
            Layout();
        }

        ItemPrefabConfData ConfOf(LoopListViewItem2 item)
        {
            foreach (ItemPrefabConfData conf in mItemPrefabDataList)
            {
                if (conf != null && conf.mItemPrefab != null && conf.mItemPrefab.name == item.m_PrefabName) return conf;
            }
            return null;
        }

        // Each item is anchored at the list's start edge and placed after the one before it.
        void Layout()
        {
            bool vertical = IsVertical;
            float pos = 0f;
            foreach (LoopListViewItem2 item in m_Shown)
            {
                ItemPrefabConfData conf = ConfOf(item);
                float cross = conf != null ? conf.mStartPosOffset : 0f;
                RectTransform rt = item.CachedRectTransform;
                float length = 0f;
                if (rt != null)
                {
                    Vector2 size = rt.rect.size;
                    length = vertical ? size.y : size.x;
                    Vector2 anchor;
                    Vector2 at;
                    switch (mArrangeType)
                    {
                        case ListItemArrangeType.BottomToTop: anchor = new Vector2(0.5f, 0f); at = new Vector2(cross, pos); break;
                        case ListItemArrangeType.LeftToRight: anchor = new Vector2(0f, 0.5f); at = new Vector2(pos, cross); break;
                        case ListItemArrangeType.RightToLeft: anchor = new Vector2(1f, 0.5f); at = new Vector2(-pos, cross); break;
                        default: anchor = new Vector2(0.5f, 1f); at = new Vector2(cross, -pos); break;
                    }
                    rt.anchorMin = anchor;
                    rt.anchorMax = anchor;
                    rt.pivot = anchor;
                    rt.sizeDelta = size;
                    rt.anchoredPosition = at;
                }
                item.m_StartPos = pos;
                item.m_Length = length;
                pos += length + (conf != null ? conf.mPadding : 0f);
            }
            m_ListLength = pos;
            RectTransform content = Content;
            if (content != null)
            {
                Vector2 size = content.sizeDelta;
                if (vertical) size.y = pos; else size.x = pos;
                content.sizeDelta = size;
            }
        }

        float ViewLength
        {
            get
            {
                RectTransform rt = GetComponent<RectTransform>();
                if (rt == null) return 0f;
                return IsVertical ? rt.rect.height : rt.rect.width;
            }
        }

        float MaxScroll { get { return Mathf.Max(0f, m_ListLength - ViewLength); } }

        // How far the list has scrolled from its start, in list units.
        float Scroll
        {
            get
            {
                RectTransform content = Content;
                if (content == null) return 0f;
                Vector2 p = content.anchoredPosition;
                switch (mArrangeType)
                {
                    case ListItemArrangeType.BottomToTop: return -p.y;
                    case ListItemArrangeType.LeftToRight: return -p.x;
                    case ListItemArrangeType.RightToLeft: return p.x;
                    default: return p.y;
                }
            }
            set
            {
                RectTransform content = Content;
                if (content == null) return;
                Vector2 p = content.anchoredPosition;
                switch (mArrangeType)
                {
                    case ListItemArrangeType.BottomToTop: p.y = -value; break;
                    case ListItemArrangeType.LeftToRight: p.x = -value; break;
                    case ListItemArrangeType.RightToLeft: p.x = value; break;
                    default: p.y = value; break;
                }
                content.anchoredPosition = p;
            }
        }

        // A pivot as the fraction of a length measured from the list's start edge.
        float AlongList(Vector2 pivot)
        {
            switch (mArrangeType)
            {
                case ListItemArrangeType.BottomToTop: return pivot.y;
                case ListItemArrangeType.LeftToRight: return pivot.x;
                case ListItemArrangeType.RightToLeft: return 1f - pivot.x;
                default: return 1f - pivot.y;
            }
        }

        /// <summary>Scrolls so the entry's start edge lies offset units inside the viewport's start edge.</summary>
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            if (m_Shown.Count == 0) return;
            LoopListViewItem2 item = m_Shown[Mathf.Clamp(itemIndex, 0, m_Shown.Count - 1)];
            Scroll = Mathf.Clamp(item.m_StartPos - offset, 0f, MaxScroll);
        }

        /// <summary>The index-th item shown (entries are all shown, in order), or null.</summary>
        public LoopListViewItem2 GetShownItemByIndex(int index)
        {
            if (index < 0 || index >= m_Shown.Count) return null;
            return m_Shown[index];
        }

        /// <summary>Scrolls so the entry's snap point lies on the viewport's snap point.</summary>
        public void SetSnapTargetItemIndex(int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= m_Shown.Count) return;
            LoopListViewItem2 item = m_Shown[itemIndex];
            Scroll = item.m_StartPos + item.m_Length * AlongList(mItemSnapPivot) - ViewLength * AlongList(mViewPortSnapPivot);
        }

        public void UpdateAllShownItemSnapData()
        {
            float viewPoint = ViewLength * AlongList(mViewPortSnapPivot);
            float scroll = Scroll;
            foreach (LoopListViewItem2 item in m_Shown)
            {
                float itemPoint = item.m_StartPos - scroll + item.m_Length * AlongList(mItemSnapPivot);
                item.DistanceWithViewPortSnapCenter = viewPoint - itemPoint;
            }
        }
    }
}
