// Stand-in for the Unity engine's 3D raycasts and camera: ray casts against axis-aligned BoxCollider boxes.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        // the nearest enabled box on an active object in the mask, entered within maxDistance; a ray starting inside a box misses it
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = ~(1 << 2))
        {
            hit = new RaycastHit { distance = Mathf.Infinity };
            foreach (var b in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!b.enabled || (layerMask & (1 << b.gameObject.layer)) == 0) continue;
                // The box stays aligned with the world axes whatever the object's rotation;
                // Unity's BoxCollider turns with its transform.
                Vector3 c = b.transform.TransformPoint(b.center), e = Vector3.Scale(b.size, b.transform.lossyScale) / 2;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i], lo = c[i] - Math.Abs(e[i]), hi = c[i] + Math.Abs(e[i]);
                    if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) exit = -1; continue; }
                    float t0 = (lo - o) / d, t1 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t0, t1));
                    exit = Math.Min(exit, Math.Max(t0, t1));
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance && enter < hit.distance)
                    hit = new RaycastHit { collider = b, distance = enter };
            }
            if (hit.collider == null) hit = default;
            return hit.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // an orthographic camera: the ray leaves the camera plane at the screen point, along the camera's forward
        public Ray ScreenPointToRay(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            var off = new Vector3((p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, (p.y / Screen.height - 0.5f) * 2 * orthographicSize, 0);
            var rot = transform.rotation;
            return new Ray(transform.position + rot * off, rot * Vector3.forward);
        }
    }
}
