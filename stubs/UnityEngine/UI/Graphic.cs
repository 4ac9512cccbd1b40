// Stand-in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Image, RawImage, Mask, Shadow, Outline (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Graphics here only hold their serialized values and draw nothing, and property setters
    /// trigger no rebuild, unlike Unity, whose color setter marks the vertices dirty.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        // Unity's default UI material (shader "UI/Default") when none is set.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : s_DefaultMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Unity snaps this rect to whole pixels on pixel-perfect canvases, but the stub returns
        /// the rect unchanged.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform.rect;
        /// <summary>
        /// These are empty here, while Unity registers the graphic for a layout, vertex or material
        /// rebuild.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetMaterialDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        void ILayoutElement.CalculateLayoutInputHorizontal() { }
        void ILayoutElement.CalculateLayoutInputVertical() { }
        float ILayoutElement.minWidth => 0;
        /// <summary>
        /// This is the raw sprite pixel size, whereas Unity divides by the image's pixelsPerUnit
        /// and uses the sprite's border size for sliced or tiled images.
        /// </summary>
        float ILayoutElement.preferredWidth => m_Sprite == null ? 0 : m_Sprite.rect.width;
        float ILayoutElement.flexibleWidth => -1;
        float ILayoutElement.minHeight => 0;
        float ILayoutElement.preferredHeight => m_Sprite == null ? 0 : m_Sprite.rect.height;
        float ILayoutElement.flexibleHeight => -1;
        int ILayoutElement.layoutPriority => 0;

        internal override string DumpInfo() => m_Sprite == null ? null : "sprite:" + m_Sprite.name;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }

        public void SetNativeSize()
        {
            if (m_Texture == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(Mathf.RoundToInt(m_Texture.width * m_UVRect.width), Mathf.RoundToInt(m_Texture.height * m_UVRect.height));
        }

        internal override string DumpInfo() => m_Texture == null ? null : "texture:" + m_Texture.name;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;

        /// <summary>
        /// This only stores the flag, since this stub's Mask clips nothing and Shadow and Outline
        /// draw no effect.
        /// </summary>
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
        public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }
    }

    public class Outline : Shadow { }
}
