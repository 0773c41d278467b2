// Stand-in for Unity's UnityEngine.Collision2D and ContactPoint2D: what a 2D collision message carries (the other collider and body, and the contact points with normals pointing from the other collider towards this one).
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        private Vector2 m_Point;
        private Vector2 m_Normal;

        internal ContactPoint2D(Vector2 point, Vector2 normal)
        {
            m_Point = point;
            m_Normal = normal;
        }

        public Vector2 point
        {
            get { return m_Point; }
        }

        // Points from the incoming collider towards the receiving one.
        public Vector2 normal
        {
            get { return m_Normal; }
        }
    }

    public class Collision2D
    {
        private readonly Collider2D m_Collider;
        private readonly ContactPoint2D[] m_Contacts;

        internal Collision2D(Collider2D collider, ContactPoint2D[] contacts)
        {
            m_Collider = collider;
            m_Contacts = contacts ?? new ContactPoint2D[0];
        }

        // The incoming collider (the other object's).
        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Rigidbody2D rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        public GameObject gameObject
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null)
                {
                    return body.gameObject;
                }
                return m_Collider != null ? m_Collider.gameObject : null;
            }
        }

        public ContactPoint2D[] contacts
        {
            get { return (ContactPoint2D[])m_Contacts.Clone(); }
        }

        public int contactCount
        {
            get { return m_Contacts.Length; }
        }

        public ContactPoint2D GetContact(int index)
        {
            if (index < 0 || index >= m_Contacts.Length)
            {
                throw new System.ArgumentOutOfRangeException("index", "Cannot get contact at index " + index + ". There are " + m_Contacts.Length + " contact(s).");
            }
            return m_Contacts[index];
        }
    }
}
