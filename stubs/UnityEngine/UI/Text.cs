// Stand-in for Unity's UI text: UnityEngine.UI.Text, TextGenerator, TextGenerationSettings, Font and the text enums (engine not available here).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed class Font : Object { }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        public float GetPreferredHeight(string str, TextGenerationSettings settings) =>
            TextMetrics.Height(str, settings.fontSize, settings.lineSpacing, settings.horizontalOverflow == HorizontalWrapMode.Wrap ? settings.generationExtents.x : 0);
    }

    // The plain, repeatable text measure of the stand-in: each character is 0.5 × fontSize wide, a line is fontSize × 1.2 × lineSpacing high,
    // words wrap at the given width (0: no wrapping); rich-text tags take no room.
    internal static class TextMetrics
    {
        static readonly Regex Tags = new Regex("</?(b|i|u|s|color|size|material|quad|font|sup|sub|mark|align)(=[^>]*)?>");

        static string[] Paragraphs(string text) => (text == null ? "" : text.IndexOf('<') < 0 ? text : Tags.Replace(text, "")).Split('\n');

        internal static float Width(string text, float fontSize)
        {
            int n = 0;
            foreach (var p in Paragraphs(text)) n = Math.Max(n, p.Length);
            return n * 0.5f * fontSize;
        }

        internal static float Height(string text, float fontSize, float lineSpacing, float wrapWidth)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            float cw = 0.5f * fontSize;
            int max = wrapWidth >= cw ? (int)(wrapWidth / cw + 0.001f) : int.MaxValue, lines = 0;
            foreach (var p in Paragraphs(text))
            {
                lines++;
                int used = 0;
                foreach (var w in p.Split(' '))
                {
                    int len = w.Length;
                    if (used > 0 && used + 1 + len <= max) { used += 1 + len; continue; }
                    if (used > 0) lines++;
                    for (used = len; used > max; used -= max) lines++;
                }
            }
            return lines * fontSize * 1.2f * lineSpacing;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] float m_LineSpacing = 1;
        [SerializeField] TextAnchor m_Alignment;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] VerticalWrapMode m_VerticalOverflow;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10, m_MaxSize = 40;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set => m_VerticalOverflow = value; }
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
        public int resizeTextMinSize { get => m_MinSize; set => m_MinSize = value; }
        public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }

        /// <summary>
        /// The font, font style, alignment, vertical overflow and best-fit fields are stored but
        /// play no part in measuring. Unity measures with the font's glyphs and, with best fit,
        /// picks a size between the min and max sizes.
        /// </summary>
        public virtual float preferredWidth => TextMetrics.Width(m_Text, m_FontSize);

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            fontSize = m_FontSize, lineSpacing = m_LineSpacing, horizontalOverflow = m_HorizontalOverflow, generationExtents = extents
        };

        void ILayoutElement.CalculateLayoutInputHorizontal() { }
        void ILayoutElement.CalculateLayoutInputVertical() { }
        float ILayoutElement.minWidth => 0;
        float ILayoutElement.preferredHeight => TextMetrics.Height(m_Text, m_FontSize, m_LineSpacing, m_HorizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.m_Rect.width : 0);
        float ILayoutElement.flexibleWidth => -1;
        float ILayoutElement.minHeight => 0;
        float ILayoutElement.flexibleHeight => -1;
        int ILayoutElement.layoutPriority => 0;

        internal override string DumpInfo() => "\"" + m_Text + "\"";
    }
}
