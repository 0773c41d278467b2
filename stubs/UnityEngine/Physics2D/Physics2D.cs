// Stand-in for Unity's UnityEngine.Physics2D: plain 2D physics with no solver. Each fixed step moves the bodies, then sends the trigger and collision messages from the change in touching collider pairs; queries test the live colliders by layer mask.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int AllLayers = -1;

        private static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);

        private static Vector2 s_Gravity = DefaultGravity;

        // Every collider and body made since the last reset, in creation order; destroyed ones are
        // dropped as they are met.
        private static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();

        // Row i holds the layers that layer i does not collide with.
        private static readonly int[] s_IgnoredLayers = new int[32];

        // The touching pairs found by the last step, in the order found.
        private static List<ContactPair> s_Pairs = new List<ContactPair>();
        private static Dictionary<long, ContactPair> s_PairsByKey = new Dictionary<long, ContactPair>();
        private static bool s_SendingContacts;
        private static readonly List<Collider2D> s_DisabledWhileSending = new List<Collider2D>();

        static Physics2D()
        {
            Engine.Resetting += Reset;
        }

        public static Vector2 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        // ---- layer collision matrix ----

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            CheckLayer(layer1, "layer1");
            CheckLayer(layer2, "layer2");
            if (ignore)
            {
                s_IgnoredLayers[layer1] |= 1 << layer2;
                s_IgnoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                s_IgnoredLayers[layer1] &= ~(1 << layer2);
                s_IgnoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        private static void CheckLayer(int layer, string name)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException(name, name + " is out of range. Layer numbers must be in the range 0 to 31.");
            }
        }

        // ---- queries ----

        // Every collider hit along the ray that passes the filter, nearest first, up to the length
        // of results; returns how many were stored.
        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            return Cast(origin, direction, distance, Vector2.zero, 0f, contactFilter, results);
        }

        // As Raycast, for a box of the given size swept along the direction (the angle is not
        // used: shapes are axis-aligned).
        public static int BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            Vector2 half = new Vector2(Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f);
            return Cast(origin, direction, distance, half, 0f, contactFilter, results);
        }

        // As Raycast, for a circle of the given radius swept along the direction.
        public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            return Cast(origin, direction, distance, Vector2.zero, Math.Abs(radius), contactFilter, results);
        }

        // The colliders that contain the point and pass the filter, up to the length of results.
        public static int OverlapPoint(Vector2 point, ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (results == null)
            {
                throw new ArgumentNullException("results");
            }
            int count = 0;
            foreach (Collider2D collider in LiveColliders())
            {
                if (count >= results.Length)
                {
                    break;
                }
                Shape2D shape;
                if (contactFilter.Keeps(collider) && collider.TryGetShape(out shape) && shape.Contains(point))
                {
                    results[count++] = collider;
                }
            }
            return count;
        }

        private static int Cast(Vector2 origin, Vector2 direction, float distance, Vector2 castHalf, float castRadius, ContactFilter2D filter, RaycastHit2D[] results)
        {
            if (results == null)
            {
                throw new ArgumentNullException("results");
            }
            if (distance < 0f)
            {
                distance = 0f;
            }
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in LiveColliders())
            {
                Shape2D shape;
                if (!filter.Keeps(collider) || !collider.TryGetShape(out shape))
                {
                    continue;
                }
                float travelled;
                Vector2 point;
                Vector2 normal;
                if (shape.Cast(origin, dir, distance, castHalf, castRadius, out travelled, out point, out normal))
                {
                    hits.Add(new RaycastHit2D(collider, point, normal, travelled));
                }
            }
            // Nearest first; equal distances keep the colliders' order.
            var ordered = new List<RaycastHit2D>(hits.Count);
            foreach (RaycastHit2D hit in hits)
            {
                int at = ordered.Count;
                while (at > 0 && ordered[at - 1].distance > hit.distance)
                {
                    at--;
                }
                ordered.Insert(at, hit);
            }
            int count = Math.Min(ordered.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = ordered[i];
            }
            return count;
        }

        internal static bool IsTouchingLayers(Collider2D collider, int layerMask)
        {
            if (collider == null || !collider.IsLive)
            {
                return false;
            }
            foreach (ContactPair pair in s_Pairs)
            {
                Collider2D other = pair.OtherThan(collider);
                if (other != null && other.IsLive && (layerMask & (1 << other.gameObject.layer)) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        internal static int GetContacts(Collider2D collider, ContactFilter2D filter, ContactPoint2D[] contacts)
        {
            if (contacts == null)
            {
                throw new ArgumentNullException("contacts");
            }
            if (collider == null || !collider.IsLive)
            {
                return 0;
            }
            int count = 0;
            foreach (ContactPair pair in s_Pairs)
            {
                if (count >= contacts.Length)
                {
                    break;
                }
                Collider2D other = pair.OtherThan(collider);
                if (other == null || !other.IsLive || !filter.Keeps(other) || (!filter.useTriggers && collider.isTrigger))
                {
                    continue;
                }
                contacts[count++] = pair.ContactFor(collider);
            }
            return count;
        }

        // ---- registration ----

        internal static void RegisterCollider(Collider2D collider)
        {
            s_Colliders.Add(collider);
        }

        internal static void RegisterBody(Rigidbody2D body)
        {
            s_Bodies.Add(body);
        }

        private static void Reset()
        {
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Pairs = new List<ContactPair>();
            s_PairsByKey = new Dictionary<long, ContactPair>();
            Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length);
            s_Gravity = DefaultGravity;
        }

        // The colliders taking part in physics now, dropping destroyed ones from the registry.
        private static List<Collider2D> LiveColliders()
        {
            var live = new List<Collider2D>();
            int kept = 0;
            for (int i = 0; i < s_Colliders.Count; i++)
            {
                Collider2D collider = s_Colliders[i];
                if (collider == null)
                {
                    continue;
                }
                s_Colliders[kept++] = collider;
                if (collider.IsLive)
                {
                    live.Add(collider);
                }
            }
            s_Colliders.RemoveRange(kept, s_Colliders.Count - kept);
            return live;
        }

        // ---- the fixed step ----

        internal static void StandInStep(float dt)
        {
            MoveBodies(dt);
            s_SendingContacts = true;
            try
            {
                UpdateContacts();
            }
            finally
            {
                s_SendingContacts = false;
            }
            // Colliders switched off by the messages of this step end their contacts now.
            foreach (Collider2D collider in s_DisabledWhileSending.ToArray())
            {
                StandInColliderDisabled(collider);
            }
            s_DisabledWhileSending.Clear();
        }

        private static void MoveBodies(float dt)
        {
            int kept = 0;
            for (int i = 0; i < s_Bodies.Count; i++)
            {
                Rigidbody2D body = s_Bodies[i];
                if (body == null)
                {
                    continue;
                }
                s_Bodies[kept++] = body;
            }
            s_Bodies.RemoveRange(kept, s_Bodies.Count - kept);

            foreach (Rigidbody2D body in s_Bodies.ToArray())
            {
                if (body.IsLive && body.simulated)
                {
                    body.Integrate(dt, s_Gravity);
                }
            }
        }

        private static void UpdateContacts()
        {
            // Each live collider with a shape, with its body (null for a static collider).
            var entries = new List<Entry>();
            foreach (Collider2D collider in LiveColliders())
            {
                Shape2D shape;
                if (collider.TryGetShape(out shape))
                {
                    entries.Add(new Entry(collider, shape, collider.attachedRigidbody, collider.gameObject.layer));
                }
            }

            // Pairs need a body on at least one side, and never join two colliders of one body.
            var current = new List<ContactPair>();
            var currentByKey = new Dictionary<long, ContactPair>();
            // Each pair is visited once, from its first collider (in registry order) that has a body.
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                if (a.body == null)
                {
                    continue;
                }
                for (int j = 0; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (j == i || (b.body != null && j < i) || a.body == b.body)
                    {
                        continue;
                    }
                    if ((s_IgnoredLayers[a.layer] & (1 << b.layer)) != 0)
                    {
                        continue;
                    }
                    if (!Shape2D.Touch(a.shape, b.shape))
                    {
                        continue;
                    }
                    Vector2 point;
                    Vector2 normal;
                    Shape2D.Contact(a.shape, b.shape, out point, out normal);
                    var pair = new ContactPair(a.collider, b.collider, a.collider.isTrigger || b.collider.isTrigger, point, normal);
                    current.Add(pair);
                    currentByKey[pair.Key] = pair;
                }
            }

            List<ContactPair> previous = s_Pairs;
            Dictionary<long, ContactPair> previousByKey = s_PairsByKey;
            s_Pairs = current;
            s_PairsByKey = currentByKey;

            foreach (ContactPair pair in current)
            {
                ContactPair before;
                bool stay = previousByKey.TryGetValue(pair.Key, out before) && before.isTrigger == pair.isTrigger;
                if (!stay && before != null)
                {
                    // The pair changed between trigger and collision: the old kind ends first.
                    Send(before, "Exit");
                }
                Send(pair, stay ? "Stay" : "Enter");
            }
            foreach (ContactPair pair in previous)
            {
                if (!currentByKey.ContainsKey(pair.Key))
                {
                    Send(pair, "Exit");
                }
            }
        }

        // Switching a collider off (or its object) ends its contacts at once, as the engine does,
        // so that switching it on again makes them begin anew.
        internal static void StandInColliderDisabled(Collider2D collider)
        {
            if (s_SendingContacts)
            {
                s_DisabledWhileSending.Add(collider);
                return;
            }
            foreach (ContactPair pair in s_Pairs.ToArray())
            {
                if (pair.OtherThan(collider) != null)
                {
                    s_Pairs.Remove(pair);
                    s_PairsByKey.Remove(pair.Key);
                    Send(pair, "Exit");
                }
            }
        }

        // Sends OnTrigger<phase>2D or OnCollision<phase>2D to both sides' objects, and to each
        // side's body object when that is another object.
        private static void Send(ContactPair pair, string phase)
        {
            if (pair.isTrigger)
            {
                string message = "OnTrigger" + phase + "2D";
                Deliver(pair.a, message, pair.b);
                Deliver(pair.b, message, pair.a);
            }
            else
            {
                string message = "OnCollision" + phase + "2D";
                Deliver(pair.a, message, new Collision2D(pair.b, new ContactPoint2D[] { pair.ContactFor(pair.a) }));
                Deliver(pair.b, message, new Collision2D(pair.a, new ContactPoint2D[] { pair.ContactFor(pair.b) }));
            }
        }

        private static void Deliver(Collider2D receiver, string message, object argument)
        {
            if (receiver == null)
            {
                return;
            }
            GameObject go = receiver.gameObject;
            if (go != null)
            {
                go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != go)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static long PairKey(Collider2D a, Collider2D b)
        {
            long x = a.GetInstanceID();
            long y = b.GetInstanceID();
            if (x > y)
            {
                long swap = x;
                x = y;
                y = swap;
            }
            return (x << 32) ^ (y & 0xffffffffL);
        }

        private struct Entry
        {
            public readonly Collider2D collider;
            public readonly Shape2D shape;
            public readonly Rigidbody2D body;
            public readonly int layer;

            public Entry(Collider2D collider, Shape2D shape, Rigidbody2D body, int layer)
            {
                this.collider = collider;
                this.shape = shape;
                this.body = body;
                this.layer = layer;
            }
        }

        // Two touching colliders; the contact is kept as seen from a (normal from b towards a).
        private sealed class ContactPair
        {
            public readonly Collider2D a;
            public readonly Collider2D b;
            public readonly bool isTrigger;
            public readonly long Key;
            private readonly Vector2 m_Point;
            private readonly Vector2 m_NormalTowardsA;

            public ContactPair(Collider2D a, Collider2D b, bool isTrigger, Vector2 point, Vector2 normalTowardsA)
            {
                this.a = a;
                this.b = b;
                this.isTrigger = isTrigger;
                Key = PairKey(a, b);
                m_Point = point;
                m_NormalTowardsA = normalTowardsA;
            }

            // The other collider of the pair if the given one is in it, else null.
            public Collider2D OtherThan(Collider2D collider)
            {
                if (ReferenceEquals(collider, a))
                {
                    return b;
                }
                if (ReferenceEquals(collider, b))
                {
                    return a;
                }
                return null;
            }

            // The contact as the given side sees it: the other side is the incoming collider and
            // the normal points towards the given side.
            public ContactPoint2D ContactFor(Collider2D self)
            {
                if (ReferenceEquals(self, a))
                {
                    return new ContactPoint2D(m_Point, m_NormalTowardsA);
                }
                return new ContactPoint2D(m_Point, -m_NormalTowardsA);
            }
        }
    }
}
