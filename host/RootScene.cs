using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The world's root scene, loaded once a save is chosen: the scene controller with the default
    /// spawn point, the camera rig, and the world's services that the player and the HUD look up.
    /// The level itself lives in chunk scenes (none are registered yet).
    /// </summary>
    internal static class RootScene
    {
        /// <summary>Where a new save's player appears.</summary>
        public static readonly Vector3 DefaultSpawn = new Vector3(12f, 3f, 0f);

        public static void Build(Scene scene)
        {
            // The camera rig: the world camera that the controller moves and zooms, and the UI
            // camera that the HUD's canvas takes when it wakes.
            GameObject rig = new GameObject("CameraRig");
            rig.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = Child("Camera", rig.transform).AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5.4f;
            Camera cameraUI = Child("CameraUI", rig.transform).AddComponent<Camera>();
            AudioListener listener = rig.AddComponent<AudioListener>();
            CameraController cameraController = rig.AddComponent<CameraController>();
            cameraController.Camera = camera;
            cameraController.CameraUI = cameraUI;
            cameraController.AudioListener = listener;

            // The player's controls: the input source and the facade that forwards it to the player.
            HudContent.BuildRootMenuInput();
            GameObject input = new GameObject("PlayerInput", typeof(PlayerInputNewUniversal), typeof(InputPlatformSpecificController));
            SceneKit.Set(input.GetComponent<InputPlatformSpecificController>(), "_inputNewUniversal", input.GetComponent<PlayerInputNewUniversal>());
            PlayerInputFacade facade = input.AddComponent<PlayerInputFacade>();
            SceneKit.Set(facade, "_inputs", new PlayerInputBase[] { input.GetComponent<PlayerInputNewUniversal>() });

            new GameObject("UnitsHandler", typeof(UnitsHandler));
            new GameObject("TutorialController", typeof(TutorialController));
            StoryContent.BuildRoot(scene);
            HudContent.BuildRoot(scene);
            new GameObject("PlayStationActivityManager", typeof(PlayStationActivityManager));
            WorldJobsContent.BuildRoot(scene);

            GameObject spawn = new GameObject("PlayerDefaultSpawn");
            spawn.transform.position = DefaultSpawn;
            GameObject controller = new GameObject("SceneController");
            SceneController sceneController = controller.AddComponent<SceneController>();
            SceneKit.Set(sceneController, "_playerDefaultSpawnPos", spawn.transform);
            SceneKit.Set(sceneController, "_flagsRequiredForMoonhunger", new string[0]);
            SceneKit.Set(sceneController, "_hubCloningRoomDoorsID", new string[0]);
            JobsPlayerContent.BuildRoot(scene);
            CombatContent.BuildRoot(scene);
        }

        private static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
