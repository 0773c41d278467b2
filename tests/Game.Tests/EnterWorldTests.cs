using System.Collections.Generic;
using MoonscarsUI;
using SaveSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J08: entering the world from the program's start. The root scene spawns the player, the
    /// camera jumps to it and the HUD scene loads beside the world.
    /// </summary>
    public class EnterWorldTests : MenuWorld
    {
        private readonly List<string> _errors = new List<string>();

        public EnterWorldTests()
        {
            Application.logMessageReceived += (message, stackTrace, type) =>
            {
                if (type == LogType.Exception || type == LogType.Error)
                {
                    _errors.Add(message);
                }
            };
        }

        /// <summary>
        /// Runs frames one at a time until the root scene has spawned its player: the frame it
        /// appears in, before any physics step has moved it.
        /// </summary>
        private static PlayerController StepUntilPlayerSpawns()
        {
            for (int frame = 0; frame < 60; frame++)
            {
                Engine.Step();
                PlayerController player = Find<PlayerController>();
                if (player != null)
                {
                    return player;
                }
            }
            return null;
        }

        /// <summary>
        /// Where the player is, give or take the fall of the physics step that its first frame
        /// already ran (there is no level under it yet).
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < Tolerance, "Expected " + expected + ", got " + actual);
        }

        private const float Tolerance = 0.05f;

        /// <summary>
        /// The camera is on the player: above it by the camera settings' height, at the same x.
        /// </summary>
        private static void AssertCameraOn(PlayerController player)
        {
            Vector3 camera = CameraController.Instance.transform.position;
            Vector3 expected = player.transform.position + new Vector3(0f, AssetDatabaseSO.Instance.CameraSettings.AddHeight, 0f);
            Assert.True(Vector2.Distance(expected, camera) < Tolerance, "Expected the camera at " + expected + ", got " + camera);
        }

        private static void AssertHudLoaded()
        {
            Assert.True(SceneManager.GetSceneByName("ScreenUI").isLoaded);
            ScreenUIController hud = Find<ScreenUIController>();
            Assert.NotNull(hud);
            Assert.Same(hud, ScreenUIController.Instance);
        }

        [Fact]
        public void J08_EnterGameSpawnsPlayerAtSpawnAndLoadsHud()
        {
            // A new game in the first slot.
            StartInMainMenu("enter", "enter");
            Engine.Tap("enter");
            PlayerController player = StepUntilPlayerSpawns();

            Assert.Equal("RootScene", ActiveScene);
            Assert.NotNull(player);
            Assert.Same(player, SceneController.Instance.Player);
            Vector3 spawn = GameObject.Find("PlayerDefaultSpawn").transform.position;
            AssertNear(new Vector3(spawn.x, spawn.y, -1f), player.transform.position);
            AssertCameraOn(player);

            Engine.Step(2);
            AssertHudLoaded();
            Assert.Single(Object.FindObjectsOfType<PlayerController>());
            Assert.Empty(_errors);
        }

        [Fact]
        public void J08_SavedPositionSpawnsPlayerThereWithItsShading()
        {
            StartInMainMenu("enter", "enter");
            Type("enter");
            PlayerInstanceData saved = SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
            saved.Position = new Vector2(40f, -6f);
            saved.ShadingType = ShadingSettingsSO.EShadingChoice.Depths;
            // An item that the item list no longer holds is passed over when the save is loaded.
            SavesHandler.ActiveSave.PlayerData.InventoryRepresentation.ItemsOwningGUIDs.Add("dropped-item", 1);
            SavesHandler.Save(SavesHandler.ActiveSave);

            // The next start continues that save.
            Restart();
            StartInMainMenu("enter");
            Engine.Tap("enter");
            PlayerController player = StepUntilPlayerSpawns();

            Assert.NotNull(player);
            AssertNear(new Vector3(40f, -6f, -1f), player.transform.position);
            AssertCameraOn(player);
            Assert.Equal(AssetDatabaseSO.Instance.SceneShadingSettings.DepthsCameraBackgroundColor, CameraController.Instance.Camera.backgroundColor);

            Engine.Step(2);
            AssertHudLoaded();
            Assert.Empty(_errors);
        }
    }
}
