// Stand-in for Unity's UnityEngine.Resources: Load returns the asset the host registered under that path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            // Only paths given to Register are found here, unlike Unity, which loads assets from
            // the project's Resources folders.
            if (path != null && s_Assets.TryGetValue(path, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            return null;
        }

        internal static void Register(string path, Object asset)
        {
            s_Assets[path] = asset;
        }

        internal static void Reset()
        {
            s_Assets.Clear();
        }
    }
}
