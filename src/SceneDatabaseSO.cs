/*
 * Lists scenes with a functional scene name, flags and bounds. GetSceneInfo returns the first
 * entry whose SceneName matches, or null; AddScene appends without checking for an existing name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SceneDatabase", menuName = "Global SO/Scene Database")]
public class SceneDatabaseSO : ScriptableObject
{
    [System.Serializable]
    public class SceneInfo
    {
        public string SceneName;
        public string SceneNameFunctional;
        public bool IsCollision;
        public bool IsToForceReload;
        public SceneBounds SceneBounds;

        public bool DontLoadOnSwitch;

        /// <summary>
        /// Always false here, so no scene is filtered by platform.
        /// </summary>
        public bool GetShouldBeIgnoredOnThisPlatform()
        {
            return false;
        }
    }

    [SerializeField] private List<SceneInfo> _sceneList;

    /// <summary>
    /// The array is a copy, but SceneInfo is a class, so its elements are the stored objects and
    /// edits to them persist.
    /// </summary>
    public SceneInfo[] SceneList { get { return _sceneList.ToArray(); } }

    public SceneInfo GetSceneInfo(string sceneName)
    {
        for (int i = 0; i < _sceneList.Count; i++)
        {
            if (_sceneList[i].SceneName == sceneName)
            {
                return _sceneList[i];
            }
        }
        return null;
    }

    public void AddScene(string sceneName, string functionalSceneName, SceneBounds sceneBounds)
    {
        // The three flags are left false for scenes added this way.
        SceneInfo sceneInfo = new SceneInfo()
        {
            SceneName = sceneName,
            SceneNameFunctional = functionalSceneName,
            SceneBounds = sceneBounds
        };
        _sceneList.Add(sceneInfo);

        SetDirty();
    }

    public void SetDirty()
    {
    }
}
