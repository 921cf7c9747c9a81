// Stand-in for the game engine's physics: axis-aligned boxes, trigger and collision messages, ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var t = transform;
                var half = Vector3.Scale(t.lossyScale, size) / 2;
                Vector3 r = t.right, u = t.up, f = t.forward;
                var extents = new Vector3(
                    Math.Abs(r.x) * Math.Abs(half.x) + Math.Abs(u.x) * Math.Abs(half.y) + Math.Abs(f.x) * Math.Abs(half.z),
                    Math.Abs(r.y) * Math.Abs(half.x) + Math.Abs(u.y) * Math.Abs(half.y) + Math.Abs(f.y) * Math.Abs(half.z),
                    Math.Abs(r.z) * Math.Abs(half.x) + Math.Abs(u.z) * Math.Abs(half.y) + Math.Abs(f.z) * Math.Abs(half.z));
                return new Bounds(t.TransformPoint(center), extents * 2);
            }
        }
    }

    /// <summary>
    /// Only the kinematic flag exists, with no mass, velocity or gravity. Nothing here moves a
    /// body; it only decides which overlaps send messages.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
    }

    /// <summary>
    /// This carries only the other collider. Unity's Collision also reports contact points, impulse
    /// and relative velocity.
    /// </summary>
    public sealed class Collision
    {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider, bool)> contacts = new HashSet<(Collider, Collider, bool)>();

        static List<(Collider collider, Bounds box)> Live()
            => Engine.FindAll(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).Select(c => (c, c.bounds)).ToList();

        static bool Overlap(Bounds a, Bounds b)
            => a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        // Triggers when one side is a trigger and one has a body; collisions when neither is a
        // trigger and one body is not kinematic. Messages go to both sides.
        internal static void Step()
        {
            var live = Live();
            var current = new HashSet<(Collider, Collider, bool)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var (a, boxA) = live[i];
                    var (b, boxB) = live[j];
                    // Contacts are tested on the world axis-aligned bounds. Two rotated boxes can
                    // therefore report a contact here where Unity's oriented-box test finds none.
                    if (!Overlap(boxA, boxB)) continue;
                    Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if (bodyA != null && bodyA == bodyB) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool reacts = trigger ? bodyA != null || bodyB != null
                        : (bodyA != null && !bodyA.isKinematic) || (bodyB != null && !bodyB.isKinematic);
                    if (reacts) current.Add((a, b, trigger));
                }
            foreach (var pair in current) Notify(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts)
                if (!current.Contains(pair) && Alive(pair.Item1) && Alive(pair.Item2)) Notify(pair, "Exit");
            contacts = current;
        }

        static bool Alive(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static void Notify((Collider a, Collider b, bool trigger) pair, string phase)
        {
            if (pair.trigger)
            {
                Engine.SendToObject(pair.a.gameObject, "OnTrigger" + phase, pair.b);
                Engine.SendToObject(pair.b.gameObject, "OnTrigger" + phase, pair.a);
            }
            else
            {
                Engine.SendToObject(pair.a.gameObject, "OnCollision" + phase, new Collision { collider = pair.b });
                Engine.SendToObject(pair.b.gameObject, "OnCollision" + phase, new Collision { collider = pair.a });
            }
        }

        // Nearest box along the ray, skipping the "Ignore Raycast" layer and boxes around the origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = maxDistance;
            bool hit = false;
            // Rays are also tested against the axis-aligned bounds. A rotated box is hit anywhere
            // inside its enclosing box, not only on its own faces as in Unity.
            foreach (var (collider, box) in Live())
            {
                if (collider.gameObject.layer == 2) continue;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(direction, axis), min = Axis(box.min, axis), max = Axis(box.max, axis);
                    if (Math.Abs(d) < 1e-8f) miss = o < min || o > max;
                    else
                    {
                        float t1 = (min - o) / d, t2 = (max - o) / d;
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                    }
                }
                if (miss || near > far || near < 0 || near > best) continue;
                best = near;
                hit = true;
                hitInfo = new RaycastHit { collider = collider, point = origin + direction * near };
            }
            return hit;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        internal static void Reset() => contacts = new HashSet<(Collider, Collider, bool)>();
    }
}
