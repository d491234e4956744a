// The engine stand-in's reading of an asset folder (a bundle or a Resources folder): its files are
// looked up by name, made into the asset type asked for and kept; art it lacks is a placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.U2D;

namespace UnityEngine
{
    internal sealed class AssetFolder
    {
        /// <summary>The file extension of a view (a prefab) in its plain JSON form.</summary>
        public const string ViewExtension = ".prefab.json";
        static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] s_AudioExt = { ".ogg", ".mp3", ".wav" };

        enum Kind { View, Text, Image, Audio, Atlas }

        /// <summary>A file (or a sub-folder, which is a sprite atlas). Keys, lower case, in the order a
        /// request is matched: the file name, the asset name, the name Unity would give the source.</summary>
        sealed class Entry
        {
            public string Path;
            public string Name;
            public string UnityName;
            public string[] Keys;
            public Kind Kind;
        }

        readonly string m_Path;
        readonly bool m_Recursive;
        List<Entry> m_Entries;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        public AssetFolder(string path, bool recursive)
        {
            m_Path = path;
            m_Recursive = recursive;
        }

        List<Entry> Entries
        {
            get
            {
                if (m_Entries != null) return m_Entries;
                m_Entries = new List<Entry>();
                if (!Directory.Exists(m_Path)) return m_Entries;
                SearchOption opt = m_Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                foreach (string f in Directory.GetFiles(m_Path, "*", opt).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string file = System.IO.Path.GetFileName(f);
                    string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
                    if (file.StartsWith(".") || ext == ".meta") continue;
                    var e = new Entry { Path = f, UnityName = file, Kind = Kind.Text, Name = System.IO.Path.GetFileNameWithoutExtension(file) };
                    if (file.EndsWith(ViewExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        e.Kind = Kind.View;
                        e.Name = file.Substring(0, file.Length - ViewExtension.Length);
                        e.UnityName = e.Name + ".prefab";
                    }
                    else if (s_ImageExt.Contains(ext)) e.Kind = Kind.Image;
                    else if (s_AudioExt.Contains(ext)) e.Kind = Kind.Audio;
                    else if (ext == ".atlas") e.Name = file;
                    e.Keys = new[] { file, e.Name, e.UnityName }.Select(k => k.ToLowerInvariant()).ToArray();
                    m_Entries.Add(e);
                }
                foreach (string d in Directory.GetDirectories(m_Path, "*", opt).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string dir = System.IO.Path.GetFileName(d);
                    var e = new Entry { Path = d, Name = dir, UnityName = dir + ".spriteatlas", Kind = Kind.Atlas };
                    e.Keys = new[] { dir.ToLowerInvariant(), e.UnityName.ToLowerInvariant() };
                    m_Entries.Add(e);
                }
                return m_Entries;
            }
        }

        static bool Gives(Kind k, Type t)
        {
            if (t == typeof(Object)) return true;
            switch (k)
            {
                case Kind.View: return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
                case Kind.Text: return t.IsAssignableFrom(typeof(TextAsset));
                case Kind.Image: return t.IsAssignableFrom(typeof(Texture2D)) || t == typeof(Sprite);
                case Kind.Audio: return t.IsAssignableFrom(typeof(AudioClip));
                default: return t.IsAssignableFrom(typeof(SpriteAtlas));
            }
        }

        /// <summary>A request is a name, a file name or an asset path ("Assets/.../Shop.prefab"), in any case.</summary>
        Entry Find(string name, Type type)
        {
            string key = name.Replace('\\', '/');
            // Only the part after the last slash is matched, so the folders in a request are
            // ignored, unlike Unity's full asset paths. Among same-named files with the same key
            // rank, the first in ordinal path order wins, and files come before sub-folders.
            key = key.Substring(key.LastIndexOf('/') + 1).ToLowerInvariant();
            Entry best = null;
            int bestRank = int.MaxValue;
            foreach (Entry e in Entries)
            {
                int r = Array.IndexOf(e.Keys, key);
                if (r >= 0 && r < bestRank && Gives(e.Kind, type)) { best = e; bestRank = r; }
            }
            return best;
        }

        public bool Contains(string name) { return !string.IsNullOrEmpty(name) && Find(name, typeof(Object)) != null; }
        public string[] AllAssetNames() { return Entries.Select(e => e.UnityName.ToLowerInvariant()).ToArray(); }

        /// <summary>The asset of the given type named so; art the folder lacks is a blank placeholder, a
        /// missing text or view is null.</summary>
        public Object Load(string name, Type type)
        {
            if (string.IsNullOrEmpty(name)) return null;
            type = type ?? typeof(Object);
            Entry e = Find(name, type);
            if (e != null) return Make(e, type);
            string shortName = name.Contains("/") ? System.IO.Path.GetFileNameWithoutExtension(name) : name;
            // Unity gives null for a name it cannot find. Here sprites, textures, audio clips,
            // materials, shaders, atlases and concrete ScriptableObjects come back as placeholders
            // instead, cached so that a repeated request gets the same object.
            return Cached("placeholder|" + type.FullName + "|" + shortName.ToLowerInvariant(), () => Placeholder(shortName, type));
        }

        public Object[] LoadAll(Type type)
        {
            type = type ?? typeof(Object);
            var list = new List<Object>();
            foreach (Entry e in Entries.ToArray())
            {
                if (!Gives(e.Kind, type)) continue;
                Object o = Make(e, type);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        Object Make(Entry e, Type type)
        {
            switch (e.Kind)
            {
                case Kind.View:
                    var go = (GameObject)Cached("view|" + e.Path, () => ViewLoader.Build(File.ReadAllText(e.Path), e.Name, this));
                    if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                    return go;
                case Kind.Text:
                    return Cached("text|" + e.Path, () => new TextAsset(File.ReadAllBytes(e.Path), e.Name));
                case Kind.Image:
                    var tex = (Texture2D)Cached("texture|" + e.Path, () => ReadTexture(e.Path, e.Name));
                    if (type == typeof(Sprite)) return Cached("sprite|" + e.Path, () => MakeSprite(tex, e.Name));
                    return tex;
                case Kind.Audio:
                    return Cached("audio|" + e.Path, () => AudioClip.Placeholder(e.Name));
                default:
                    return Cached("atlas|" + e.Path, () => new SpriteAtlas(e.Name, e.Path));
            }
        }

        Object Cached(string key, Func<Object> make)
        {
            if (m_Loaded.TryGetValue(key, out Object o) && o) return o;
            o = make();
            if (o != null) m_Loaded[key] = o;
            return o;
        }

        /// <summary>Destroys what this folder gave out (AssetBundle.Unload(true)).</summary>
        public void DestroyLoaded()
        {
            foreach (Object o in m_Loaded.Values) Object.DestroyImmediate(o);
            m_Loaded.Clear();
        }

        static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Placeholder(name);
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (type == typeof(Shader)) return new Shader { name = name };
            if (type == typeof(SpriteAtlas)) return new SpriteAtlas(name, null);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            return null;
        }

        /// <summary>A texture holding the file's bytes; its size is read from a PNG header.</summary>
        internal static Texture2D ReadTexture(string path, string name)
        {
            var t = new Texture2D(4, 4) { name = name };
            t.LoadImage(File.ReadAllBytes(path));
            return t;
        }
        internal static Sprite MakeSprite(Texture2D tex, string name)
        {
            Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        /// <summary>Marks an operation done at the start of the next frame.</summary>
        internal static T CompleteNextFrame<T>(T op) where T : AsyncOperation
        {
            Engine.RunNextFrame(op.Complete);
            return op;
        }
    }
}
