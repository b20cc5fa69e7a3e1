// Part of the Unity engine stand-in: rigid bodies, colliders of simple shapes, rays and the
// raycasts that honour layer masks and distance, and the mouse input that the host sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The distance along the ray to where it enters the shape, or -1.</summary>
        internal abstract float Hit(Ray ray);
    }

    /// <summary>A box along the world axes, scaled with its object.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// This box ignores the object's rotation and has no center offset, unlike Unity's
        /// BoxCollider, which turns with its object and has a center.
        /// </summary>
        internal override float Hit(Ray ray)
        {
            Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2, middle = transform.position;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { middle.x - half.x, middle.y - half.y, middle.z - half.z }, hi = { middle.x + half.x, middle.y + half.y, middle.z + half.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside the box hits it at distance 0 here, whereas Unity's
            // raycasts skip colliders they start inside.
            return near <= far && far >= 0 ? Math.Max(near, 0) : -1;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override float Hit(Ray ray)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            Vector3 m = ray.origin - transform.position;
            float b = m.x * ray.direction.x + m.y * ray.direction.y + m.z * ray.direction.z, c = m.magnitude * m.magnitude - r * r;
            float disc = b * b - c;
            if (disc < 0)
                return -1;
            float root = (float)Math.Sqrt(disc);
            // A ray that starts inside the sphere also hits at distance 0, which Unity would not
            // report.
            return -b + root < 0 ? -1 : Math.Max(-b - root, 0);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~0;

        /// <summary>Every enabled collider of an active object on the mask's layers that the ray
        /// meets within the distance.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider collider in GameObject.scene.ToArray().SelectMany(root => root.GetComponentsInChildren<Collider>()))
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;
                float distance = collider.Hit(ray);
                if (distance >= 0 && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) });
            }
            return hits.ToArray();
        }

        /// <summary>The nearest hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    /// <summary>The mouse, as the host sets it for each frame.</summary>
    public static class Input
    {
        internal static readonly bool[] buttons = new bool[3], previous = new bool[3];
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return buttons[button] && !previous[button]; }
        public static bool GetMouseButtonUp(int button) { return !buttons[button] && previous[button]; }
    }

    public static partial class Host
    {
        /// <summary>Sets the mouse for the next frame: its screen position and which buttons are held.</summary>
        public static void SetMouse(Vector3 position, bool left = false, bool right = false)
        {
            Input.mousePosition = position;
            Input.buttons[0] = left;
            Input.buttons[1] = right;
        }

        internal static void EndInputFrame()
        {
            Array.Copy(Input.buttons, Input.previous, Input.buttons.Length);
        }
    }
}
