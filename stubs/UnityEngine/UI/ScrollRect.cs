// Stand-in for Unity's UnityEngine.UI.ScrollRect (elastic movement, inertia, drag, normalized positions) (engine not available here).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Movement here is always elastic and the view is always this object's own rect. Unity also
    /// offers Unrestricted and Clamped movement and a separate viewport. There is no horizontal
    /// scrollbar, and mouse-wheel scrolling is not handled, while Unity's ScrollRect implements
    /// IScrollHandler.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true, m_Inertia = true;
        [SerializeField] float m_Elasticity = 0.1f, m_DecelerationRate = 0.135f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [NonSerialized] Vector2 m_Velocity, m_PointerStart, m_ContentStart, m_PrevPosition;
        [NonSerialized] Rect m_View, m_ContentBounds, m_PrevView, m_PrevContentBounds;
        [NonSerialized] bool m_Dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        RectTransform ViewRect => (RectTransform)transform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition { get { UpdateBounds(); return Normalized(0); } set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get { UpdateBounds(); return Normalized(1); } set => SetNormalizedPosition(value, 1); }

        // 0 when the content's start edge is at the view's, 1 when its end edge is.
        float Normalized(int axis)
        {
            float hidden = m_ContentBounds.size[axis] - m_View.size[axis];
            if (hidden <= 0.0001f) return m_View.min[axis] > m_ContentBounds.min[axis] + 0.0001f ? 1 : 0;
            return (m_View.min[axis] - m_ContentBounds.min[axis]) / hidden;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            UpdateBounds();
            if (m_Content == null) return;
            float hidden = m_ContentBounds.size[axis] - m_View.size[axis];
            float delta = m_View.min[axis] - value * hidden - m_ContentBounds.min[axis];
            if (Mathf.Abs(delta) <= 0.01f) return;
            var p = m_Content.anchoredPosition;
            p[axis] += delta;
            m_Content.anchoredPosition = p;
            m_Velocity[axis] = 0;
            UpdateBounds();
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            var p = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = p.x;
            if (!m_Vertical) position.y = p.y;
            if (position == p) return;
            m_Content.anchoredPosition = position;
            UpdateBounds();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            UpdateBounds();
            // The pointer is mapped with a null camera, which fits only an overlay canvas. Unity
            // passes the event's pressEventCamera here and in OnDrag.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, null, out m_PointerStart);
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        // The content follows the pointer; past its bounds it moves elastically (half-resisting rubber band).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, null, out var local)) return;
            UpdateBounds();
            var pos = m_ContentStart + (local - m_PointerStart);
            var offset = Offset(pos - m_Content.anchoredPosition);
            pos += offset;
            for (int axis = 0; axis < 2; axis++)
                if (offset[axis] != 0)
                    pos[axis] -= (1 - 1 / (Mathf.Abs(offset[axis]) * 0.55f / m_View.size[axis] + 1)) * m_View.size[axis] * Mathf.Sign(offset[axis]);
            SetContentAnchoredPosition(pos);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        // Out of bounds the content springs back (elasticity); otherwise it keeps its velocity, slowed by decelerationRate per second.
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            UpdateBounds();
            // Time.deltaTime follows Time.timeScale, so inertia and spring-back stop when the game
            // is paused. Unity's ScrollRect uses Time.unscaledDeltaTime.
            float dt = Time.deltaTime;
            var offset = Offset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                var pos = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (offset[axis] != 0)
                    {
                        var v = new Vector2(m_Velocity[axis], 0);
                        pos[axis] = Vector2.SmoothDamp(new Vector2(pos[axis], 0), new Vector2(pos[axis] + offset[axis], 0), ref v, m_Elasticity, Mathf.Infinity, dt).x;
                        m_Velocity[axis] = Mathf.Abs(v.x) < 1 ? 0 : v.x;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1) m_Velocity[axis] = 0;
                        pos[axis] += m_Velocity[axis] * dt;
                    }
                    else m_Velocity[axis] = 0;
                }
                SetContentAnchoredPosition(pos);
            }
            // As Unity: a linked vertical scrollbar shows the visible part of the content and the vertical position.
            if (m_VerticalScrollbar != null)
            {
                // The link runs one way only: moving the scrollbar does not scroll the content
                // here. Unity adds a listener to the scrollbar's value and scrolls the content to
                // match it.
                m_VerticalScrollbar.size = Mathf.Clamp01((m_View.height - Mathf.Abs(Offset(Vector2.zero).y)) / m_ContentBounds.height);
                m_VerticalScrollbar.value = Normalized(1);
            }
            if (m_Dragging && m_Inertia) m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - m_PrevPosition) / dt, dt * 10);
            if (m_View != m_PrevView || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = m_Content.anchoredPosition;
                m_PrevView = m_View;
                m_PrevContentBounds = m_ContentBounds;
            }
        }

        // How far the content (moved by delta) must move back to stay within the view.
        Vector2 Offset(Vector2 delta)
        {
            var offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (!(axis == 0 ? m_Horizontal : m_Vertical)) continue;
                float toMin = m_View.min[axis] - (m_ContentBounds.min[axis] + delta[axis]), toMax = m_View.max[axis] - (m_ContentBounds.max[axis] + delta[axis]);
                if (axis == 0) offset.x = toMin < -0.001f ? toMin : toMax > 0.001f ? toMax : 0;
                else offset.y = toMax > 0.001f ? toMax : toMin < -0.001f ? toMin : 0;
            }
            return offset;
        }

        // View and content rects in the view's local space; content smaller than the view counts as the view's size around its pivot.
        void UpdateBounds()
        {
            var view = ViewRect;
            m_View = view.rect;
            if (m_Content == null) { m_ContentBounds = default; return; }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = view.InverseTransformPoint(corners[0]), max = min;
            foreach (var c in corners)
            {
                Vector2 p = view.InverseTransformPoint(c);
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            Vector2 size = max - min, center = (min + max) * 0.5f, pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = m_View.size[axis] - size[axis];
                if (excess <= 0) continue;
                center[axis] -= excess * (pivot[axis] - 0.5f);
                size[axis] = m_View.size[axis];
            }
            m_ContentBounds = new Rect(center - size * 0.5f, size);
        }
    }
}
