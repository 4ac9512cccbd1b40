// Stand-in for Unity's UnityEngine.Camera (engine not available here).
using System;

namespace UnityEngine
{
    // Perspective camera looking along its transform's +Z; screen and viewport y go up from the bottom.
    public class Camera : Behaviour
    {
        /// <summary>
        /// A perspective-only camera that derives its screen mapping on every call from rect, the
        /// Screen size and the transform; these defaults match Unity's.
        /// </summary>
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Rect pixelRect
        {
            get
            {
                var r = rect;
                float x0 = Mathf.Clamp01(r.x), y0 = Mathf.Clamp01(r.y), x1 = Mathf.Clamp01(r.x + r.width), y1 = Mathf.Clamp01(r.y + r.height);
                return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
            }
        }

        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>
        /// Here aspect is always derived from pixelRect and cannot be set, whereas Unity lets
        /// aspect be assigned.
        /// </summary>
        public float aspect { get { var r = pixelRect; return r.width / r.height; } }

        float TanHalfFov => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = TanHalfFov, nx = p.x / (p.z * t * aspect), ny = p.y / (p.z * t);
            var r = pixelRect;
            return new Vector3(r.x + (nx + 1) / 2 * r.width, r.y + (ny + 1) / 2 * r.height, p.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var r = pixelRect;
            return ViewportPointToRay(new Vector3((pos.x - r.x) / r.width, (pos.y - r.y) / r.height, 0));
        }

        // The ray starts on the near plane and goes away from the camera position.
        public Ray ViewportPointToRay(Vector3 pos)
        {
            float t = TanHalfFov;
            var local = new Vector3((pos.x * 2 - 1) * t * aspect, (pos.y * 2 - 1) * t, 1);
            var dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }
}
