// Stand-in for Unity's UI Image and RawImage: they hold their sprite or texture and size themselves
// to it on SetNativeSize; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { if (ReferenceEquals(m_Sprite, value)) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; SetVerticesDirty(); } }
        public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }

        /// <summary>Sprite pixels per canvas unit: the sprite's pixels per unit over the canvas's reference pixels per unit.</summary>
        public float pixelsPerUnit
        {
            get
            {
                Sprite s = overrideSprite;
                float spritePpu = s != null ? s.pixelsPerUnit : 100f;
                Canvas c = canvas;
                float reference = c != null ? c.referencePixelsPerUnit : 100f;
                return reference > 0f ? spritePpu / reference : 1f;
            }
        }

        /// <summary>Sizes the rectangle to the sprite's pixel size (anchors brought together, as in Unity).</summary>
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            float ppu = pixelsPerUnit;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { if (ReferenceEquals(m_Texture, value)) return; m_Texture = value; SetAllDirty(); } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Texture == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
            SetAllDirty();
        }
    }
}
