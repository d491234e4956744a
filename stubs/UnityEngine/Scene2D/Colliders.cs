// Stand-in for Unity's 2D colliders (Collider2D, BoxCollider2D) and LayerMask: bounds worked out from the
// transform's position and lossy scale, and OverlapPoint from those bounds. No physics simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        /// <summary>The world-space box of the shape: centred on the transform plus the scaled offset, flat in z.</summary>
        public virtual Bounds bounds { get { return Box(Vector2.zero); } }

        internal Bounds Box(Vector2 localSize)
        {
            Vector3 pos = transform.position, scale = transform.lossyScale;
            var center = new Vector3(pos.x + offset.x * scale.x, pos.y + offset.y * scale.y, pos.z);
            return new Bounds(center, new Vector3(Mathf.Abs(localSize.x * scale.x), Mathf.Abs(localSize.y * scale.y), 0f));
        }

        /// <summary>Whether the point lies in the collider's bounds; a disabled or inactive collider takes no hits.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max;
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds { get { return Box(size); } }
    }

    /// <summary>A layer bit mask; the layer names form a small fixed table (Unity's built-in layers and the game's own).</summary>
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Outline", 8 }
        };

        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            return layerName != null && s_Layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
        public static string LayerToName(int layer)
        {
            foreach (var kv in s_Layers) if (kv.Value == layer) return kv.Key;
            return "";
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
