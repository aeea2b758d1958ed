// Stands in for Unity's Physics2D: queries over the enabled 2D colliders' bounds, and the fixed-step contact messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Physics2D
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // s_Ignore[a] has bit b set when layers a and b do not touch.
        private static readonly int[] s_Ignore = new int[32];
        // The touching pairs of the last step, and whether each touches as a trigger.
        private static Dictionary<Pair, bool> s_Contacts = new Dictionary<Pair, bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_Ignore[layer1] |= 1 << layer2; s_Ignore[layer2] |= 1 << layer1; }
            else { s_Ignore[layer1] &= ~(1 << layer2); s_Ignore[layer2] &= ~(1 << layer1); }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, distance, layerMask).ToArray();
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Bounds box = new Bounds(point, size);
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && InMask(c, layerMask) && Overlaps(box, c.bounds)) return c;
            return null;
        }

        // The hits of a ray against each collider's bounds, nearest first; a ray starting inside one hits it at 0.
        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                float near = 0f, far = distance;
                if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref near, ref far, out bool enteredX)
                    || !Slab(origin.y, dir.y, b.min.y, b.max.y, ref near, ref far, out bool enteredY)) continue;
                Vector2 normal = enteredY ? new Vector2(0f, dir.y > 0f ? -1f : 1f)
                    : enteredX ? new Vector2(dir.x > 0f ? -1f : 1f, 0f) : -dir;
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * near, normal = normal, distance = near });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Clips [near, far] of the ray to one axis of a box; entered is set when this axis' entry is the latest.
        private static bool Slab(float o, float d, float min, float max, ref float near, ref float far, out bool entered)
        {
            entered = false;
            if (d == 0f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
            if (t1 > near) { near = t1; entered = true; }
            if (t2 < far) far = t2;
            return near <= far;
        }

        private static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        private static bool Overlaps(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        // One fixed step: bodies move by their velocity, then the pairs that start, stay and stop touching are told.
        internal static void StepInternal(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(dt);

            Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
            Collider2D[] all = Object.FindObjectsOfType<Collider2D>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if (Touch(all[i], all[j], out bool trigger)) now[new Pair(all[i], all[j])] = trigger;

            foreach (KeyValuePair<Pair, bool> old in s_Contacts)
                if (!now.TryGetValue(old.Key, out bool trigger) || trigger != old.Value) Send(old.Key, old.Value, "Exit");
            foreach (KeyValuePair<Pair, bool> pair in now)
                Send(pair.Key, pair.Value, s_Contacts.TryGetValue(pair.Key, out bool was) && was == pair.Value ? "Stay" : "Enter");
            s_Contacts = now;
        }

        // As in the engine: a trigger needs a body that is not static on one side, a collision a dynamic body.
        private static bool Touch(Collider2D a, Collider2D b, out bool trigger)
        {
            trigger = a.isTrigger || b.isTrigger;
            if (!a.enabled || !b.enabled) return false;
            Rigidbody2D ra = a.Body, rb = b.Body;
            if (ra != null && ReferenceEquals(ra, rb)) return false;
            RigidbodyType2D least = trigger ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
            if (!(ra != null && ra.bodyType <= least) && !(rb != null && rb.bodyType <= least)) return false;
            if ((s_Ignore[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0) return false;
            return Overlaps(a.bounds, b.bounds);
        }

        private static void Send(Pair pair, bool trigger, string phase)
        {
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Tell(pair.A, pair.B, message, trigger);
            Tell(pair.B, pair.A, message, trigger);
        }

        // The message goes to the collider's object and, if elsewhere, to its body's object.
        private static void Tell(Collider2D self, Collider2D other, string message, bool trigger)
        {
            if (self == null) return;
            object arg = trigger ? (object)other : new Collision2D { collider = other };
            GameObject go = self.gameObject;
            go.SendMessageInternal(message, arg);
            Rigidbody2D body = self.Body;
            if (body != null && body.gameObject != go) body.gameObject.SendMessageInternal(message, arg);
        }

        internal static void ResetInternal()
        {
            s_Contacts = new Dictionary<Pair, bool>();
            Array.Clear(s_Ignore, 0, s_Ignore.Length);
            gravity = new Vector2(0f, -9.81f);
        }

        // Two colliders in either order.
        private readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D A, B;
            public Pair(Collider2D a, Collider2D b) { A = a; B = b; }
            public bool Equals(Pair o) =>
                ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B) || ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
        }
    }
}
