// Stand-in for the engine's scene loader: registered scene builders, the loaded scenes, and loads and unloads run at frame boundaries.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal static class SceneRegistry
    {
        // The scene "handle" of prefabs made by the host: outside every scene.
        public const int AssetHandle = -1;

        public const int DontDestroyOnLoadHandle = 1;

        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public bool Loaded;
            public bool Valid;
        }

        private sealed class LoadRequest
        {
            public SceneData Scene;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
            public Action<Scene> Builder;
        }

        private sealed class UnloadRequest
        {
            public SceneData Scene;
            public AsyncOperation Operation;
        }

        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static readonly List<SceneData> s_List = new List<SceneData>();
        private static readonly List<KeyValuePair<string, Action<Scene>>> s_Builders = new List<KeyValuePair<string, Action<Scene>>>();
        private static readonly List<LoadRequest> s_Loads = new List<LoadRequest>();
        private static readonly List<UnloadRequest> s_Unloads = new List<UnloadRequest>();
        private static int s_NextHandle = 2;
        private static int s_Active;
        private static int s_Building;

        // Set while Engine.CreatePrefab makes its object.
        internal static bool s_CreatingAsset;

        static SceneRegistry()
        {
            AddDontDestroyOnLoadScene();
        }

        private static void AddDontDestroyOnLoadScene()
        {
            SceneData data = new SceneData();
            data.Handle = DontDestroyOnLoadHandle;
            data.Name = "DontDestroyOnLoad";
            data.Loaded = true;
            data.Valid = true;
            s_Scenes[data.Handle] = data;
        }

        public static int BuildingHandle
        {
            get { return s_Building; }
        }

        public static int ActiveHandle
        {
            get { return s_Active; }
        }

        // The loaded scenes and those being loaded, in load order (not the DontDestroyOnLoad scene).
        public static List<SceneData> SceneList
        {
            get { return s_List; }
        }

        public static SceneData Get(int handle)
        {
            SceneData data;
            return handle != 0 && s_Scenes.TryGetValue(handle, out data) ? data : null;
        }

        public static void Register(string name, Action<Scene> builder)
        {
            s_Builders.Add(new KeyValuePair<string, Action<Scene>>(name, builder));
        }

        public static int BuildIndexOf(string name)
        {
            for (int i = 0; i < s_Builders.Count; i++)
            {
                if (s_Builders[i].Key == name)
                {
                    return i;
                }
            }
            return -1;
        }

        // The scene a new GameObject joins: the one being built, else the active one.
        public static int HandleForNewObject()
        {
            if (s_CreatingAsset)
            {
                return AssetHandle;
            }
            if (s_Building != 0)
            {
                return s_Building;
            }
            SceneData active = Get(s_Active);
            if (active != null && active.Valid)
            {
                return s_Active;
            }
            // Nothing loaded yet: an untitled scene, as the engine always has one.
            SceneData untitled = NewScene("");
            untitled.Loaded = true;
            s_Active = untitled.Handle;
            return s_Active;
        }

        private static SceneData NewScene(string name)
        {
            SceneData data = new SceneData();
            data.Handle = s_NextHandle++;
            data.Name = name;
            data.Valid = true;
            s_Scenes[data.Handle] = data;
            s_List.Add(data);
            return data;
        }

        public static bool RequestLoad(int buildIndex, string label, LoadSceneMode mode, AsyncOperation operation)
        {
            if (buildIndex < 0 || buildIndex >= s_Builders.Count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            LoadRequest request = new LoadRequest();
            request.Scene = NewScene(s_Builders[buildIndex].Key);
            request.Mode = mode;
            request.Operation = operation;
            request.Builder = s_Builders[buildIndex].Value;
            s_Loads.Add(request);
            return true;
        }

        // At the start of a frame: the loads asked for before it.
        public static void ProcessLoads()
        {
            foreach (LoadRequest request in s_Loads.ToArray())
            {
                if (!request.Scene.Valid)
                {
                    s_Loads.Remove(request);
                    continue;
                }
                if (request.Operation != null && !request.Operation.allowSceneActivation)
                {
                    // Waits, and holds back the loads queued after it, as the engine does.
                    break;
                }
                s_Loads.Remove(request);
                Load(request);
            }
        }

        private static void Load(LoadRequest request)
        {
            SceneData data = request.Scene;
            if (request.Mode == LoadSceneMode.Single)
            {
                foreach (SceneData other in s_List.ToArray())
                {
                    if (other != data && other.Loaded)
                    {
                        UnloadNow(other);
                    }
                }
            }

            s_Building = data.Handle;
            try
            {
                // A failing builder is the host's fault: its exception goes to the caller of Step.
                request.Builder(new Scene(data.Handle));
            }
            finally
            {
                s_Building = 0;
            }
            data.Loaded = true;

            SceneData active = Get(s_Active);
            if (request.Mode == LoadSceneMode.Single || active == null || !active.Valid)
            {
                s_Active = data.Handle;
            }
            foreach (GameObject root in World.RootsOfScene(data.Handle))
            {
                World.ActivateTree(root);
            }
            SceneManager.RaiseLoaded(new Scene(data.Handle), request.Mode);
            if (request.Operation != null)
            {
                request.Operation.Finish();
            }
        }

        private static void UnloadNow(SceneData data)
        {
            Drop(data);
            foreach (GameObject root in World.RootsOfScene(data.Handle))
            {
                World.DestroyNow(root);
            }
        }

        private static void Drop(SceneData data)
        {
            data.Valid = false;
            data.Loaded = false;
            s_List.Remove(data);
            if (s_Active == data.Handle)
            {
                s_Active = 0;
                foreach (SceneData other in s_List)
                {
                    if (other.Loaded)
                    {
                        s_Active = other.Handle;
                        break;
                    }
                }
            }
        }

        public static AsyncOperation RequestUnload(Scene scene)
        {
            SceneData data = Get(scene.handle);
            if (data == null || !data.Valid || data.Handle == DontDestroyOnLoadHandle)
            {
                return null;
            }
            if (s_List.Count <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + data.Name + " is not supported. Please use SceneManager.LoadScene() to switch to another scene.");
                return null;
            }
            s_Loads.RemoveAll(r => r.Scene == data);
            List<GameObject> roots = World.RootsOfScene(data.Handle);
            Drop(data);
            foreach (GameObject root in roots)
            {
                World.MarkForDestroy(root);
            }
            UnloadRequest request = new UnloadRequest();
            request.Scene = data;
            request.Operation = new AsyncOperation();
            s_Unloads.Add(request);
            return request.Operation;
        }

        // After the frame's destroys: the unloads asked for during it are complete.
        public static void FinishUnloads()
        {
            UnloadRequest[] batch = s_Unloads.ToArray();
            s_Unloads.Clear();
            foreach (UnloadRequest request in batch)
            {
                request.Operation.Finish();
            }
        }

        public static void Reset()
        {
            s_Scenes.Clear();
            s_List.Clear();
            s_Builders.Clear();
            s_Loads.Clear();
            s_Unloads.Clear();
            s_Active = 0;
            s_Building = 0;
            s_CreatingAsset = false;
            AddDontDestroyOnLoadScene();
            SceneManager.ClearHandlers();
        }
    }
}
