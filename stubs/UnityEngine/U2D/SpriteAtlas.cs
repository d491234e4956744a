// Stand-in for Unity's UnityEngine.U2D.SpriteAtlas: an atlas is a sub-folder of a bundle and its
// sprites are the images in it; a sprite it lacks comes back as a blank placeholder named so.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, string> m_Files = new Dictionary<string, string>();
        readonly Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

        internal SpriteAtlas(string name, string folder)
        {
            this.name = name;
            if (folder == null || !Directory.Exists(folder)) return;
            foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (ext != ".png" && ext != ".jpg" && ext != ".jpeg") continue;
                string key = Path.GetFileNameWithoutExtension(f).ToLowerInvariant();
                if (!m_Files.ContainsKey(key)) m_Files[key] = f;
            }
        }

        public int spriteCount { get { return m_Files.Count; } }

        /// <summary>
        /// A name with no image gives a placeholder sprite here, where Unity returns null; a found
        /// sprite is cached and returned again, where Unity clones one per call.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            if (name == null) return null;
            string key = name.ToLowerInvariant();
            if (m_Sprites.TryGetValue(key, out Sprite s) && s) return s;
            if (m_Files.TryGetValue(key, out string path))
            {
                string stem = Path.GetFileNameWithoutExtension(path);
                s = AssetFolder.MakeSprite(AssetFolder.ReadTexture(path, stem), stem);
            }
            else s = Sprite.Placeholder(name);
            m_Sprites[key] = s;
            return s;
        }
    }
}
