// Stand-in for TextMesh Pro's TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset and text enums (engine not available here).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, Strikethrough = 64 }

    public enum TextAlignmentOptions
    {
        TopLeft = 0x101, Top = 0x102, TopRight = 0x104, TopJustified = 0x108, TopFlush = 0x110,
        Left = 0x201, Center = 0x202, Right = 0x204, Justified = 0x208, Flush = 0x210,
        BottomLeft = 0x401, Bottom = 0x402, BottomRight = 0x404, BottomJustified = 0x408, BottomFlush = 0x410
    }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Truncate = 3 }

    public class TMP_FontAsset : Object { }

    // Measured like UnityEngine.UI.Text (the stand-in's plain metric), wrapping at the rect width.
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] float m_fontSize = 36, m_fontSizeMin = 18, m_fontSizeMax = 72;
        [SerializeField] bool m_enableAutoSizing;
        [SerializeField] FontStyles m_fontStyle;
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] TextOverflowModes m_overflowMode;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }

        string Shown => (m_fontStyle & FontStyles.UpperCase) != 0 ? m_text.ToUpperInvariant() : (m_fontStyle & FontStyles.LowerCase) != 0 ? m_text.ToLowerInvariant() : m_text;

        void ILayoutElement.CalculateLayoutInputHorizontal() { }
        void ILayoutElement.CalculateLayoutInputVertical() { }
        float ILayoutElement.minWidth => 0;
        /// <summary>
        /// Preferred sizes come from the raw text and fontSize alone, so font asset, style,
        /// auto-sizing and rich-text tags do not change them, unlike TextMesh Pro, which measures
        /// the glyphs of the font asset.
        /// </summary>
        float ILayoutElement.preferredWidth => TextMetrics.Width(m_text, m_fontSize);
        float ILayoutElement.flexibleWidth => -1;
        float ILayoutElement.minHeight => 0;
        float ILayoutElement.preferredHeight => TextMetrics.Height(m_text, m_fontSize, 1, rectTransform.m_Rect.width);
        float ILayoutElement.flexibleHeight => -1;
        int ILayoutElement.layoutPriority => 0;

        internal override string DumpInfo() => "\"" + Shown + "\"";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
