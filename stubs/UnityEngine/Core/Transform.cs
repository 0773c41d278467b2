// Stand-in for Unity's UnityEngine.Transform: the hierarchy with local and world position, rotation and scale composed from the parents.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = QMath.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return m_Parent is not null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
            set { m_LocalPosition = m_Parent is not null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_Parent is not null ? QMath.Multiply(m_Parent.rotation, m_LocalRotation) : m_LocalRotation; }
            set
            {
                Quaternion world = QMath.Normalize(value);
                m_LocalRotation = m_Parent is not null ? QMath.Multiply(QMath.Inverse(m_Parent.rotation), world) : world;
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Local scales are multiplied axis by axis up the chain, ignoring rotations, whereas Unity
        /// derives lossyScale from the world matrix; the two differ under rotated parents with
        /// non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform p = m_Parent; p is not null; p = p.m_Parent)
                {
                    s = new Vector3(s.x * p.m_LocalScale.x, s.y * p.m_LocalScale.y, s.z * p.m_LocalScale.z);
                }
                return s;
            }
        }

        public Vector3 up
        {
            get { return QMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); }
            set { rotation = Quaternion.FromToRotation(new Vector3(0f, 1f, 0f), value); }
        }

        /// <summary>
        /// Read-only here, unlike Unity, where forward can also be set.
        /// </summary>
        public Vector3 forward
        {
            get { return QMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); }
        }

        // Local point of this transform to world space (scale, rotate, move, then the parents').
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = new Vector3(position.x * m_LocalScale.x, position.y * m_LocalScale.y, position.z * m_LocalScale.z);
            p = QMath.Rotate(m_LocalRotation, p);
            p = new Vector3(p.x + m_LocalPosition.x, p.y + m_LocalPosition.y, p.z + m_LocalPosition.z);
            return m_Parent is not null ? m_Parent.TransformPoint(p) : p;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_Parent is not null ? m_Parent.InverseTransformPoint(position) : position;
            p = new Vector3(p.x - m_LocalPosition.x, p.y - m_LocalPosition.y, p.z - m_LocalPosition.z);
            p = QMath.Rotate(QMath.Inverse(m_LocalRotation), p);
            return new Vector3(Divide(p.x, m_LocalScale.x), Divide(p.y, m_LocalScale.y), Divide(p.z, m_LocalScale.z));
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                translation = QMath.Rotate(rotation, translation);
            }
            Vector3 p = position;
            position = new Vector3(p.x + translation.x, p.y + translation.y, p.z + translation.z);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, null) || parent.m_Destroyed)
            {
                parent = null;
            }
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            for (Transform p = parent; p is not null; p = p.m_Parent)
            {
                if (ReferenceEquals(p, this))
                {
                    Debug.LogError("Cannot set the parent of '" + name + "' to itself or one of its children.");
                    return;
                }
            }

            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;

            if (m_Parent is not null)
            {
                if (parent is null)
                {
                    // A new root stays in the scene its old root was in.
                    go.m_SceneHandle = go.RootObject.m_SceneHandle;
                }
                World.RemoveReference(m_Parent.m_Children, this);
            }
            m_Parent = parent;
            if (parent is not null)
            {
                parent.m_Children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent is not null ? parent.lossyScale : new Vector3(1f, 1f, 1f);
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive)
            {
                World.ActivateTree(go);
            }
            else if (wasActive && !nowActive)
            {
                World.DeactivateTree(go);
            }
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (!child.m_Destroyed && child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }
    }
}
