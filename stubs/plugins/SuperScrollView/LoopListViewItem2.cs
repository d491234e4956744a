// Stand-in for the loop list view library's list item: the component on each item prefab of a LoopListView2.
using UnityEngine;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour
    {
        // Set by the list: the prefab the item came from and its place along the list.
        internal string m_PrefabName;
        internal float m_StartPos;
        internal float m_Length;

        /// <summary>Index of the list entry the item shows, or -1 while pooled.</summary>
        public int ItemIndex { get; internal set; } = -1;
        /// <summary>Kept while the item is pooled and reused, so a list's one-time setup runs once per item.</summary>
        public bool IsInitHandlerCalled { get; set; }
        public LoopListView2 ParentListView { get; internal set; }
        /// <summary>Set by LoopListView2.UpdateAllShownItemSnapData: viewport snap point minus item snap point, along the list.</summary>
        public float DistanceWithViewPortSnapCenter { get; internal set; }

        public RectTransform CachedRectTransform
        {
            get
            {
                if (m_CachedRectTransform == null) m_CachedRectTransform = GetComponent<RectTransform>();
                return m_CachedRectTransform;
            }
        }
        RectTransform m_CachedRectTransform;
    }
}
