// Stand-in host-facing control of the engine: reset the world, register scenes, resources and prefabs, run frames, press keys, set serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        private const float DefaultFrameDelta = 1f / 60f;

        private static readonly HashSet<string> s_HeldKeys = new HashSet<string>();
        private static readonly List<string> s_TapReleases = new List<string>();
        private static float s_FrameDelta = DefaultFrameDelta;
        private static bool s_InFrame;
        private static bool s_QuitBroadcastDue;

        // Raised by Reset after every object is gone, for each area to clear its own static state.
        internal static event Action Resetting;

        // Set by Application.Quit: the host stops its loop.
        public static bool QuitRequested { get; private set; }

        // The time each frame adds (1/60 s unless set).
        public static float FrameDelta
        {
            get { return s_FrameDelta; }
            set
            {
                if (value <= 0f)
                {
                    throw new ArgumentOutOfRangeException("value", "The frame delta must be positive.");
                }
                s_FrameDelta = value;
            }
        }

        // ---- world ----

        public static void Reset()
        {
            if (s_InFrame)
            {
                throw new InvalidOperationException("Engine.Reset cannot run inside a frame.");
            }
            Messages.s_Quiet = true;
            try
            {
                CoroutineRunner.Reset();
                World.DestroyAll();
                CoroutineRunner.Reset();
            }
            finally
            {
                Messages.s_Quiet = false;
            }
            SceneRegistry.Reset();
            Resources.Reset();
            Time.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            s_HeldKeys.Clear();
            s_TapReleases.Clear();
            s_FrameDelta = DefaultFrameDelta;
            QuitRequested = false;
            s_QuitBroadcastDue = false;

            Action handlers = Resetting;
            if (handlers != null)
            {
                handlers();
            }
        }

        public static void RegisterScene(string name, Action<Scene> builder)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }
            SceneRegistry.Register(name, builder);
        }

        public static void RegisterResource(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        // A prefab: a GameObject outside every scene that never runs; Instantiate makes live copies.
        // Children parented under it and components added to it belong to the prefab too.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            SceneRegistry.s_CreatingAsset = true;
            try
            {
                return new GameObject(name, components);
            }
            finally
            {
                SceneRegistry.s_CreatingAsset = false;
            }
        }

        // ---- frames ----

        public static void Step()
        {
            Step(1);
        }

        public static void Step(int frames)
        {
            if (s_InFrame)
            {
                throw new InvalidOperationException("Engine.Step cannot run inside a frame.");
            }
            for (int i = 0; i < frames; i++)
            {
                s_InFrame = true;
                try
                {
                    RunFrame();
                }
                finally
                {
                    s_InFrame = false;
                    Time.s_InFixedStep = false;
                }
            }
        }

        private static void RunFrame()
        {
            // Time always advances by the fixed FrameDelta each frame, 1/60 s unless set, unlike
            // Unity, which measures the real time between frames.
            Time.BeginFrame(s_FrameDelta);
            SceneRegistry.ProcessLoads();

            while (Time.NextFixedStep())
            {
                Time.s_InFixedStep = true;
                World.RunPendingStarts();
                World.CallPhase("FixedUpdate");
                try
                {
                    Physics2D.StandInStep(Time.fixedDeltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                CoroutineRunner.RunFixedPhase();
                Time.s_InFixedStep = false;
            }

            World.RunPendingStarts();
            World.CallPhase("Update");
            CoroutineRunner.RunInvokes();
            World.RunDelayedDestroys();
            CoroutineRunner.RunFramePhase();

            World.RunPendingStarts();
            World.CallPhase("LateUpdate");
            CoroutineRunner.RunEndOfFramePhase();

            World.ProcessPendingDestroys();
            SceneRegistry.FinishUnloads();

            if (s_QuitBroadcastDue)
            {
                s_QuitBroadcastDue = false;
                World.Broadcast("OnApplicationQuit");
                PlayerPrefs.SaveIfUsed();
            }

            UnityEngine.InputSystem.InputSystem.StandInEndFrame();
            foreach (string key in s_TapReleases.ToArray())
            {
                Release(key);
            }
            s_TapReleases.Clear();
        }

        internal static void RequestQuit()
        {
            if (!QuitRequested)
            {
                QuitRequested = true;
                s_QuitBroadcastDue = true;
            }
        }

        // ---- keys ----

        public static void Press(string key)
        {
            key = Normalize(key);
            if (s_HeldKeys.Add(key))
            {
                UnityEngine.InputSystem.InputSystem.StandInKey(key, true);
            }
        }

        public static void Release(string key)
        {
            key = Normalize(key);
            s_TapReleases.Remove(key);
            if (s_HeldKeys.Remove(key))
            {
                UnityEngine.InputSystem.InputSystem.StandInKey(key, false);
            }
        }

        // Pressed now, released after the next frame.
        public static void Tap(string key)
        {
            Press(key);
            key = Normalize(key);
            if (!s_TapReleases.Contains(key))
            {
                s_TapReleases.Add(key);
            }
        }

        public static bool IsKeyHeld(string key)
        {
            return s_HeldKeys.Contains(Normalize(key));
        }

        private static string Normalize(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("A key name is required.", "key");
            }
            return key.Trim().ToLowerInvariant();
        }

        // ---- serialized fields ----

        // Sets a field the engine's serializer would set (public or [SerializeField]), searching base classes.
        public static void SetField(object target, string fieldName, object value)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            FieldInfo field = FindField(target.GetType(), fieldName);
            if (field == null)
            {
                throw new ArgumentException("No serialized field '" + fieldName + "' on " + target.GetType().FullName + ".");
            }
            field.SetValue(target, Convert(value, field.FieldType, fieldName));
        }

        private static FieldInfo FindField(Type type, string fieldName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            string backing = "<" + fieldName + ">k__BackingField";
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.Name != fieldName && field.Name != backing)
                    {
                        continue;
                    }
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        return null;
                    }
                    bool serialized = field.IsPublic
                        || field.IsDefined(typeof(SerializeField), true)
                        || field.IsDefined(typeof(SerializeReference), true)
                        || t.Assembly == typeof(Object).Assembly;
                    return serialized ? field : null;
                }
            }
            return null;
        }

        private static object Convert(object value, Type type, string fieldName)
        {
            if (value == null)
            {
                if (type.IsValueType)
                {
                    return Activator.CreateInstance(type);
                }
                return null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                if (value is string)
                {
                    return Enum.Parse(type, (string)value);
                }
                return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type.IsArray && value is IEnumerable && !(value is string))
            {
                Type element = type.GetElementType();
                List<object> items = new List<object>();
                foreach (object item in (IEnumerable)value)
                {
                    items.Add(Convert(item, element, fieldName));
                }
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable && !(value is string))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IEnumerable)value)
                {
                    list.Add(Convert(item, element, fieldName));
                }
                return list;
            }
            foreach (MethodInfo op in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if ((op.Name == "op_Implicit" || op.Name == "op_Explicit") && op.ReturnType == type)
                {
                    ParameterInfo[] ps = op.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        return op.Invoke(null, new object[] { value });
                    }
                }
            }
            foreach (MethodInfo op in value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if ((op.Name == "op_Implicit" || op.Name == "op_Explicit") && op.ReturnType == type)
                {
                    ParameterInfo[] ps = op.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        return op.Invoke(null, new object[] { value });
                    }
                }
            }
            if (value is IConvertible && (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)))
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            throw new ArgumentException("Field '" + fieldName + "' of type " + type.FullName + " cannot take a " + value.GetType().FullName + ".");
        }
    }
}
