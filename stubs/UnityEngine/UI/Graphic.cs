// Stand-in for Unity's UI graphics base: UIVertex, VertexHelper, Graphic, MaskableGraphic and
// BaseMeshEffect. Graphics hold their colour and material and build their mesh (a list of vertices)
// when changed, running the object's mesh effects over it; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
    }
}

namespace UnityEngine.UI
{
    /// <summary>The vertices and triangles a graphic's mesh is built from.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Verts.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }
        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
        public void Dispose() { Clear(); }

        internal void AddQuad(Rect r, Color32 color)
        {
            int start = m_Verts.Count;
            m_Verts.Add(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = color, uv0 = new Vector2(0f, 0f), normal = Vector3.back });
            m_Verts.Add(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = color, uv0 = new Vector2(0f, 1f), normal = Vector3.back });
            m_Verts.Add(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = color, uv0 = new Vector2(1f, 1f), normal = Vector3.back });
            m_Verts.Add(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = color, uv0 = new Vector2(1f, 0f), normal = Vector3.back });
            m_Indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        static readonly VertexHelper s_VertexHelper = new VertexHelper();

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] UnityAction m_OnDirtyVertsCallback;
        [NonSerialized] bool m_InDirtyCallback;

        protected Graphic() { useLegacyMeshGeneration = true; }

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default"))); } }
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }
        /// <summary>
        /// Null in this stub, where Unity's base Graphic gives its white texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return Canvas.Nearest(transform); } }
        protected bool useLegacyMeshGeneration { get; set; }

        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// Layout and material dirtying do nothing in this stub, where Unity queues a layout or
        /// material rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetMaterialDirty() { }
        /// <summary>Marks the mesh for a rebuild at the canvas update and tells the listeners at once, as Unity does.</summary>
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            CanvasUpdate.s_Dirty.Add(this);
            // The reentry guard and the try/catch differ from Unity, which calls the listeners
            // every time and lets their exceptions propagate. Here a listener that dirties this
            // graphic again is not called a second time, and its exception is only logged.
            if (m_OnDirtyVertsCallback == null || m_InDirtyCallback) return;
            m_InDirtyCallback = true;
            try { m_OnDirtyVertsCallback(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { m_InDirtyCallback = false; }
        }
        public void RegisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertsCallback += action; }
        public void UnregisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertsCallback -= action; }

        /// <summary>Fills the mesh: by default one quad over the rectangle in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            RectTransform rt = rectTransform;
            if (rt != null) vh.AddQuad(rt.rect, color);
        }

        internal void Rebuild()
        {
            VertexHelper vh = s_VertexHelper;
            vh.Clear();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
            {
                if (effect.isActiveAndEnabled) effect.ModifyMesh(vh);
            }
        }

        internal override void OnEngineEnable()
        {
            CanvasUpdate.Add(CanvasUpdate.s_Graphics, this);
            CanvasUpdate.s_Dirty.Add(this);
        }
        internal override void OnEngineDisable() { CanvasUpdate.s_Graphics.Remove(this); }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    /// <summary>A component that changes the mesh of the graphic on its object.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);

        internal override void OnEngineEnable() { Dirty(); }
        internal override void OnEngineDisable() { Dirty(); }
        void Dirty()
        {
            // The graphic is added to the dirty set directly, where Unity calls its
            // SetVerticesDirty. As a result, dirty-vertices listeners are not told, and an
            // inactive graphic is still queued.
            Graphic g = graphic;
            if (g != null) CanvasUpdate.s_Dirty.Add(g);
        }
    }
}
