// Stand-in host helper (no Unity counterpart): a mouse click on the UI through Input and the EventSystem, for the start program and tests.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Engine
    {
        // Presses (one frame) and releases (next frame) the left mouse button at the centre of target's rect;
        // true if the press hit target or one of its descendants.
        public static bool Click(GameObject target)
        {
            if (!(target.transform is RectTransform rt) || !target.activeInHierarchy) return false;
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            var hit = Press((c[0] + c[2]) * 0.5f);
            return hit != null && hit.transform.IsChildOf(target.transform);
        }

        // Same at a screen position; true if the press hit a UI object.
        public static bool Click(Vector2 screenPosition) => Press(screenPosition) != null;

        static GameObject Press(Vector2 position)
        {
            EventSystem.s_LastPressHit = null;
            SetMouse(position, true);
            Step();
            var hit = EventSystem.s_LastPressHit;
            SetMouse(position, false);
            Step();
            return hit;
        }
    }
}
