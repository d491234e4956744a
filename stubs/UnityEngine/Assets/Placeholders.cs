// Stand-in for Unity's art assets (Sprite, Texture, Texture2D, Material, Shader, AudioClip) and
// TextAsset. Nothing is drawn or played: art comes as a blank placeholder of the type asked for.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            m_Pixels = new Color32[Math.Max(0, width * height)];
        }
        /// <summary>
        /// Coordinates outside the texture give clear here, while Unity clamps or repeats them by
        /// the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return InRange(x, y) ? (Color)m_Pixels[y * width + x] : Color.clear; }
        public void SetPixel(int x, int y, Color c) { if (InRange(x, y)) m_Pixels[y * width + x] = c; }
        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        bool InRange(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; m_Pixels = new Color32[w * h]; return true; }
        /// <summary>Reads what is drawn on the screen: nothing is drawn, so the pixels stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>Keeps the encoded bytes; the size is read from a PNG header when there is one.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            m_Encoded = data;
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                m_Pixels = new Color32[width * height];
            }
            return true;
        }
        byte[] m_Encoded;
        /// <summary>The bytes this texture was loaded from, or a blank placeholder of none.</summary>
        public byte[] EncodeToPNG() { return m_Encoded ?? Encoding.ASCII.GetBytes("PNG placeholder " + width + "x" + height); }
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }
        /// <summary>
        /// Both give blank pixels and a new texture on every read, unlike Unity's shared white and
        /// black textures.
        /// </summary>
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
        public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
        /// <summary>A blank placeholder for art the data does not hold.</summary>
        public static Sprite Placeholder(string name)
        {
            var t = new Texture2D(4, 4) { name = name };
            Sprite s = Create(t, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
                return id;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value; }
        T Get<T>(string n, T d) { return m_Values.TryGetValue(n, out object v) && v is T t ? t : d; }
        public void SetFloat(string n, float v) { m_Values[n] = v; }
        /// <summary>
        /// Values set by id are kept apart from those set by name, so reading by name misses them.
        /// In Unity both reach the same property.
        /// </summary>
        public void SetFloat(int id, float v) { m_Values["#" + id] = v; }
        public float GetFloat(string n) { return Get(n, 0f); }
        public void SetInt(string n, int v) { m_Values[n] = v; }
        public int GetInt(string n) { return Get(n, 0); }
        public void SetColor(string n, Color v) { m_Values[n] = v; }
        public void SetColor(int id, Color v) { m_Values["#" + id] = v; }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetVector(string n, Vector4 v) { m_Values[n] = v; }
        public void SetVector(int id, Vector4 v) { m_Values["#" + id] = v; }
        public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
        public void SetTexture(string n, Texture t) { m_Values[n] = t; }
        public bool HasProperty(string n) { return m_Values.ContainsKey(n); }
        public void EnableKeyword(string k) { m_Values["kw:" + k] = true; }
        public void DisableKeyword(string k) { m_Values.Remove("kw:" + k); }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetFloat(string n, float v) { m_Values[n] = v; }
        public void SetFloat(int id, float v) { m_Values["#" + id] = v; }
        public void SetColor(string n, Color v) { m_Values[n] = v; }
        public void SetColor(int id, Color v) { m_Values["#" + id] = v; }
        public void SetVector(string n, Vector4 v) { m_Values[n] = v; }
        public float GetFloat(string n) { return m_Values.TryGetValue(n, out object v) && v is float f ? f : 0f; }
        public void Clear() { m_Values.Clear(); }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        /// <summary>A silent placeholder; its length is the art's own when known, else one second.</summary>
        public static AudioClip Placeholder(string name, float length = 1f)
        {
            return new AudioClip { name = name, length = length, samples = (int)(length * 44100) };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart((char)0xFEFF); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }
}
