// Stand-in for Unity's UnityEngine.ScriptableObject: a data object outside any scene, made by CreateInstance or Instantiate.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + (type != null ? type.Name : "null") + " couldn't be created because it is not a non-abstract ScriptableObject type.");
                return null;
            }
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            World.AwakeScriptableObject(instance);
            return instance;
        }
    }
}
