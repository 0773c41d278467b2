// Stand-in for Unity's UnityEngine.Rigidbody2D: a 2D body that Physics2D moves each fixed step by its velocity (Dynamic bodies also by gravity and forces), with no solver; it writes its transform.
using System;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        // The engine's defaults: a body falls asleep after resting this long below these speeds.
        private const float TimeToSleep = 0.5f;
        private const float LinearSleepTolerance = 0.01f;
        private const float AngularSleepTolerance = 2f;

        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        private bool m_Simulated = true;
        private float m_Mass = 1f;
        private float m_GravityScale = 1f;
        private Vector2 m_Velocity;
        private float m_AngularVelocity;
        private float m_Rotation;
        private Vector2 m_Force;

        private bool m_HasMovePosition;
        private Vector2 m_MovePosition;
        private bool m_HasMoveRotation;
        private float m_MoveRotation;

        private bool m_Sleeping;
        private float m_RestTime;
        private bool m_HasLastPosition;
        private Vector2 m_LastPosition;

        public Rigidbody2D()
        {
            Physics2D.RegisterBody(this);
        }

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                m_BodyType = value;
                WakeUp();
            }
        }

        // A body out of the simulation does not move, and its colliders take no part in contacts or queries.
        public bool simulated
        {
            get { return m_Simulated; }
            set { m_Simulated = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 0.0001f); }
        }

        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                if (value != Vector2.zero)
                {
                    WakeUp();
                }
            }
        }

        // Degrees per second, anticlockwise.
        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                if (value != 0f)
                {
                    WakeUp();
                }
            }
        }

        // The body's position is its transform's.
        public Vector2 position
        {
            get { return transform.position; }
            set
            {
                Transform t = transform;
                t.position = new Vector3(value.x, value.y, t.position.z);
                WakeUp();
            }
        }

        // Degrees about z, not wrapped into a range; follows the transform if someone turns it.
        public float rotation
        {
            get
            {
                float fromTransform = transform.eulerAngles.z;
                if (Math.Abs(Mathf.DeltaAngle(Mathf.Repeat(m_Rotation, 360f), fromTransform)) > 0.001f)
                {
                    m_Rotation = fromTransform;
                }
                return m_Rotation;
            }
            set
            {
                m_Rotation = value;
                WriteRotation();
                WakeUp();
            }
        }

        public void MovePosition(Vector2 position)
        {
            m_MovePosition = position;
            m_HasMovePosition = true;
            WakeUp();
        }

        public void MoveRotation(float angle)
        {
            m_MoveRotation = angle;
            m_HasMoveRotation = true;
            WakeUp();
        }

        // Forces act on Dynamic bodies only: a Force over the next step, an Impulse at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_Velocity += force / m_Mass;
            }
            else
            {
                m_Force += force;
            }
            WakeUp();
        }

        // A force given in the body's own axes.
        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            float radians = rotation * Mathf.Deg2Rad;
            float c = (float)Math.Cos(radians);
            float s = (float)Math.Sin(radians);
            AddForce(new Vector2(relativeForce.x * c - relativeForce.y * s, relativeForce.x * s + relativeForce.y * c), mode);
        }

        // The velocity of a world point fixed to the body: its velocity plus the turn about its position.
        public Vector2 GetPointVelocity(Vector2 point)
        {
            float omega = m_AngularVelocity * Mathf.Deg2Rad;
            Vector2 r = point - position;
            return new Vector2(m_Velocity.x - omega * r.y, m_Velocity.y + omega * r.x);
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
            m_RestTime = 0f;
        }

        // One fixed step of motion (called by Physics2D for live, simulated bodies).
        internal void Integrate(float dt, Vector2 gravity)
        {
            Transform t = transform;
            Vector3 current = t.position;
            Vector2 start = new Vector2(current.x, current.y);
            if (m_HasLastPosition && start != m_LastPosition)
            {
                // Moved from outside the physics: awake again.
                WakeUp();
            }

            if (m_BodyType == RigidbodyType2D.Static)
            {
                m_Force = Vector2.zero;
                m_HasMovePosition = false;
                m_HasMoveRotation = false;
                m_LastPosition = start;
                m_HasLastPosition = true;
                return;
            }

            Vector2 next = start;
            bool moved = false;
            if (!m_Sleeping || m_HasMovePosition || m_HasMoveRotation)
            {
                if (m_BodyType == RigidbodyType2D.Dynamic)
                {
                    m_Velocity += (gravity * m_GravityScale + m_Force / m_Mass) * dt;
                }

                if (m_HasMovePosition)
                {
                    next = m_MovePosition;
                    moved = true;
                }
                else if (m_Velocity != Vector2.zero)
                {
                    next = start + m_Velocity * dt;
                    moved = true;
                }

                if (m_HasMoveRotation)
                {
                    m_Rotation = m_MoveRotation;
                    WriteRotation();
                }
                else if (m_AngularVelocity != 0f)
                {
                    m_Rotation = rotation + m_AngularVelocity * dt;
                    WriteRotation();
                }
            }
            m_Force = Vector2.zero;
            m_HasMovePosition = false;
            m_HasMoveRotation = false;

            if (moved)
            {
                t.position = new Vector3(next.x, next.y, current.z);
            }
            m_LastPosition = next;
            m_HasLastPosition = true;

            UpdateSleep(dt);
        }

        private void UpdateSleep(float dt)
        {
            if (m_Sleeping)
            {
                return;
            }
            if (m_Velocity.sqrMagnitude > LinearSleepTolerance * LinearSleepTolerance || Math.Abs(m_AngularVelocity) > AngularSleepTolerance)
            {
                m_RestTime = 0f;
                return;
            }
            m_RestTime += dt;
            if (m_RestTime >= TimeToSleep)
            {
                m_Sleeping = true;
                m_Velocity = Vector2.zero;
                m_AngularVelocity = 0f;
            }
        }

        // Turns the transform about z to the body's rotation, keeping its other angles.
        private void WriteRotation()
        {
            Transform t = transform;
            Vector3 euler = t.eulerAngles;
            t.rotation = Quaternion.Euler(euler.x, euler.y, m_Rotation);
        }

        // Whether the body lives in the world now.
        internal bool IsLive
        {
            get
            {
                if (this == null)
                {
                    return false;
                }
                GameObject go = gameObject;
                return go != null && go.activeInHierarchy;
            }
        }
    }
}
