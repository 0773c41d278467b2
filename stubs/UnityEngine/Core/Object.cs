// Stand-in for Unity's UnityEngine.Object: the base of every engine object (name, identity, null for destroyed objects, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId = 1;

        private int m_InstanceId;
        private string m_Name = "";

        // Set when the object is really gone (after the end-of-frame destroy or DestroyImmediate).
        internal bool m_Destroyed;

        // Set by Destroy until the end of the frame removes the object.
        internal bool m_DestroyPending;

        public Object()
        {
            m_InstanceId = s_NextInstanceId++;
            World.Register(this);
        }

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        // A field-by-field copy with its own identity, for Instantiate of plain engine objects.
        internal Object MemberwiseCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = s_NextInstanceId++;
            copy.m_Destroyed = false;
            copy.m_DestroyPending = false;
            World.Register(copy);
            return copy;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.m_Destroyed;
            bool yNull = ReferenceEquals(y, null) || y.m_Destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, false, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            World.MarkForDestroy(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            if (t <= 0f)
            {
                World.MarkForDestroy(obj);
            }
            else
            {
                World.DestroyLater(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and the object is destroyed at once, unlike Unity,
            // which refuses to destroy an asset unless that argument is true.
            World.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (component is not null)
            {
                go = component.gameObject;
            }
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_SceneHandle = SceneRegistry.DontDestroyOnLoadHandle;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T), false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return (T)FindObjectOfType(typeof(T), includeInactive);
        }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            List<Object> found = World.FindObjects(type, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = World.FindObjects(typeof(T), includeInactive, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }
    }
}
