// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, StandaloneInputModule, pointer events, handler interfaces) (engine not available here).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() => this && enabled && gameObject.activeInHierarchy;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The EventSystem argument is dropped, so these events carry no reference to it, unlike
        /// Unity's BaseEventData, which keeps it for currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only the left button exists here and Process reads only mouse button 0, whereas Unity
        /// also has Right and Middle and raises events for them.
        /// </summary>
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }

        internal Vector2 pressPosition;
        internal GameObject pointerPress, pointerDrag, pointerEnter;
        internal bool dragging, eligibleForClick;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    // Unity's input module; here the EventSystem itself reads Input (see EventSystem.Update).
    public class StandaloneInputModule : UIBehaviour { }

    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// Fixed at ten pixels; Unity reads EventSystem.pixelDragThreshold instead, which defaults
        /// to 10 and can be changed.
        /// </summary>
        const float DragThreshold = 10f;
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        internal static GameObject s_LastPressHit;

        [NonSerialized] readonly Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();
        [NonSerialized] GameObject m_Selected;

        // As in Unity: the first enabled EventSystem, unless another one is made current.
        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => !s); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set
            {
                if (!s_Systems.Remove(value)) return;
                s_Systems.Insert(0, value);
            }
        }

        protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

        // Every raycastTarget Graphic of the active canvases under the pointer, top-most first (higher Canvas sortingOrder, then later in the hierarchy).
        // Disabled canvases, CanvasGroups not blocking raycasts and Masks not containing the point hide what is below them.
        // Overlay canvases: the pointer is the line through the screen point along z, carried into each object's local space.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<(int order, int index, GameObject go)>();
            var p = eventData.position;
            foreach (var root in Engine.Roots.ToArray()) Collect(root, null, new Vector3(p.x, p.y, 0), Vector3.forward, hits);
            hits.Sort((a, b) => a.order != b.order ? b.order.CompareTo(a.order) : b.index.CompareTo(a.index));
            foreach (var h in hits) raycastResults.Add(new RaycastResult { gameObject = h.go });
        }

        static void Collect(Transform t, Canvas root, Vector3 origin, Vector3 dir, List<(int, int, GameObject)> hits)
        {
            var go = t.gameObject;
            if (!go.m_ActiveSelf) return;
            var s = t.localScale;
            if (s.x == 0 || s.y == 0 || s.z == 0) return;
            var rt = t as RectTransform;
            rt?.SyncSelf();
            var inv = Quaternion.Inverse(t.localRotation);
            origin = inv * (origin - t.localPosition);
            dir = inv * dir;
            origin = new Vector3(origin.x / s.x, origin.y / s.y, origin.z / s.z);
            dir = new Vector3(dir.x / s.x, dir.y / s.y, dir.z / s.z);
            bool inside = rt != null && Mathf.Abs(dir.z) > 1e-6f && rt.m_Rect.Contains(origin - dir * (origin.z / dir.z));
            Graphic hit = null;
            foreach (var c in go.m_Components)
            {
                if (c is Canvas cv) { if (!cv.enabled) return; root ??= cv; }
                else if (c is CanvasGroup cg && cg.enabled && !cg.blocksRaycasts) return;
                else if (c is Mask m && m.enabled && !inside) return;
                else if (c is Graphic g && hit == null && root != null && g.enabled && g.raycastTarget) hit = g;
            }
            if (hit != null && inside) hits.Add((root.sortingOrder, hits.Count, go));
            foreach (var ch in t.m_Children.ToArray()) Collect(ch, root, origin, dir, hits);
        }

        GameObject RaycastFirst(PointerEventData data)
        {
            var l = new List<RaycastResult>();
            RaycastAll(data, l);
            return l.Count > 0 ? l[0].gameObject : null;
        }

        internal void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            // Only OnSelect is sent to the new object; Unity's SetSelectedGameObject also sends
            // OnDeselect to the object it replaces.
            if (m_Selected == selected) return;
            m_Selected = selected;
            Execute<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        protected virtual void Update()
        {
            if (current != this) return;
            if (Input.touchCount > 0)
                foreach (var t in Input.touches)
                    Process(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled, true);
            else
                Process(-1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), false);
        }

        void Process(int id, Vector2 pos, bool pressed, bool released, bool touch)
        {
            if (!m_Pointers.TryGetValue(id, out var e))
                m_Pointers[id] = e = new PointerEventData(this) { pointerId = id, position = pos };
            e.delta = pos - e.position;
            e.position = pos;
            var hit = RaycastFirst(e);
            if (pressed)
            {
                s_LastPressHit = hit;
                e.eligibleForClick = true;
                e.delta = Vector2.zero;
                e.dragging = false;
                e.pressPosition = pos;
                if (touch) ExitEnter(e, hit);
                if (GetEventHandler<ISelectHandler>(hit) != m_Selected) SetSelectedGameObject(null, e);
                e.pointerPress = ExecuteHierarchy<IPointerDownHandler>(hit, h => h.OnPointerDown(e)) ?? GetEventHandler<IPointerClickHandler>(hit);
                e.pointerDrag = GetEventHandler<IDragHandler>(hit);
                Execute<IInitializePotentialDragHandler>(e.pointerDrag, h => h.OnInitializePotentialDrag(e));
            }
            if (released)
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                if (e.eligibleForClick && e.pointerPress != null && e.pointerPress == GetEventHandler<IPointerClickHandler>(hit))
                    Execute<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
                if (e.pointerDrag != null && e.dragging) Execute<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
                e.eligibleForClick = e.dragging = false;
                e.pointerPress = e.pointerDrag = null;
                if (touch)
                {
                    ExecuteHierarchy<IPointerExitHandler>(e.pointerEnter, h => h.OnPointerExit(e));
                    m_Pointers.Remove(id);
                    return;
                }
            }
            ExitEnter(e, hit);
            if (e.delta.sqrMagnitude == 0 || e.pointerDrag == null) return;
            if (!e.dragging && (e.pressPosition - pos).sqrMagnitude >= DragThreshold * DragThreshold)
            {
                Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                e.dragging = true;
            }
            if (!e.dragging) return;
            if (e.pointerPress != e.pointerDrag)
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                e.eligibleForClick = false;
                e.pointerPress = null;
            }
            Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
        }

        // Objects left by the pointer (from the old hovered object up to the common ancestor) get OnPointerExit.
        static void ExitEnter(PointerEventData e, GameObject enter)
        {
            if (e.pointerEnter == enter) return;
            if (e.pointerEnter != null)
                for (var t = e.pointerEnter.transform; t != null && !(enter != null && enter.transform.IsChildOf(t)); t = t.m_Parent)
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(e));
            // Newly hovered objects get no OnPointerEnter here, unlike Unity, which sends it from
            // the new object up to the common ancestor.
            e.pointerEnter = enter;
        }

        static bool Handles<T>(Component c) => c is T && (!(c is Behaviour b) || b.enabled && b.gameObject.activeInHierarchy);

        static bool Execute<T>(GameObject go, Action<T> f)
        {
            if (go == null) return false;
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
                if (Handles<T>(c))
                {
                    any = true;
                    try { f((T)(object)c); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            return any;
        }

        static GameObject GetEventHandler<T>(GameObject go)
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.m_Parent)
                foreach (var c in t.gameObject.m_Components)
                    if (Handles<T>(c)) return t.gameObject;
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> f)
        {
            var h = GetEventHandler<T>(go);
            Execute(h, f);
            return h;
        }
    }
}
