// Stand-in host helper (no Unity counterpart): a mouse click on the UI through Input and the EventSystem, for the start program and tests.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Engine
    {
        // Presses (one frame) and releases (next frame) the left mouse button at the centre of target's rect;
        // true if the press hit target or one of its descendants. A point off the screen reaches nothing, as on a touch screen.
        public static bool Click(GameObject target)
        {
            if (!(target.transform is RectTransform rt) || !target.activeInHierarchy) return false;
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            return Press((c[0] + c[2]) * 0.5f, target.transform);
        }

        // Same at a screen position; true if the press hit a UI object.
        public static bool Click(Vector2 screenPosition) => Press(screenPosition, null);

        // The hit is judged before the release, which may destroy it (a button closing its panel or changing the scene).
        static bool Press(Vector2 position, Transform target)
        {
            if (position.x < 0 || position.y < 0 || position.x >= Screen.width || position.y >= Screen.height) return false;
            EventSystem.s_LastPressHit = null;
            SetMouse(position, true);
            Step();
            var hit = EventSystem.s_LastPressHit;
            bool lHit = hit != null && (target == null || hit.transform.IsChildOf(target));
            SetMouse(position, false);
            Step();
            return lHit;
        }
    }
}
