// Stand-in for the Unity engine: the plain physics world. Colliders are world axis-aligned boxes
// (rotation ignored, sizes scaled by lossyScale); Physics.Step sends trigger and collision
// messages when boxes begin or stop overlapping; Physics.Raycast finds the nearest box; layers
// come from Resources/Layers.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y
                && min.z <= b.max.z && max.z >= b.min.z;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.position + transform.rotation * new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
                // The box stays aligned to the world axes and keeps its unrotated size, so a
                // rotated collider overlaps as if it were unturned, whereas Unity's bounds enclose
                // the rotated shape.
                return new Bounds(c, WorldExtents(new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 2f);
            }
        }

        protected abstract Vector3 WorldExtents(Vector3 scale);

        internal bool IsLive => enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 WorldExtents(Vector3 s) => new Vector3(Math.Abs(size.x) * s.x, Math.Abs(size.y) * s.y, Math.Abs(size.z) * s.z) * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        protected override Vector3 WorldExtents(Vector3 s) => Vector3.one * (radius * Math.Max(s.x, Math.Max(s.y, s.z)));
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>
        /// The capsule always stands along local Y here, while Unity's CapsuleCollider can lie
        /// along X, Y or Z by its direction setting.
        /// </summary>
        protected override Vector3 WorldExtents(Vector3 s)
        {
            float r = radius * Math.Max(s.x, s.z);
            return new Vector3(r, Math.Max(height * 0.5f * s.y, r), r);
        }
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126,
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public Vector3 velocity;

        /// <summary>
        /// The move takes effect at once here; in Unity, MovePosition is applied during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }

        // Physics.Step moves a free body by its velocity over the frame, frozen axes kept.
        internal void Integrate(float dt)
        {
            // Only velocity moves a body: there is no gravity, drag or collision response, and the
            // rotation constraints have nothing to act on, unlike a Unity Rigidbody, which falls
            // under gravity by default.
            if (isKinematic || velocity == Vector3.zero) return;
            Vector3 d = velocity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) d.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) d.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) d.z = 0f;
            transform.position += d;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        // As in Unity: the rigidbody's transform when the collider belongs to one.
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct LayerMask
    {
        private static Dictionary<string, int> s_layers;
        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        private static Dictionary<string, int> Layers => s_layers ??= JsonConvert.DeserializeObject<Dictionary<string, int>>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Layers.json")));

        public static int NameToLayer(string layerName) => Layers.TryGetValue(layerName, out int n) ? n : -1;

    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly bool[,] s_ignored = new bool[32, 32];
        private static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_ignored[layer1, layer2] = ignore;
            s_ignored[layer2, layer1] = ignore;
        }

        private static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.IsLive) list.Add(c);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!Entry(c.bounds, ray, out float t) || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        // Distance at which the ray enters the box; a ray starting inside the box does not hit it.
        private static bool Entry(Bounds b, Ray ray, out float t)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(ray.origin, i), d = Axis(ray.direction, i), l = Axis(lo, i), h = Axis(hi, i);
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < l || o > h) { t = 0f; return false; }
                    continue;
                }
                float t1 = (l - o) / d, t2 = (h - o) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            t = tMin;
            return tMin <= tMax && tMin >= 0f;
        }

        private static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        /// <summary>One physics step, run by the engine loop once per frame after FixedUpdate.</summary>
        internal static void Step()
        {
            // One step of the frame's Time.deltaTime, where Unity may run zero or several steps of
            // Time.fixedDeltaTime in a frame.
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Integrate(Time.deltaTime);

            List<Collider> all = LiveColliders();
            var bodies = new Rigidbody[all.Count];
            var boxes = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) { bodies[i] = all[i].attachedRigidbody; boxes[i] = all[i].bounds; }

            var now = new HashSet<(Collider, Collider)>();
            var began = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if (bodies[i] == bodies[j]) continue; // same body, or two static colliders
                    if (s_ignored[all[i].gameObject.layer, all[j].gameObject.layer]) continue;
                    if (!boxes[i].Intersects(boxes[j])) continue;
                    var pair = all[i].GetInstanceID() < all[j].GetInstanceID() ? (all[i], all[j]) : (all[j], all[i]);
                    now.Add(pair);
                    if (!s_touching.Contains(pair)) began.Add(pair);
                }
            }

            var ended = new List<(Collider, Collider)>();
            foreach (var pair in s_touching)
                if (!now.Contains(pair) && pair.Item1 != null && pair.Item2 != null && pair.Item1.IsLive && pair.Item2.IsLive)
                    ended.Add(pair);
            s_touching = now;

            // Only Enter and Exit messages are sent; Unity also sends OnTriggerStay and
            // OnCollisionStay on each step while a pair keeps touching.
            foreach (var (a, b) in began) Notify(a, b, "Enter");
            foreach (var (a, b) in ended) Notify(a, b, "Exit");
        }

        private static void Notify(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Send(a, message, trigger ? b : new Collision(b));
            Send(b, message, trigger ? a : new Collision(a));
        }

        // Sent to the collider's object, and to its Rigidbody's object when that is another one.
        private static void Send(Collider c, string message, object arg)
        {
            if (c == null) return;
            GameObject self = c.gameObject;
            Rigidbody rb = c.attachedRigidbody;
            self.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != self)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Forgets ignored layer pairs and overlap state (EngineLoop.Reset).</summary>
        internal static void ResetAll()
        {
            Array.Clear(s_ignored, 0, s_ignored.Length);
            s_touching = new HashSet<(Collider, Collider)>();
        }
    }
}
