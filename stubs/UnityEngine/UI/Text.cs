// Stand-in for Unity's UI Text and the text layout it uses (TextAnchor, TextGenerator,
// TextGenerationSettings, UILineInfo). With no fonts, a character's width is estimated from the font
// size (full width for CJK and other wide characters, about half for the rest); lines break at '\n'
// and wrap at the rectangle's width, at a space or before a wide character. Rich-text tags take no room.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public bool richText;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public bool resizeTextForBestFit;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
        public float leading;
    }

    public sealed class TextGenerator
    {
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        internal readonly List<float> m_LineWidths = new List<float>();
        internal float m_LineHeight;

        public IList<UILineInfo> lines { get { return m_Lines; } }
        public int lineCount { get { return m_Lines.Count; } }
        public int characterCount { get; private set; }

        /// <summary>Breaks the string into lines for the settings' font size and width (no wrapping when the width is 0).</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            m_Lines.Clear(); m_LineWidths.Clear();
            characterCount = str.Length;
            int fs = settings.fontSize > 0 ? settings.fontSize : 14;
            // The line height is a fixed 1.15 times the font size. There is no lineSpacing
            // setting, while Unity's Text scales the line height by its lineSpacing.
            m_LineHeight = fs * 1.15f;
            float limit = settings.generationExtents.x;
            int start = 0, lastBreak = -1;
            float x = 0f;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c == '\n') { AddLine(start, x); start = i + 1; x = 0f; lastBreak = -1; continue; }
                int tagEnd = settings.richText ? TagEnd(str, i) : -1;
                if (tagEnd > i) { i = tagEnd; continue; }
                float w = CharWidth(c, fs);
                // Lines are broken only by this width check, at the given font size.
                // resizeTextForBestFit is carried in the settings but never read, so text is never
                // shrunk to fit as Unity's best fit does.
                if (limit > 0f && x + w > limit + 0.01f && i > start && c != ' ')
                {
                    int breakAt = IsWide(c) || lastBreak <= start ? i : lastBreak;
                    AddLine(start, Width(str, start, breakAt, fs, settings.richText));
                    start = breakAt;
                    x = Width(str, start, i, fs, settings.richText);
                    lastBreak = -1;
                }
                x += w;
                if (c == ' ' || IsWide(c)) lastBreak = i + 1;
            }
            AddLine(start, x);
            return true;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.generationExtents = Vector2.zero;
            Populate(str, settings);
            float w = 0f;
            foreach (float lw in m_LineWidths) w = Math.Max(w, lw);
            return w;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            Populate(str, settings);
            return m_Lines.Count * m_LineHeight;
        }

        void AddLine(int start, float width)
        {
            m_Lines.Add(new UILineInfo { startCharIdx = start, height = Mathf.CeilToInt(m_LineHeight), topY = -m_Lines.Count * m_LineHeight });
            m_LineWidths.Add(width);
        }

        static float Width(string s, int from, int to, int fs, bool rich)
        {
            float w = 0f;
            for (int i = from; i < to; i++)
            {
                int tagEnd = rich ? TagEnd(s, i) : -1;
                if (tagEnd > i) { i = tagEnd; continue; }
                w += CharWidth(s[i], fs);
            }
            return w;
        }

        internal static bool IsWide(char c)
        {
            return c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
                || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6));
        }
        static float CharWidth(char c, int fs)
        {
            if (IsWide(c)) return fs;
            return c == ' ' ? fs * 0.3f : fs * 0.5f;
        }
        static readonly string[] s_Tags = { "b", "i", "color", "size", "material", "quad" };
        /// <summary>The index of the '>' closing a rich-text tag that starts at i, or -1.</summary>
        static int TagEnd(string s, int i)
        {
            if (s[i] != '<') return -1;
            int end = s.IndexOf('>', i);
            if (end < 0) return -1;
            string tag = s.Substring(i + 1, end - i - 1);
            if (tag.StartsWith("/")) tag = tag.Substring(1);
            int eq = tag.IndexOf('=');
            if (eq >= 0) tag = tag.Substring(0, eq);
            return Array.IndexOf(s_Tags, tag) >= 0 ? end : -1;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_RichText = true;
        [SerializeField] bool m_ResizeTextForBestFit;
        [NonSerialized] TextGenerator m_Generator;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text)) return;
                    m_Text = "";
                }
                else if (m_Text == value) return;
                else m_Text = value;
                SetVerticesDirty();
            }
        }
        public int fontSize { get { return m_FontSize; } set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; SetVerticesDirty(); } }
        public bool resizeTextForBestFit { get { return m_ResizeTextForBestFit; } set { m_ResizeTextForBestFit = value; SetVerticesDirty(); } }
        public TextGenerator cachedTextGenerator { get { return m_Generator ?? (m_Generator = new TextGenerator()); } }

        /// <summary>The width of the longest line, unwrapped.</summary>
        public virtual float preferredWidth { get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); } }
        /// <summary>The height of the lines wrapped at the current width.</summary>
        public virtual float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                return new TextGenerator().GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rt != null ? rt.rect.width : 0f, 0f)));
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            RectTransform rt = rectTransform;
            return new TextGenerationSettings
            {
                color = color, fontSize = m_FontSize, richText = m_RichText, scaleFactor = 1f, textAnchor = m_Alignment,
                resizeTextForBestFit = m_ResizeTextForBestFit, generationExtents = extents, pivot = rt != null ? rt.pivot : new Vector2(0.5f, 0.5f),
            };
        }

        /// <summary>One quad per line, placed by the alignment inside the rectangle.</summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Unity's Text emits one quad per visible character glyph. Here each non-empty line is
            // one solid quad in the text color, so vertex counts differ from Unity's.
            vh.Clear();
            RectTransform rt = rectTransform;
            if (rt == null) return;
            Rect r = rt.rect;
            TextGenerator gen = cachedTextGenerator;
            gen.Populate(m_Text, GetGenerationSettings(r.size));
            int a = (int)m_Alignment;
            float ax = (a % 3) * 0.5f, ay = (a / 3) * 0.5f;
            float total = gen.lineCount * gen.m_LineHeight;
            float top = r.yMax - (r.height - total) * ay;
            for (int i = 0; i < gen.lineCount; i++)
            {
                float w = gen.m_LineWidths[i];
                if (w <= 0f) continue;
                float x = r.xMin + (r.width - w) * ax;
                vh.AddQuad(new Rect(x, top - (i + 1) * gen.m_LineHeight, w, gen.m_LineHeight), color);
            }
        }
    }
}
