using MoonscarsUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The HUD scene that the scene controller loads beside the world each time the player spawns:
    /// the screen UI controller on its canvas, with the panels that it hides when it wakes. The
    /// panels are saved inactive, as the scene holds them, so they wake only when first shown.
    /// </summary>
    internal static class ScreenUIScene
    {
        public const string Name = "ScreenUI";

        public static void Build(Scene scene)
        {
            GameObject eventSystem = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

            GameObject root = SceneKit.Ui("ScreenUI", null, 0f, 0f);
            Canvas canvas = root.AddComponent<Canvas>();
            root.AddComponent<CanvasGroup>();
            GraphicRaycaster raycaster = root.AddComponent<GraphicRaycaster>();
            ScreenUIController controller = root.AddComponent<ScreenUIController>();
            SceneKit.Set(controller, "_canvas", canvas);
            SceneKit.Set(controller, "_graphicRaycaster", raycaster);
            SceneKit.Set(controller, "_eventSystem", eventSystem.GetComponent<EventSystem>());
            SceneKit.Set(controller, "_canvasGroup", root.GetComponent<CanvasGroup>());

            SceneKit.Set(controller, "_characterScreenController", Panel<CharacterMenuController>("CharacterMenu", root.transform));
            SceneKit.Set(controller, "_newItemPanel", Panel<NewItemPanel>("NewItemPanel", root.transform));
            SceneKit.Set(controller, "_braveryBonusPickPanel", Panel<BraveryBonusPickPanel>("BraveryBonusPickPanel", root.transform));
            SceneKit.Set(controller, "_savePointPanel", Panel<SavePointPanel>("SavePointPanel", root.transform));
            SceneKit.Set(controller, "_braveryStatus", BuildBraveryStatus(root.transform));
            JobsPlayerContent.BuildScreenUI(controller, root.transform);
            WorldJobsContent.BuildScreenUI(controller, root.transform);
            StoryContent.BuildScreenUI(controller, root.transform);
            HudContent.BuildScreenUI(controller, root.transform);
            ItemsContent.BuildScreenUI(controller, root.transform);
        }

        /// <summary>
        /// A panel that the scene holds switched off: its parts are not built until it is shown.
        /// </summary>
        private static T Panel<T>(string name, Transform parent) where T : Component
        {
            GameObject panel = SceneKit.Ui(name, parent, 0f, 0f);
            panel.SetActive(false);
            return panel.AddComponent<T>();
        }

        /// <summary>
        /// The bravery bar with its three bonus slots, shown once the bravery system is unlocked.
        /// </summary>
        private static BraveryStatus BuildBraveryStatus(Transform parent)
        {
            GameObject panel = SceneKit.Ui("BraveryStatus", parent, -600f, 300f);
            panel.SetActive(false);
            Image bar = SceneKit.Ui("Bar", panel.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            Image[] icons = new Image[3];
            Image[] frames = new Image[3];
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i] = SceneKit.Ui("Bonus" + i, panel.transform, i * 40f, -40f, typeof(Image)).GetComponent<Image>();
                frames[i] = SceneKit.Ui("Frame", icons[i].transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            }
            GameObject highlight = SceneKit.Ui("Highlight", panel.transform, 0f, 0f);
            GameObject highlightOnce = SceneKit.Ui("HighlightOnce", panel.transform, 0f, 0f);
            GameObject hint = SceneKit.Ui("FirstTimeHint", panel.transform, 0f, -80f);
            hint.SetActive(false);

            BraveryStatus status = panel.AddComponent<BraveryStatus>();
            SceneKit.Set(status, "_braveryBar", bar);
            SceneKit.Set(status, "_braveryBonusImages", icons);
            SceneKit.Set(status, "_braveryBonusFrames", frames);
            SceneKit.Set(status, "_highlight", highlight);
            SceneKit.Set(status, "_highlightOnce", highlightOnce);
            SceneKit.Set(status, "_firstTimeHint", hint);
            return status;
        }
    }
}
