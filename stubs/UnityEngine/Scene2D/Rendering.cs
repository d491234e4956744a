// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, ParticleSystemRenderer), ParticleSystem,
// SortingGroup, lightmaps and RenderTexture: they hold and report their settings; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        int m_SortingOrder;
        string m_SortingLayerName = "Default";
        int m_SortingLayerID;
        Material m_SharedMaterial;
        bool m_MaterialInstanced;
        MaterialPropertyBlock m_PropertyBlock;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        /// <summary>
        /// Setting the name leaves sortingLayerID as it was. In Unity the two refer to the same
        /// layer and change together.
        /// </summary>
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; m_MaterialInstanced = false; } }
        /// <summary>The renderer's own copy of its shared material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!m_MaterialInstanced)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" } : new Material((Shader)null);
                    m_MaterialInstanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_MaterialInstanced = true; }
        }
        /// <summary>
        /// This stub has only one material slot: an array set here keeps only its first entry, and
        /// reads return at most one. Unity keeps one material for each slot.
        /// </summary>
        public Material[] sharedMaterials
        {
            get { return m_SharedMaterial != null ? new[] { m_SharedMaterial } : new Material[0]; }
            set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        }
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_PropertyBlock = properties; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;
        SpriteDrawMode m_DrawMode;
        Vector2 m_Size = Vector2.one;

        /// <summary>With the Simple draw mode the size follows the sprite, as in Unity.</summary>
        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (m_DrawMode == SpriteDrawMode.Simple && value != null) m_Size = value.bounds.size;
            }
        }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get { return m_DrawMode; } set { m_DrawMode = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    /// <summary>Plays from the moment it comes to life (play on awake, looping), until stopped.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        bool m_Playing = true;
        bool m_Paused;
        float m_Time;
        float m_StartTime;

        internal override void OnAttached() { m_StartTime = Time.time; }

        public bool isPlaying { get { return m_Playing && !m_Paused && gameObject.activeInHierarchy; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }
        public float time
        {
            get { return isPlaying ? m_Time + Time.time - m_StartTime : m_Time; }
            set { m_Time = value; m_StartTime = Time.time; }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (!p.m_Playing || p.m_Paused) { p.m_Time = p.m_Paused ? p.m_Time : 0f; p.m_StartTime = Time.time; }
                p.m_Playing = true; p.m_Paused = false;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; p.m_Time = 0f; }
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { if (p.isPlaying) { p.m_Time = p.time; p.m_Paused = true; } }
        }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        /// <summary>Moves the system's clock on by t and leaves it paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                float now = restart ? 0f : p.time;
                p.m_Time = now + t;
                p.m_Playing = true; p.m_Paused = true;
            }
        }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
        public Texture2D lightmapDir { get; set; }
    }

    public static class LightmapSettings
    {
        static LightmapData[] s_Lightmaps = new LightmapData[0];
        public static LightmapData[] lightmaps { get { return s_Lightmaps; } set { s_Lightmaps = value ?? new LightmapData[0]; } }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public bool Create() { return true; }
        public void Release() { }
        /// <summary>
        /// Here IsCreated is always true, even before Create and after Release. In Unity it is
        /// false until the texture is created and false again once it is released.
        /// </summary>
        public bool IsCreated() { return true; }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0); }
        /// <summary>A released texture of the same size is handed out again, as Unity's pool does.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            lock (s_Free)
            {
                RenderTexture rt = s_Free.Find(r => r.width == width && r.height == height && r.depth == depthBuffer);
                if (rt != null) { s_Free.Remove(rt); return rt; }
            }
            return new RenderTexture(width, height, depthBuffer) { name = "TempBuffer " + width + "x" + height };
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            lock (s_Free) { if (!s_Free.Contains(temp)) s_Free.Add(temp); }
            if (active == temp) active = null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        /// <summary>
        /// As with Renderer, the layer name and ID are not kept in step here, unlike in Unity.
        /// </summary>
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
    }
}
