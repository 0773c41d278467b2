// Stand-in for Unity's UnityEngine.Collider2D: a 2D collider, treated as a world-space box or circle (transform position plus offset, scaled by lossyScale; rotation ignored), that takes part in the plain 2D physics of Physics2D.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private bool m_IsTrigger;
        private Vector2 m_Offset;

        public Collider2D()
        {
            Physics2D.RegisterCollider(this);
        }

        private void OnDisable()
        {
            Physics2D.StandInColliderDisabled(this);
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        // The Rigidbody2D on this GameObject or the nearest parent that has one.
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        // Touching any collider on these layers as of the last physics step (triggers included).
        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            return Physics2D.IsTouchingLayers(this, layerMask);
        }

        // The contacts of the last physics step that pass the filter; normals point from the
        // touched collider towards this one.
        public int GetContacts(ContactFilter2D contactFilter, ContactPoint2D[] contacts)
        {
            return Physics2D.GetContacts(this, contactFilter, contacts);
        }

        // The collider's world shape; false when it has none (a bare Collider2D, an empty composite).
        internal virtual bool TryGetShape(out Shape2D shape)
        {
            shape = default(Shape2D);
            return false;
        }

        // Position plus offset scaled by the world scale.
        internal Vector2 WorldCenter
        {
            get
            {
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                Vector3 position = t.position;
                return new Vector2(position.x + m_Offset.x * scale.x, position.y + m_Offset.y * scale.y);
            }
        }

        // Whether the collider takes part in physics now: alive, enabled, on an active object,
        // and not on a body that is switched out of the simulation.
        internal bool IsLive
        {
            get
            {
                if (this == null || !enabled)
                {
                    return false;
                }
                GameObject go = gameObject;
                if (go == null || !go.activeInHierarchy)
                {
                    return false;
                }
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override bool TryGetShape(out Shape2D shape)
        {
            Vector3 scale = transform.lossyScale;
            shape = Shape2D.Box(WorldCenter, new Vector2(Math.Abs(m_Size.x * scale.x) * 0.5f, Math.Abs(m_Size.y * scale.y) * 0.5f));
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        internal override bool TryGetShape(out Shape2D shape)
        {
            Vector3 scale = transform.lossyScale;
            float factor = Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            shape = Shape2D.Circle(WorldCenter, Math.Abs(m_Radius) * factor);
            return true;
        }
    }

    // The box around the other colliders on its GameObject and below it, taken as they are at
    // each use, so the geometry is always up to date.
    public class CompositeCollider2D : Collider2D
    {
        public void GenerateGeometry()
        {
            // Geometry is read from the source colliders whenever it is used; nothing to cache.
        }

        internal override bool TryGetShape(out Shape2D shape)
        {
            shape = default(Shape2D);
            bool any = false;
            Vector2 min = Vector2.zero;
            Vector2 max = Vector2.zero;
            foreach (Collider2D source in GetComponentsInChildren<Collider2D>())
            {
                if (source == this || source is CompositeCollider2D || !source.enabled)
                {
                    continue;
                }
                Shape2D part;
                if (!source.TryGetShape(out part))
                {
                    continue;
                }
                Vector2 extent = part.half + new Vector2(part.radius, part.radius);
                Vector2 lo = part.center - extent;
                Vector2 hi = part.center + extent;
                if (!any)
                {
                    min = lo;
                    max = hi;
                    any = true;
                }
                else
                {
                    min = Vector2.Min(min, lo);
                    max = Vector2.Max(max, hi);
                }
            }
            if (!any)
            {
                return false;
            }
            shape = Shape2D.Box((min + max) * 0.5f, (max - min) * 0.5f);
            return true;
        }
    }
}
