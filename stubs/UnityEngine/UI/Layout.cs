// Stand-in for Unity's UI auto-layout: LayoutGroup, Horizontal/Vertical/GridLayoutGroup, ContentSizeFitter, LayoutElement, LayoutRebuilder, LayoutUtility (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Auto-layout follows Unity's passes for each root: sizes are gathered bottom-up through
    /// ILayoutElement, then controllers place children top-down, horizontally first and then
    /// vertically. LayoutUtility takes each size from the highest-priority enabled element, groups
    /// turn their children's sizes into totals and positions, and ContentSizeFitter resizes its own
    /// rect from those values. Unity rebuilds only roots marked dirty, just before canvases render,
    /// and its layout interfaces are public, not internal as here.
    /// </summary>
    internal interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    internal interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    internal interface ILayoutSelfController : ILayoutController { }
    internal interface ILayoutGroup : ILayoutController { }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        protected DrivenRectTransformTracker m_Tracker;
        [NonSerialized] List<RectTransform> m_RectChildren;
        [NonSerialized] Vector2 m_TotalMin, m_TotalPreferred, m_TotalFlexible;

        public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren ??= new List<RectTransform>();

        // The active children taking part in the layout (not ignoring it through a LayoutElement).
        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren.Clear();
            foreach (var t in rectTransform.m_Children)
            {
                if (!(t is RectTransform r) || !r.gameObject.activeInHierarchy) continue;
                var ignorers = r.GetComponents<LayoutElement>();
                if (ignorers.Length == 0 || Array.Exists(ignorers, e => !e.ignoreLayout)) rectChildren.Add(r);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        float ILayoutElement.minWidth => m_TotalMin.x;
        float ILayoutElement.preferredWidth => m_TotalPreferred.x;
        float ILayoutElement.flexibleWidth => m_TotalFlexible.x;
        float ILayoutElement.minHeight => m_TotalMin.y;
        float ILayoutElement.preferredHeight => m_TotalPreferred.y;
        float ILayoutElement.flexibleHeight => m_TotalFlexible.y;
        int ILayoutElement.layoutPriority => 0;

        internal float TotalMin(int axis) => m_TotalMin[axis];
        internal float TotalPreferred(int axis) => m_TotalPreferred[axis];
        internal float TotalFlexible(int axis) => m_TotalFlexible[axis];
        internal float Padding(int axis) => axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
        internal float AlignmentOnAxis(int axis) => axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMin[axis] = totalMin;
            m_TotalPreferred[axis] = totalPreferred;
            m_TotalFlexible[axis] = totalFlexible;
        }

        // Where content of the given size starts along the axis, given padding and childAlignment.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float surplus = rectTransform.m_Rect.size[axis] - (requiredSpaceWithoutPadding + Padding(axis));
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * AlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            // Unity drives only this axis's anchored position and size delta here, while this stub
            // registers both axes for the child.
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
            rect.SetInsetAndSize(axis, pos, size);
        }

        /// <summary>
        /// Unlike Unity's overload, this one neither skips a null rect nor registers the child with
        /// the tracker.
        /// </summary>
        internal void SetChildAlongAxis(RectTransform rect, int axis, float pos) => rect.SetInsetAndSize(axis, pos, rect.m_SizeDelta[axis]);

        /// <summary>
        /// Unity's SetProperty skips equal values and marks the layout dirty, but here it only
        /// assigns.
        /// </summary>
        protected void SetProperty<T>(ref T currentValue, T newValue) => currentValue = newValue;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        [SerializeField] bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true, m_ChildControlWidth = true, m_ChildControlHeight = true;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }

        bool Control(int axis) => axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
        bool Expand(int axis) => axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;

        /// <summary>
        /// Unity can multiply these sizes by the child's localScale through childScaleWidth and
        /// childScaleHeight, while this stub always uses unscaled sizes.
        /// </summary>
        void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (Control(axis))
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                min = preferred = child.m_SizeDelta[axis];
                flexible = 0;
            }
            if (Expand(axis)) flexible = Mathf.Max(flexible, 1);
        }

        // Sizes needed along an axis: the sum of the children along the group's direction, the largest child across it.
        internal void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = Padding(axis), min = pad, preferred = pad, flexible = 0;
            bool across = isVertical ^ (axis == 1);
            foreach (var child in rectChildren)
            {
                ChildSizes(child, axis, out float cMin, out float cPref, out float cFlex);
                if (across)
                {
                    min = Mathf.Max(cMin + pad, min);
                    preferred = Mathf.Max(cPref + pad, preferred);
                    flexible = Mathf.Max(cFlex, flexible);
                }
                else
                {
                    min += cMin + m_Spacing;
                    preferred += cPref + m_Spacing;
                    flexible += cFlex;
                }
            }
            if (!across && rectChildren.Count > 0) { min -= m_Spacing; preferred -= m_Spacing; }
            SetLayoutInputForAxis(min, Mathf.Max(min, preferred), flexible, axis);
        }

        internal void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.m_Rect.size[axis], align = AlignmentOnAxis(axis);
            if (isVertical ^ (axis == 1))
            {
                float inner = size - Padding(axis);
                foreach (var child in rectChildren)
                {
                    ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                    float space = Mathf.Clamp(inner, min, flexible > 0 ? size : preferred), start = GetStartOffset(axis, space);
                    if (Control(axis)) SetChildAlongAxis(child, axis, start, space);
                    else SetChildAlongAxis(child, axis, start + (space - child.m_SizeDelta[axis]) * align);
                }
                return;
            }
            float pos = axis == 0 ? m_Padding.left : m_Padding.top, perFlexible = 0, surplus = size - TotalPreferred(axis);
            if (surplus > 0)
            {
                if (TotalFlexible(axis) == 0) pos = GetStartOffset(axis, TotalPreferred(axis) - Padding(axis));
                else perFlexible = surplus / TotalFlexible(axis);
            }
            float lerp = TotalMin(axis) == TotalPreferred(axis) ? 0 : Mathf.Clamp01((size - TotalMin(axis)) / (TotalPreferred(axis) - TotalMin(axis)));
            foreach (var child in rectChildren)
            {
                ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                float childSize = Mathf.Lerp(min, preferred, lerp) + flexible * perFlexible;
                if (Control(axis)) SetChildAlongAxis(child, axis, pos, childSize);
                else SetChildAlongAxis(child, axis, pos + (childSize - child.m_SizeDelta[axis]) * align);
                pos += childSize + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Axis m_StartAxis;
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100), m_Spacing;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;

        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

        int Count => rectChildren.Count;
        int Ceil(int n, int d) => Mathf.CeilToInt(n / (float)d - 0.001f);
        int Fit(int axis) => Mathf.Max(1, Mathf.FloorToInt((rectTransform.m_Rect.size[axis] - Padding(axis) + m_Spacing[axis] + 0.001f) / (m_CellSize[axis] + m_Spacing[axis])));
        float Span(int axis, int cells) => Padding(axis) + (m_CellSize[axis] + m_Spacing[axis]) * cells - m_Spacing[axis];

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int min = 1, preferred = Mathf.CeilToInt(Mathf.Sqrt(Count));
            if (m_Constraint == Constraint.FixedColumnCount) min = preferred = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) min = preferred = Ceil(Count, m_ConstraintCount);
            SetLayoutInputForAxis(Span(0, min), Span(0, preferred), -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int rows = m_Constraint == Constraint.FixedColumnCount ? Ceil(Count, m_ConstraintCount)
                : m_Constraint == Constraint.FixedRowCount ? m_ConstraintCount : Mathf.CeilToInt(Count / (float)Fit(0));
            SetLayoutInputForAxis(Span(1, rows), Span(1, rows), -1, 1);
        }

        public override void SetLayoutHorizontal() => SetCells(0);
        public override void SetLayoutVertical() => SetCells(1);

        // Cells of cellSize, filled from the upper-left corner along startAxis.
        void SetCells(int axis)
        {
            if (axis == 0)
            {
                foreach (var r in rectChildren)
                {
                    m_Tracker.Add(this, r, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
                    r.anchorMin = r.anchorMax = Vector2.up;
                    r.sizeDelta = m_CellSize;
                }
                return;
            }
            int x = 1, y = 1;
            if (m_Constraint == Constraint.FixedColumnCount) { x = m_ConstraintCount; if (Count > x) y = Ceil(Count, x); }
            else if (m_Constraint == Constraint.FixedRowCount) { y = m_ConstraintCount; if (Count > y) x = Ceil(Count, y); }
            else { x = Fit(0); y = Fit(1); }
            // Unity's startCorner setting can mirror the fill order, and this stub has no such
            // setting.
            int perLine = m_StartAxis == Axis.Horizontal ? x : y;
            int cellsX = m_StartAxis == Axis.Horizontal ? Mathf.Clamp(x, 1, Count) : Mathf.Clamp(x, 1, Mathf.CeilToInt(Count / (float)perLine));
            int cellsY = m_StartAxis == Axis.Horizontal ? Mathf.Clamp(y, 1, Mathf.CeilToInt(Count / (float)perLine)) : Mathf.Clamp(y, 1, Count);
            float startX = GetStartOffset(0, Span(0, cellsX) - Padding(0)), startY = GetStartOffset(1, Span(1, cellsY) - Padding(1));
            for (int i = 0; i < Count; i++)
            {
                int px = m_StartAxis == Axis.Horizontal ? i % perLine : i / perLine, py = m_StartAxis == Axis.Horizontal ? i / perLine : i % perLine;
                SetChildAlongAxis(rectChildren[i], 0, startX + (m_CellSize.x + m_Spacing.x) * px, m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, startY + (m_CellSize.y + m_Spacing.y) * py, m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        [SerializeField] FitMode m_HorizontalFit, m_VerticalFit;

        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

        void Fit(int axis, FitMode mode)
        {
            var rt = (RectTransform)transform;
            // Unity registers the fitted size delta with a DrivenRectTransformTracker, or nothing
            // when unconstrained, but this stub marks nothing as driven.
            if (mode == FitMode.Unconstrained) return;
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis));
        }

        void ILayoutController.SetLayoutHorizontal() => Fit(0, m_HorizontalFit);
        void ILayoutController.SetLayoutVertical() => Fit(1, m_VerticalFit);
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }

        void ILayoutElement.CalculateLayoutInputHorizontal() { }
        void ILayoutElement.CalculateLayoutInputVertical() { }
        float ILayoutElement.minWidth => m_MinWidth;
        float ILayoutElement.flexibleWidth => m_FlexibleWidth;
        float ILayoutElement.minHeight => m_MinHeight;
        float ILayoutElement.flexibleHeight => m_FlexibleHeight;
        /// <summary>
        /// Unity's layoutPriority defaults to 1 but can be set, while here it is fixed.
        /// </summary>
        int ILayoutElement.layoutPriority => 1;
    }

    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect) => rect.gameObject.activeInHierarchy ? GetPreferredSize(rect, 1) : 0;

        internal static float GetMinSize(RectTransform rect, int axis) => Property(rect, e => axis == 0 ? e.minWidth : e.minHeight, 0);
        internal static float GetPreferredSize(RectTransform rect, int axis) =>
            Mathf.Max(GetMinSize(rect, axis), Property(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight, 0));
        internal static float GetFlexibleSize(RectTransform rect, int axis) => Property(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight, 0);

        // The value of the enabled layout element with the highest priority (the largest among equals); negative values mean "not set".
        static float Property(RectTransform rect, Func<ILayoutElement, float> get, float fallback)
        {
            float value = fallback;
            int priority = int.MinValue;
            foreach (var c in rect.gameObject.m_Components)
            {
                if (!(c is ILayoutElement e) || !LayoutRebuilder.Enabled(c)) continue;
                float v = get(e);
                if (v < 0 || e.layoutPriority < priority || e.layoutPriority == priority && v <= value) continue;
                priority = e.layoutPriority;
                value = v;
            }
            return value;
        }
    }

    // Layout runs each frame after LateUpdate (Engine.LateFrame) over every layout root, and on demand.
    public static class LayoutRebuilder
    {
        static bool s_Hooked;

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            Engine.LateFrame += () =>
            {
                foreach (var go in Engine.SceneObjects)
                    if (go.transform is RectTransform r) r.SyncSelf();
                RebuildUnder(null);
            };
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) => RebuildUnder(layoutRoot);

        internal static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

        // The enabled components of type T (the object itself is known to be active).
        static List<T> Active<T>(Transform t)
        {
            var l = new List<T>();
            foreach (var c in t.gameObject.m_Components)
                if (c is T x && Enabled(c)) l.Add(x);
            return l;
        }

        static bool Has<T>(Transform t) => t.gameObject.m_Components.Exists(c => c is T && Enabled(c));

        // Layout roots: objects with a layout controller whose parent is not a layout group.
        static void RebuildUnder(RectTransform top)
        {
            var roots = new List<RectTransform>();
            foreach (var go in top == null ? Engine.SceneObjects : top.GetComponentsInChildren<Transform>().Select(t => t.gameObject))
                if (go.transform is RectTransform r && Has<ILayoutController>(r) && go.activeInHierarchy
                    && (r == top || r.m_Parent == null || !Has<ILayoutGroup>(r.m_Parent)))
                    roots.Add(r);
            foreach (var r in roots)
            {
                try
                {
                    r.Sync();
                    r.SyncDeep();
                    Calculate(r, e => e.CalculateLayoutInputHorizontal());
                    Control(r, c => c.SetLayoutHorizontal());
                    Calculate(r, e => e.CalculateLayoutInputVertical());
                    Control(r, c => c.SetLayoutVertical());
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Bottom-up: children's sizes before their parent's.
        static void Calculate(Transform t, Action<ILayoutElement> action)
        {
            var elements = Active<ILayoutElement>(t);
            if (elements.Count == 0) return;
            foreach (var c in t.m_Children.ToArray()) if (c.gameObject.m_ActiveSelf) Calculate(c, action);
            foreach (var e in elements) action(e);
        }

        // Top-down: self-fitting first, then groups placing their children, then the children.
        static void Control(Transform t, Action<ILayoutController> action)
        {
            var controllers = Active<ILayoutController>(t);
            if (controllers.Count == 0) return;
            foreach (var c in controllers) if (c is ILayoutSelfController) action(c);
            foreach (var c in controllers) if (!(c is ILayoutSelfController)) action(c);
            foreach (var c in t.m_Children.ToArray()) if (c.gameObject.m_ActiveSelf) Control(c, action);
        }
    }
}
