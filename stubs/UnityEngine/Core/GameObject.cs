// Stand-in for Unity's UnityEngine.GameObject: a node of the hierarchy holding components, with active state, tag, layer and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;

        // The scene of a root object; children use their root's.
        internal int m_SceneHandle;

        private string m_Tag = "Untagged";
        private int m_Layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            base.name = name;
            m_SceneHandle = SceneRegistry.HandleForNewObject();
            World.RegisterGameObject(this);

            Type transformType = typeof(Transform);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (type != null && typeof(Transform).IsAssignableFrom(type))
                    {
                        transformType = type;
                    }
                }
            }
            World.CreateComponent(this, transformType);

            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (type != null && !typeof(Transform).IsAssignableFrom(type))
                    {
                        AddComponent(type);
                    }
                }
            }
        }

        // Used by Instantiate: a bare object without a transform, filled in by the cloner.
        internal GameObject(string name, int sceneHandle)
        {
            base.name = name;
            m_SceneHandle = sceneHandle;
            World.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return IsActiveChain() && !IsAsset; }
        }

        // activeSelf of this object and all its parents, whether or not it lives in a scene.
        internal bool IsActiveChain()
        {
            Transform t = m_Transform;
            if (t is null)
            {
                return m_ActiveSelf;
            }
            while (t is not null)
            {
                if (!t.gameObject.m_ActiveSelf)
                {
                    return false;
                }
                t = t.m_Parent;
            }
            return true;
        }

        internal GameObject RootObject
        {
            get
            {
                Transform t = m_Transform;
                if (t is null)
                {
                    return this;
                }
                while (t.m_Parent is not null)
                {
                    t = t.m_Parent;
                }
                return t.gameObject;
            }
        }

        // A prefab made by the host: it lives outside every scene and never runs.
        internal bool IsAsset
        {
            get { return RootObject.m_SceneHandle == SceneRegistry.AssetHandle; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive)
            {
                World.ActivateTree(this);
            }
            else if (wasActive && !nowActive)
            {
                World.DeactivateTree(this);
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is accepted as the tag, and null or empty becomes "Untagged",
            // unlike Unity, which throws for a tag not defined in its tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored as the layer, unlike Unity, which accepts only layers 0 to 31 and
            // logs an error for others.
            set { m_Layer = value; }
        }

        public Scene scene
        {
            get
            {
                int handle = RootObject.m_SceneHandle;
                return handle > 0 ? new Scene(handle) : default(Scene);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return World.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectOwn(typeof(T), result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, includeInactive, result, true);
            return result.Count > 0 ? result[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(typeof(T), includeInactive, result, false);
            return result.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInParent(type, includeInactive, result, true);
            return result.Count > 0 ? result[0] : null;
        }

        private void CollectOwn<T>(Type type, List<T> result)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    result.Add((T)(object)c);
                }
            }
        }

        private bool CollectInChildren<T>(Type type, bool includeInactive, List<T> result, bool firstOnly)
        {
            if (!includeInactive && !IsActiveChain())
            {
                return false;
            }
            CollectOwn(type, result);
            if (firstOnly && result.Count > 0)
            {
                return true;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.gameObject.CollectInChildren(type, includeInactive, result, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        private void CollectInParent<T>(Type type, bool includeInactive, List<T> result, bool firstOnly)
        {
            Transform t = m_Transform;
            while (t is not null)
            {
                GameObject go = t.gameObject;
                if (includeInactive || go.IsActiveChain())
                {
                    go.CollectOwn(type, result);
                    if (firstOnly && result.Count > 0)
                    {
                        return;
                    }
                }
                t = t.m_Parent;
            }
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (m_Destroyed || !activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!c.m_Destroyed && Messages.Send(c, methodName, value))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            foreach (GameObject go in World.LiveGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (name.IndexOf('/') >= 0)
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    string rootName = slash < 0 ? path : path.Substring(0, slash);
                    if (go.m_Transform.m_Parent is null && go.name == rootName)
                    {
                        if (slash < 0)
                        {
                            return go;
                        }
                        Transform found = go.m_Transform.Find(path.Substring(slash + 1));
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in World.LiveGameObjects())
            {
                // A tag that is not defined just finds nothing and gives null in this stub, unlike
                // Unity, which throws for an undefined tag.
                if (go.activeInHierarchy && go.m_Tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
