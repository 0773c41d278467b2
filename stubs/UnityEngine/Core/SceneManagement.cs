// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode, UnloadSceneOptions): scenes are built by the host's registered builders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public enum UnloadSceneOptions
    {
        None = 0,
        UnloadAllEmbeddedSceneObjects = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        private SceneRegistry.SceneData Data
        {
            get { return SceneRegistry.Get(m_Handle); }
        }

        public string name
        {
            get { return Data != null ? Data.Name : null; }
        }

        public bool isLoaded
        {
            get { return Data != null && Data.Valid && Data.Loaded; }
        }

        public bool IsValid()
        {
            return Data != null && Data.Valid;
        }

        public GameObject[] GetRootGameObjects()
        {
            if (!IsValid())
            {
                throw new ArgumentException("The scene is invalid.");
            }
            if (!isLoaded)
            {
                throw new ArgumentException("The scene is not loaded.");
            }
            return World.RootsOfScene(m_Handle).ToArray();
        }

        public bool Equals(Scene other)
        {
            return m_Handle == other.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && Equals((Scene)other);
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount
        {
            get { return SceneRegistry.SceneList.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            List<SceneRegistry.SceneData> list = SceneRegistry.SceneList;
            if (index < 0 || index >= list.Count)
            {
                throw new ArgumentException("The scene index is out of range.");
            }
            return new Scene(list[index].Handle);
        }

        /// <summary>
        /// Only the scene name is compared here, whereas Unity also accepts a scene path.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneRegistry.SceneData data in SceneRegistry.SceneList)
            {
                if (data.Name == name)
                {
                    return new Scene(data.Handle);
                }
            }
            return default(Scene);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneRegistry.ActiveHandle);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            SceneRegistry.RequestLoad(SceneRegistry.BuildIndexOf(sceneName), sceneName, mode, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            SceneRegistry.RequestLoad(sceneBuildIndex, "#" + sceneBuildIndex, mode, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            return SceneRegistry.RequestLoad(SceneRegistry.BuildIndexOf(sceneName), sceneName, mode, operation) ? operation : null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return SceneRegistry.RequestUnload(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return SceneRegistry.RequestUnload(scene);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            // The options argument is ignored here, so this behaves like the overload without it,
            // unlike Unity, which uses UnloadSceneOptions.UnloadAllEmbeddedSceneObjects to unload
            // the scene's embedded objects as well.
            return SceneRegistry.RequestUnload(scene);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null)
            {
                throw new ArgumentException("The GameObject is null.");
            }
            if (!scene.IsValid())
            {
                throw new ArgumentException("The scene is invalid.");
            }
            if (go.transform.parent != null)
            {
                throw new ArgumentException("Gameobject is not a root in a scene");
            }
            go.m_SceneHandle = scene.handle;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null)
            {
                return;
            }
            foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(scene, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
        }
    }
}
