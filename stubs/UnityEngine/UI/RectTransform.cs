// Stand-in for Unity's UnityEngine.RectTransform, RectTransformUtility and DrivenRectTransformTracker (engine not available here).
using System;

namespace UnityEngine
{
    // anchoredPosition is the stored truth; the Transform's localPosition is kept equal to anchor reference point + anchoredPosition.
    // A localPosition written from outside (position, SetParent with worldPositionStays) is taken back into anchoredPosition.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        // Prefabs set the public properties; Instantiate copies these fields as they are.
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100, 100);
        Vector3 m_Synced;
        internal Rect m_Rect;
        Rect m_ParentRect;
        Transform m_SyncedParent;
        [NonSerialized] internal Canvas m_Canvas;

        RectTransform() { }

        internal override void OnAdded()
        {
            base.OnAdded();
            UI.LayoutRebuilder.Hook();
            if (gameObject.m_IsAsset && gameObject.layer == 0) gameObject.layer = 5;
            var pr = ParentRect;
            m_Synced = localPosition;
            m_AnchoredPosition = (Vector2)m_Synced - AnchorRef(pr);
            Apply(pr);
        }

        public Rect rect { get { Sync(); return m_Rect; } }
        public Vector2 anchorMin { get { Sync(); return m_AnchorMin; } set => Edit(true, () => m_AnchorMin = value); }
        public Vector2 anchorMax { get { Sync(); return m_AnchorMax; } set => Edit(true, () => m_AnchorMax = value); }
        public Vector2 pivot { get { Sync(); return m_Pivot; } set => Edit(true, () => m_Pivot = value); }
        public Vector2 sizeDelta { get { Sync(); return m_SizeDelta; } set => Edit(true, () => m_SizeDelta = value); }
        public Vector2 anchoredPosition { get { Sync(); return m_AnchoredPosition; } set => Edit(false, () => m_AnchoredPosition = value); }

        public Vector3 anchoredPosition3D
        {
            get { Sync(); return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_Synced.z); }
            set => Edit(false, () => { m_AnchoredPosition = value; m_Synced.z = value.z; });
        }

        public Vector2 offsetMin
        {
            get { Sync(); return m_AnchoredPosition - Scale(m_SizeDelta, m_Pivot); }
            set
            {
                var d = value - offsetMin;
                Edit(true, () => { m_SizeDelta -= d; m_AnchoredPosition += Scale(d, Vector2.one - m_Pivot); });
            }
        }

        public Vector2 offsetMax
        {
            get { Sync(); return m_AnchoredPosition + Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                var d = value - offsetMax;
                Edit(true, () => { m_SizeDelta += d; m_AnchoredPosition += Scale(d, m_Pivot); });
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var s = sizeDelta;
            s[i] = size - ParentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = s;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A fourCornersArray shorter than four throws IndexOutOfRangeException here, while
            // Unity logs an error and returns without filling it.
            Sync();
            var r = m_Rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        // What layout groups use (Unity's SetInsetAndSizeFromParentEdge with Left or Top): anchor to that edge and place at inset.
        internal void SetInsetAndSize(int axis, float inset, float size)
        {
            Edit(true, false, () =>
            {
                bool top = axis == 1;
                m_AnchorMin[axis] = m_AnchorMax[axis] = top ? 1 : 0;
                m_SizeDelta[axis] = size;
                m_AnchoredPosition[axis] = top ? -inset - size * (1 - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            });
        }

        static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        Rect ParentRect => m_Parent is RectTransform p ? p.rect : default;

        Vector2 AnchorRef(Rect pr) => new Vector2(pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                                                  pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));

        // Brings this RectTransform (and its ancestors) up to date with outside moves, reparenting and the driving root Canvas.
        internal void Sync()
        {
            (m_Parent as RectTransform)?.Sync();
            SyncSelf();
        }

        // Same when the parent is known to be up to date.
        internal void SyncSelf()
        {
            if (!ReferenceEquals(m_Canvas, null)) Drive();
            var pr = m_Parent is RectTransform p ? p.m_Rect : default;
            bool reparented = !ReferenceEquals(m_SyncedParent, m_Parent);
            if (!reparented && pr == m_ParentRect && localPosition.Equals(m_Synced)) return;
            bool shape = reparented || pr.size != m_ParentRect.size;
            Capture(pr);
            if (shape) CaptureDeep();
            Apply(pr);
            if (shape) ApplyDeep();
        }

        void Edit(bool shape, Action change) => Edit(shape, true, change);

        // chain: bring the ancestors up to date first (not needed during a layout pass, which starts from synced objects).
        void Edit(bool shape, bool chain, Action change)
        {
            if (chain) Sync(); else SyncSelf();
            if (shape) CaptureDeep();
            change();
            Apply(m_Parent is RectTransform p ? p.m_Rect : default);
            if (shape) ApplyDeep();
        }

        void Capture(Rect pr)
        {
            var lp = localPosition;
            if (lp.Equals(m_Synced)) return;
            m_AnchoredPosition = (Vector2)lp - AnchorRef(ReferenceEquals(m_SyncedParent, m_Parent) ? m_ParentRect : pr);
            m_Synced = lp;
        }

        Rect RectFor(Rect pr)
        {
            var size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
            return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
        }

        void Apply(Rect pr)
        {
            m_ParentRect = pr;
            m_SyncedParent = m_Parent;
            m_Rect = RectFor(pr);
            var pos = AnchorRef(pr) + m_AnchoredPosition;
            m_Synced = new Vector3(pos.x, pos.y, m_Synced.z);
            if (!localPosition.Equals(m_Synced)) localPosition = m_Synced;
        }

        internal void SyncDeep()
        {
            foreach (var c in m_Children)
                if (c is RectTransform r) { r.SyncSelf(); r.SyncDeep(); }
        }

        void CaptureDeep()
        {
            foreach (var c in m_Children)
                if (c is RectTransform r) { r.Capture(m_Rect); r.CaptureDeep(); }
        }

        void ApplyDeep()
        {
            foreach (var c in m_Children)
                if (c is RectTransform r) { r.Apply(m_Rect); r.ApplyDeep(); }
        }

        // A root Canvas not in world space covers the screen: its RectTransform is driven to the screen size, centred.
        void Drive()
        {
            // Any enabled root canvas that is not WorldSpace, ScreenSpaceCamera included, is
            // placed here like an overlay at scale one. Unity places a ScreenSpaceCamera canvas
            // with a camera in front of that camera at its plane distance, and scales a
            // screen-space canvas by its scale factor, giving a size of the screen size divided by
            // that factor.
            if (!m_Canvas || !m_Canvas.enabled || m_Parent is RectTransform || m_Canvas.renderMode == RenderMode.WorldSpace) return;
            var s = new Vector2(Screen.width, Screen.height);
            var half = new Vector2(0.5f, 0.5f);
            if (m_SizeDelta == s && m_AnchorMin == Vector2.zero && m_AnchorMax == Vector2.zero && m_Pivot == half && m_AnchoredPosition == s * 0.5f
                && localScale == Vector3.one && localRotation == Quaternion.identity) return;
            CaptureDeep();
            m_SizeDelta = s;
            m_AnchorMin = m_AnchorMax = Vector2.zero;
            m_Pivot = half;
            m_AnchoredPosition = s * 0.5f;
            m_Synced.z = 0;
            localScale = Vector3.one;
            localRotation = Quaternion.identity;
            Apply(default);
            ApplyDeep();
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out var p) && rect.rect.Contains(p);

        // Screen-space overlay: the canvas world space is the screen, so a screen point maps through the rect's own plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            rect.Sync();
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            var ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100000f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            localPoint = Vector2.zero;
            if (!plane.Raycast(ray, out float enter)) return false;
            localPoint = rect.InverseTransformPoint(ray.GetPoint(enter));
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    [Flags]
    public enum DrivenTransformProperties { None = 0, AnchoredPosition = 6, Anchors = 3840, SizeDelta = 12288 }

    // Unity uses it to grey out driven fields in the editor; nothing to do here.
    public struct DrivenRectTransformTracker
    {
        /// <summary>
        /// The empty body records nothing, so nothing marks these properties as driven and nothing
        /// restores them when driving stops.
        /// </summary>
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
    }
}
