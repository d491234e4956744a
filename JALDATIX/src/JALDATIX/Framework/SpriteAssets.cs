using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.Framework
{
    /// <summary>
    /// A named set of sprites kept as one asset in a bundle; GetSprite picks one by name.
    /// </summary>
    public class SpriteAssets : ScriptableObject
    {
        public List<Sprite> sprites = new List<Sprite>();

        private Dictionary<string, Sprite> m_ByName;

        /// <summary>
        /// The sprite of that name. Art the set does not hold comes back as a blank sprite of that
        /// name (kept, so the same one each time); null only for an empty name.
        /// </summary>
        public Sprite GetSprite(string spriteName)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                return null;
            }
            if (m_ByName == null)
            {
                m_ByName = new Dictionary<string, Sprite>();
                if (sprites != null)
                {
                    foreach (Sprite s in sprites)
                    {
                        if (s != null && !m_ByName.ContainsKey(s.name))
                        {
                            m_ByName.Add(s.name, s);
                        }
                    }
                }
            }
            Sprite sprite;
            if (!m_ByName.TryGetValue(spriteName, out sprite) || sprite == null)
            {
                var texture = new Texture2D(4, 4);
                texture.name = spriteName;
                sprite = Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                sprite.name = spriteName;
                m_ByName[spriteName] = sprite;
            }
            return sprite;
        }
    }
}
