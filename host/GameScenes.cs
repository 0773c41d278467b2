using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The scenes that the code loads, in build order, the "AssetDatabase" resource and the fonts
    /// that the language data names. Each builder creates what the scene file holds for the code:
    /// the objects, their components and the serialized references between them.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>Build index 0, the scene the engine loads first.</summary>
        public const string TitleScreen = "TitleScreen";
        public const string MainMenu = "MainMenu";
        public const string RootScene = "RootScene";

        public static void RegisterAll()
        {
            Engine.RegisterResource("AssetDatabase", GameAssets.Create());
            GameAssets.RegisterFonts();
            Engine.RegisterScene(TitleScreen, BuildTitleScreen);
            Engine.RegisterScene(MainMenu, new MainMenuScene().Build);
            Engine.RegisterScene(RootScene, Host.RootScene.Build);
            Engine.RegisterScene(ScreenUIScene.Name, ScreenUIScene.Build);
            StoryContent.RegisterScenes();
        }

        /// <summary>
        /// The title screen: the saved options are applied, the PlayStation pad filter persists
        /// from here on, and the home screen waits for a submit press.
        /// </summary>
        private static void BuildTitleScreen(Scene scene)
        {
            WorldJobsContent.BuildAudio();
            new GameObject("OptionsLoader",
                typeof(OptionsLoaderAudio),
                typeof(OptionsLoaderFramerateCap),
                typeof(OptionsLoaderVsync),
                typeof(OptionsLoaderLanguage));

            new GameObject("InputDualShockDisabler", typeof(InputDualShockDisabler));

            new GameObject("UIInput", typeof(PlayerInputNewUI));

            GameObject canvas = SceneKit.Ui("Canvas", null, 0f, 0f, typeof(Canvas));
            GameObject home = SceneKit.Ui("HomeScreen", canvas.transform, 0f, 0f);
            GameObject visuals = SceneKit.Ui("Visuals", home.transform, 0f, 0f);
            SceneKit.Text("PressStart", visuals.transform, 0f, -100f, "Press enter");
            visuals.SetActive(false);
            home.AddComponent<HomeScreen>();
            SceneKit.Set(home.GetComponent<HomeScreen>(), "_visualsFadeIn", visuals);
        }
    }
}
