// Stand-in for the engine's Instantiate: copies a GameObject hierarchy, a component's object or a ScriptableObject field by field, as the serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The serializer's nesting limit for plain serializable classes.
        private const int MaxDepth = 10;

        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        // Their own fields are the engine's bookkeeping; the cloner copies what they hold by hand.
        private static readonly HashSet<Type> s_CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(Transform), typeof(GameObject), typeof(ScriptableObject)
        };

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (parent is not null && parent.m_Destroyed)
            {
                parent = null;
            }

            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent is not null)
            {
                sourceObject = sourceComponent.gameObject;
            }
            if (sourceObject is not null)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                GameObject clone = CloneHierarchy(sourceObject, parent, worldPositionStays, hasPose, position, rotation, map);
                return sourceComponent is not null ? (Object)map[sourceComponent] : clone;
            }

            ScriptableObject sourceAsset = original as ScriptableObject;
            if (sourceAsset is not null)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                World.AwakeScriptableObject(copy);
                return copy;
            }

            return CloneOther(original);
        }

        // Materials, sprites and the like: through their copy constructor when they have one.
        private static Object CloneOther(Object original)
        {
            Type type = original.GetType();
            ConstructorInfo copyConstructor = type.GetConstructor(new Type[] { type });
            Object copy;
            if (copyConstructor != null)
            {
                copy = (Object)copyConstructor.Invoke(new object[] { original });
            }
            else
            {
                copy = original.MemberwiseCopy();
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                map[original] = copy;
                CopyFields(original, copy, map);
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation, Dictionary<Object, Object> map)
        {
            int sceneHandle = SceneRegistry.HandleForNewObject();
            GameObject root = CloneShell(source, sceneHandle, map);

            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                Component from = pair.Key as Component;
                if (from is null)
                {
                    continue;
                }
                Component to = (Component)pair.Value;
                if (from is Transform)
                {
                    Transform ft = (Transform)from;
                    Transform tt = (Transform)to;
                    tt.m_LocalPosition = ft.m_LocalPosition;
                    tt.m_LocalRotation = ft.m_LocalRotation;
                    tt.m_LocalScale = ft.m_LocalScale;
                }
                if (from is Behaviour)
                {
                    ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
                }
                CopyFields(from, to, map);
            }
            root.name = source.name + "(Clone)";

            Transform rootTransform = root.m_Transform;
            if (parent is not null)
            {
                rootTransform.m_Parent = parent;
                parent.m_Children.Add(rootTransform);
                if (hasPose)
                {
                    rootTransform.position = position;
                    rootTransform.rotation = rotation;
                }
                else if (worldPositionStays)
                {
                    Transform st = source.m_Transform;
                    rootTransform.position = st.position;
                    rootTransform.rotation = st.rotation;
                    Vector3 world = st.lossyScale;
                    Vector3 parentScale = parent.lossyScale;
                    rootTransform.m_LocalScale = new Vector3(
                        parentScale.x == 0f ? 0f : world.x / parentScale.x,
                        parentScale.y == 0f ? 0f : world.y / parentScale.y,
                        parentScale.z == 0f ? 0f : world.z / parentScale.z);
                }
            }
            else if (hasPose)
            {
                rootTransform.m_LocalPosition = position;
                rootTransform.localRotation = rotation;
            }

            if (root.activeInHierarchy)
            {
                World.ActivateTree(root);
            }
            return root;
        }

        // The objects and empty components of the copy, recorded in the map; no message is sent.
        private static GameObject CloneShell(GameObject source, int sceneHandle, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, sceneHandle);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                if (!c.m_Destroyed)
                {
                    map[c] = World.CreateComponent(go, c.GetType());
                }
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = CloneShell(child.gameObject, sceneHandle, map);
                childCopy.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        // ---- field copy ----

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            CopyFields(from, to, from.GetType(), map, 0);
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (s_CoreTypes.Contains(t))
                {
                    continue;
                }
                bool engineType = t.Assembly == s_EngineAssembly;
                foreach (FieldInfo field in t.GetFields(FieldFlags))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    bool byReference = field.IsDefined(typeof(SerializeReference), true);
                    bool serialized = engineType || field.IsPublic || byReference || field.IsDefined(typeof(SerializeField), true);
                    if (!serialized)
                    {
                        continue;
                    }
                    object copy;
                    if (TryCopy(field.GetValue(from), field.FieldType, byReference, map, depth, out copy))
                    {
                        field.SetValue(to, copy);
                    }
                }
            }
        }

        // Copies a value as the serializer would; false when the serializer would not keep it.
        private static bool TryCopy(object value, Type type, bool byReference, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = null;
            if (depth > MaxDepth)
            {
                return false;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object reference = value as Object;
                Object mapped;
                copy = reference is not null && map.TryGetValue(reference, out mapped) ? mapped : value;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                copy = value;
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer)
            {
                return false;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                if (type.GetArrayRank() != 1 || !IsSerializable(element))
                {
                    return false;
                }
                Array source = value as Array;
                Array array = Array.CreateInstance(element, source != null ? source.Length : 0);
                for (int i = 0; source != null && i < source.Length; i++)
                {
                    object item;
                    if (!TryCopy(source.GetValue(i), element, byReference, map, depth + 1, out item))
                    {
                        return false;
                    }
                    array.SetValue(item, i);
                }
                copy = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                if (!IsSerializable(element))
                {
                    return false;
                }
                IList list = (IList)Activator.CreateInstance(type);
                IList source = value as IList;
                if (source != null)
                {
                    foreach (object entry in source)
                    {
                        object item;
                        if (!TryCopy(entry, element, byReference, map, depth + 1, out item))
                        {
                            return false;
                        }
                        list.Add(item);
                    }
                }
                copy = list;
                return true;
            }
            if (byReference)
            {
                // [SerializeReference]: the object keeps its own type, and null stays null.
                if (value == null)
                {
                    return true;
                }
                Type actual = value.GetType();
                if (actual.IsPrimitive || actual == typeof(string))
                {
                    copy = value;
                    return true;
                }
                // Each occurrence gets its own new instance, so two [SerializeReference] fields
                // that shared one object hold separate copies in the clone; Unity keeps such
                // shared references within one host object.
                object instance = actual.IsValueType ? value : NewInstance(actual);
                CopyFields(value, instance, actual, map, depth + 1);
                copy = instance;
                return true;
            }
            if (!IsSerializable(type))
            {
                return false;
            }
            if (type.IsValueType)
            {
                object boxed = value ?? Activator.CreateInstance(type);
                if (type.Assembly != s_EngineAssembly)
                {
                    boxed = RuntimeHelpers.GetObjectValue(boxed);
                    CopyFields(value ?? boxed, boxed, type, map, depth + 1);
                }
                copy = boxed;
                return true;
            }
            object made = NewInstance(type);
            if (value != null)
            {
                CopyFields(value, made, type, map, depth + 1);
            }
            copy = made;
            return true;
        }

        // Whether the serializer keeps a field of this declared type.
        private static bool IsSerializable(Type type)
        {
            if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsPointer)
            {
                return false;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                return !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(element);
            }
            if (type.Assembly == s_EngineAssembly)
            {
                // The engine's own value types and data classes (vectors, colours, curves, events).
                return true;
            }
            // Plain game classes and structs marked [Serializable]; not the framework's own collections.
            return type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace != null && type.Namespace.StartsWith("System"));
        }

        private static object NewInstance(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor != null)
            {
                return constructor.Invoke(null);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
