// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup and RenderMode (engine not available here).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's RenderMode, this enum has no ScreenSpaceCamera (1).
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, WorldSpace = 2 }

    // A root Canvas (not in world space) drives its RectTransform to the screen size; nothing is rendered.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] int m_SortingOrder;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);

        internal override void OnAdded()
        {
            base.OnAdded();
            if (transform is RectTransform rt) rt.m_Canvas = this;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}
