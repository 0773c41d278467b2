// Stand-in for the engine's object world: the live objects, component creation, the Awake/OnEnable/Start/OnDisable/OnDestroy lifecycle and destruction.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Keeps static lists of the registered objects, GameObjects and components, and drives their
    /// lifecycle through them. Components are built by reflection while s_Constructing names the
    /// owner, and activation sends Awake and OnEnable unless the object's root belongs to the scene
    /// being built. Start is queued for RunPendingStarts, and CallPhase sends the per-frame
    /// messages. Destroy only flags and queues an object; RunDelayedDestroys moves due delayed
    /// entries into that queue, and ProcessPendingDestroys drains it in batches, then drops
    /// destroyed entries from the lists. Loops over these lists walk ToArray copies, so callbacks
    /// may add or remove entries mid-pass.
    /// </summary>
    internal static class World
    {
        private static readonly List<Object> s_Objects = new List<Object>();
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<Component> s_Components = new List<Component>();
        private static readonly List<Component> s_PendingStarts = new List<Component>();
        private static readonly List<Object> s_PendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> s_DelayedDestroys = new List<KeyValuePair<Object, double>>();

        // The GameObject whose component is being constructed (read by Component's constructor).
        [ThreadStatic]
        internal static GameObject s_Constructing;

        // List removal and search by identity: destroyed objects all compare equal to null.
        public static void RemoveReference<T>(List<T> list, T item) where T : class
        {
            int index = IndexOfReference(list, item);
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }

        public static int IndexOfReference<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        public static void Register(Object obj)
        {
            s_Objects.Add(obj);
        }

        public static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        public static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        public static List<GameObject> RootsOfScene(int handle)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_GameObjects)
            {
                if (!go.m_Destroyed && go.m_Transform is not null && go.m_Transform.m_Parent is null && go.m_SceneHandle == handle)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        // Objects made while a scene is being built wait for the end of the build to wake up.
        private static bool IsSuppressed(GameObject go)
        {
            int building = SceneRegistry.BuildingHandle;
            return building != 0 && go.RootObject.m_SceneHandle == building;
        }

        // ---- components ----

        // Makes the component without sending any message.
        public static Component CreateComponent(GameObject go, Type type)
        {
            GameObject previous = s_Constructing;
            s_Constructing = go;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                s_Constructing = previous;
            }
            component.m_GameObject = go;
            if (component is Transform)
            {
                go.m_Transform = (Transform)component;
                go.m_Components.Insert(0, component);
            }
            else
            {
                go.m_Components.Add(component);
            }
            s_Components.Add(component);
            return component;
        }

        public static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type != null ? type.Name : "null"));
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(go, type);
            }

            // Required components come first, so the new one finds them in its Awake.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }

            Component component = CreateComponent(go, type);
            if (go.activeInHierarchy && !IsSuppressed(go))
            {
                ActivateComponent(component);
            }
            return component;
        }

        // A RectTransform (or other Transform type) takes the place of the plain Transform.
        private static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            if (old is not null && type.IsInstanceOfType(old))
            {
                return old;
            }
            Transform fresh = (Transform)CreateComponent(go, type);
            if (old is not null)
            {
                fresh.m_LocalPosition = old.m_LocalPosition;
                fresh.m_LocalRotation = old.m_LocalRotation;
                fresh.m_LocalScale = old.m_LocalScale;
                fresh.m_Parent = old.m_Parent;
                if (old.m_Parent is not null)
                {
                    int index = IndexOfReference(old.m_Parent.m_Children, old);
                    old.m_Parent.m_Children[index] = fresh;
                }
                foreach (Transform child in old.m_Children)
                {
                    child.m_Parent = fresh;
                    fresh.m_Children.Add(child);
                }
                old.m_Children.Clear();
                old.m_Parent = null;
                RemoveReference(go.m_Components, old);
                old.m_Destroyed = true;
            }
            if (go.activeInHierarchy && !IsSuppressed(go))
            {
                ActivateComponent(fresh);
            }
            return fresh;
        }

        // ---- lifecycle ----

        private static void ActivateComponent(Component c)
        {
            GameObject go = c.m_GameObject;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(c, "Awake");
            }
            if (c.m_Destroyed || !go.activeInHierarchy)
            {
                return;
            }
            if (c.IsSwitchedOn && !c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = true;
                Messages.Call(c, "OnEnable");
                QueueStart(c);
            }
        }

        private static void QueueStart(Component c)
        {
            if (!c.m_Started && !c.m_StartQueued)
            {
                c.m_StartQueued = true;
                s_PendingStarts.Add(c);
            }
        }

        // The object has just become active in the hierarchy: Awake and OnEnable, parents first.
        public static void ActivateTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy || IsSuppressed(go))
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!c.m_Destroyed && go.activeInHierarchy)
                {
                    ActivateComponent(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (go.activeInHierarchy && child.gameObject.m_ActiveSelf)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        // The object has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
        public static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                if (c is MonoBehaviour)
                {
                    CoroutineRunner.StopAll((MonoBehaviour)c);
                }
                if (c.m_OnEnableCalled)
                {
                    c.m_OnEnableCalled = false;
                    Messages.Call(c, "OnDisable");
                }
            }
            if (go.m_Transform is null)
            {
                return;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DeactivateTree(child.gameObject);
            }
        }

        public static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value)
            {
                return;
            }
            b.m_Enabled = value;
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || go is null || !b.m_Awoken || !go.activeInHierarchy)
            {
                return;
            }
            if (value)
            {
                if (!b.m_OnEnableCalled)
                {
                    b.m_OnEnableCalled = true;
                    Messages.Call(b, "OnEnable");
                    QueueStart(b);
                }
            }
            else
            {
                if (b is MonoBehaviour)
                {
                    CoroutineRunner.StopAll((MonoBehaviour)b);
                }
                if (b.m_OnEnableCalled)
                {
                    b.m_OnEnableCalled = false;
                    Messages.Call(b, "OnDisable");
                }
            }
        }

        public static void AwakeScriptableObject(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            if (!so.m_Destroyed)
            {
                Messages.Call(so, "OnEnable");
            }
        }

        // Start once, before the first Update after the component was enabled.
        public static void RunPendingStarts()
        {
            while (s_PendingStarts.Count > 0)
            {
                Component[] batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_OnEnableCalled || !c.IsSwitchedOn || !c.m_GameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    object result = Messages.Call(c, "Start");
                    if (result is System.Collections.IEnumerator && c is MonoBehaviour)
                    {
                        CoroutineRunner.Start((MonoBehaviour)c, (System.Collections.IEnumerator)result);
                    }
                }
            }
        }

        // Update, LateUpdate or FixedUpdate on every started, enabled component of an active object.
        public static void CallPhase(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_Started || !c.m_OnEnableCalled || !c.IsSwitchedOn || !c.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                if (Messages.Has(c.GetType(), message))
                {
                    Messages.Call(c, message);
                }
            }
        }

        // Sends a message to every component of every active object (OnApplicationQuit).
        public static void Broadcast(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!c.m_Destroyed && c.m_Awoken && c.m_GameObject.activeInHierarchy && Messages.Has(c.GetType(), message))
                {
                    Messages.Call(c, message);
                }
            }
        }

        // ---- find ----

        public static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            foreach (Object obj in s_Objects.ToArray())
            {
                if (obj.m_Destroyed || !type.IsInstanceOfType(obj))
                {
                    continue;
                }
                GameObject go = obj as GameObject;
                Component component = obj as Component;
                if (component is not null)
                {
                    go = component.m_GameObject;
                    if (go is null)
                    {
                        continue;
                    }
                }
                if (go is not null && (go.IsAsset || (!includeInactive && !go.activeInHierarchy)))
                {
                    continue;
                }
                result.Add(obj);
                if (firstOnly)
                {
                    break;
                }
            }
            return result;
        }

        // ---- destruction ----

        public static void MarkForDestroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_DestroyPending)
            {
                return;
            }
            obj.m_DestroyPending = true;
            s_PendingDestroys.Add(obj);
        }

        public static void DestroyLater(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            s_DelayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDoubleInternal + delay));
        }

        public static void RunDelayedDestroys()
        {
            double now = Time.timeAsDoubleInternal;
            for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
            {
                if (now >= s_DelayedDestroys[i].Value - 1e-9)
                {
                    Object obj = s_DelayedDestroys[i].Key;
                    s_DelayedDestroys.RemoveAt(i);
                    MarkForDestroy(obj);
                }
            }
        }

        public static void ProcessPendingDestroys()
        {
            while (s_PendingDestroys.Count > 0)
            {
                Object[] batch = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            Compact();
        }

        public static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                Transform t = (Transform)obj;
                obj.m_DestroyPending = false;
                Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component)
            {
                DestroyComponent((Component)obj);
            }
            else
            {
                Messages.Call(obj, "OnDisable");
                Messages.Call(obj, "OnDestroy");
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour)
            {
                CoroutineRunner.StopAll((MonoBehaviour)c);
                CoroutineRunner.CancelInvoke((MonoBehaviour)c, null);
            }
            if (c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = false;
                Messages.Call(c, "OnDisable");
            }
            if (c.m_Awoken)
            {
                Messages.Call(c, "OnDestroy");
            }
            if (c.m_GameObject is not null)
            {
                RemoveReference(c.m_GameObject.m_Components, c);
            }
            c.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                DeactivateTree(go);
            }
            CallOnDestroy(go);
            if (go.m_Destroyed)
            {
                return;
            }
            Transform t = go.m_Transform;
            if (t is not null && t.m_Parent is not null)
            {
                RemoveReference(t.m_Parent.m_Children, t);
                t.m_Parent = null;
            }
            MarkDestroyed(go);
        }

        private static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    CoroutineRunner.StopAll((MonoBehaviour)c);
                    CoroutineRunner.CancelInvoke((MonoBehaviour)c, null);
                }
                if (!c.m_Destroyed && c.m_Awoken)
                {
                    Messages.Call(c, "OnDestroy");
                }
            }
            if (go.m_Transform is not null)
            {
                foreach (Transform child in go.m_Transform.m_Children.ToArray())
                {
                    CallOnDestroy(child.gameObject);
                }
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            if (go.m_Transform is not null)
            {
                foreach (Transform child in go.m_Transform.m_Children.ToArray())
                {
                    MarkDestroyed(child.gameObject);
                }
            }
        }

        private static void Compact()
        {
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_GameObjects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(o => o.m_Destroyed);
        }

        // Engine.Reset: every object goes, with its OnDisable/OnDestroy, and nothing is left pending.
        public static void DestroyAll()
        {
            for (int pass = 0; pass < 5 && s_Objects.Count > 0; pass++)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && go.m_Transform is not null && go.m_Transform.m_Parent is null)
                    {
                        DestroyNow(go);
                    }
                }
                foreach (Object obj in s_Objects.ToArray())
                {
                    DestroyNow(obj);
                }
                Compact();
            }
            foreach (Object obj in s_Objects)
            {
                obj.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_GameObjects.Clear();
            s_Components.Clear();
            s_PendingStarts.Clear();
            s_PendingDestroys.Clear();
            s_DelayedDestroys.Clear();
        }
    }
}
