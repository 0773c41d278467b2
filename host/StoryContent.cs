using System;
using System.Collections.Generic;
using MoonscarsDialogue;
using MoonscarsUI;
using ScriptedEvents;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the story needs from the scenes: the runners of event trees, dialogues and cutscenes in
    /// the root scene with the dialogue line view prefab, the tutorial popups and the hold-to-skip
    /// input on the HUD, the player's dialogue anchor, and the cutscene scenes themselves.
    /// </summary>
    public static class StoryContent
    {
        /// <summary>
        /// The cutscene scenes in the cutscene manager's order (Constants.ECutscenes names index 1
        /// as the outro).
        /// </summary>
        public static readonly string[] CutsceneScenes = { "CutsceneIntro", "CutsceneOutro" };

        /// <summary>How long submit is held to skip a cutscene.</summary>
        public const float SkipHoldDuration = 1f;

        public static void RegisterScenes()
        {
            foreach (string name in CutsceneScenes)
            {
                Engine.RegisterScene(name, BuildCutscene);
            }
        }

        /// <summary>
        /// The asset database's dialogue sounds: the line-skip sound and a grunt for each speaker.
        /// </summary>
        public static void AddAssets(AssetDatabaseSO database)
        {
            database.DialogueSkipLineAudioId = "UI_DialogueSkipLine";
            DialogueGruntsSO grunts = ScriptableObject.CreateInstance<DialogueGruntsSO>();
            grunts.name = "DialogueGrunts";
            List<DialogueGruntsSO.GruntTypeIdPair> pairs = new List<DialogueGruntsSO.GruntTypeIdPair>();
            foreach (DialogueGruntsSO.EGruntType type in Enum.GetValues(typeof(DialogueGruntsSO.EGruntType)))
            {
                if (type != DialogueGruntsSO.EGruntType.None)
                {
                    pairs.Add(new DialogueGruntsSO.GruntTypeIdPair { GruntType = type, AudioID = "Grunt_" + type });
                }
            }
            Engine.SetField(grunts, "_gruntInfos", pairs);
            database.DialogueGrunts = grunts;
        }

        /// <summary>
        /// The root scene's story services: the event tree runner, the dialogue runner with its line
        /// view prefab, and the cutscene manager with the cutscene scene names.
        /// </summary>
        public static void BuildRoot(Scene scene)
        {
            new GameObject("EventTreeFacade", typeof(EventTreeFacade));

            DialogueController dialogue = new GameObject("DialogueController").AddComponent<DialogueController>();
            SceneKit.Set(dialogue, "_dialoguePrefab", CreateDialogueViewPrefab());

            CutsceneManager cutscenes = new GameObject("CutsceneManager").AddComponent<CutsceneManager>();
            SceneKit.Set(cutscenes, "_cutsceneSceneNames", (string[])CutsceneScenes.Clone());
        }

        /// <summary>
        /// The HUD's part: the menu input that closes dialogue lines, the hold input that skips
        /// cutscenes, and the tutorial popups.
        /// </summary>
        public static void BuildScreenUI(ScreenUIController controller, Transform root)
        {
            if (UnityEngine.Object.FindObjectOfType<PlayerInputNewUI>() == null)
            {
                new GameObject("UIInput", typeof(PlayerInputNewUI));
            }
            if (UnityEngine.Object.FindObjectOfType<InputButtonHoldController>() == null)
            {
                new GameObject("InputButtonHold", typeof(InputButtonHoldController));
            }

            GameObject tutorials = SceneKit.Ui("Tutorials", root, 0f, 0f);
            TutorialUIController tutorialUI = tutorials.AddComponent<TutorialUIController>();
            SceneKit.Set(tutorialUI, "_popupBurst", MainMenuScene.BuildPopup("PopupBurst", tutorials.transform, "Burst", "Use the burst to break the wall."));
            SceneKit.Set(tutorialUI, "_popupSpellLearned", MainMenuScene.BuildPopup("PopupSpellLearned", tutorials.transform, "Spell learned", "The spell is equipped."));
            SceneKit.Set(tutorialUI, "_popupFirstSacrifice", MainMenuScene.BuildPopup("PopupFirstSacrifice", tutorials.transform, "Sacrifice", "Sacrifice your clone?"));
            SceneKit.Set(tutorialUI, "_popupInventory", MainMenuScene.BuildPopup("PopupInventory", tutorials.transform, "Inventory", "Open the inventory."));
            SceneKit.Set(tutorialUI, "_popupSavePoint", MainMenuScene.BuildPopup("PopupSavePoint", tutorials.transform, "Save point", "Hold use to rest."));
            SceneKit.Set(tutorialUI, "_popupGraves", MainMenuScene.BuildPopup("PopupGraves", tutorials.transform, "Graves", "Your currency waits at your grave."));
            SceneKit.Set(tutorialUI, "_popupMoonhunger", MainMenuScene.BuildPopup("PopupMoonhunger", tutorials.transform, "Moonhunger", "The moon hungers."));
            SceneKit.Set(tutorialUI, "_popupSpiteMoonThreat", MainMenuScene.BuildPopup("PopupSpiteMoonThreat", tutorials.transform, "Spite moon", "The spite moon threatens."));
            SceneKit.Set(tutorialUI, "_indexedPopups", new GenericPopupWindow[]
            {
                MainMenuScene.BuildPopup("PopupIndexed0", tutorials.transform, "Hint", "A hint."),
            });
            SceneKit.Set(controller, "_tutorialUIController", tutorialUI);
        }

        /// <summary>
        /// The point above the player's head where its dialogue lines appear.
        /// </summary>
        public static void AddDialogueAnchor(GameObject player, UnitController controller)
        {
            GameObject anchor = new GameObject("DialoguePosition");
            anchor.transform.SetParent(player.transform, false);
            anchor.transform.localPosition = new Vector3(0f, 2.2f, 0f);
            Engine.SetField(controller, "_dialoguePositionTransform", anchor.transform);
        }

        /// <summary>
        /// A line view: the spoken text and the speaker's name in a vertical layout.
        /// </summary>
        private static DialogueView CreateDialogueViewPrefab()
        {
            GameObject prefab = Engine.CreatePrefab("DialogueView", typeof(RectTransform));
            VerticalLayoutGroup layout = prefab.AddComponent<VerticalLayoutGroup>();
            layout.enabled = false;
            TextMeshProUGUI name = SceneKit.Text("Name", prefab.transform, 0f, 20f, "");
            TextMeshProUGUI text = SceneKit.Text("Text", prefab.transform, 0f, 0f, "");
            DialogueView view = prefab.AddComponent<DialogueView>();
            SceneKit.Set(view, "_dialogueText", text);
            SceneKit.Set(view, "_nameText", name);
            SceneKit.Set(view, "_verticalLayout", layout);
            return view;
        }

        /// <summary>
        /// A cutscene scene: the timeline's director (there is no timeline art, so it plays until it
        /// is stopped) and the skip sign whose fill follows the hold.
        /// </summary>
        private static void BuildCutscene(Scene scene)
        {
            GameObject root = new GameObject("Cutscene");
            PlayableDirector director = root.AddComponent<PlayableDirector>();

            GameObject canvas = SceneKit.Ui("SkipCanvas", root.transform, 0f, 0f, typeof(Canvas), typeof(CanvasGroup));
            Image fill = SceneKit.Ui("SkipFill", canvas.transform, 500f, -300f, typeof(Image)).GetComponent<Image>();
            fill.type = Image.Type.Filled;
            SceneKit.Text("SkipLabel", canvas.transform, 400f, -300f, "Hold to skip");

            CutsceneController controller = root.AddComponent<CutsceneController>();
            SceneKit.Set(controller, "_director", director);
            SceneKit.Set(controller, "_skipFillImage", fill);
            SceneKit.Set(controller, "_skipCanvasGroup", canvas.GetComponent<CanvasGroup>());
            SceneKit.Set(controller, "_skipFadeCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f));
            SceneKit.Set(controller, "_skipFadeDuration", 2f);
            SceneKit.Set(controller, "_skipHoldDuration", SkipHoldDuration);
        }
    }
}
