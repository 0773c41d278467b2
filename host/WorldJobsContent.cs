// The scene content of the world's sound and tools: the audio controller with the UI sounds, gamepad rumble, the console kill-count activity panel and the developer menu.
using System;
using System.Collections.Generic;
using MoonscarsUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The audio controller that the first scene holds and keeps through every load, the UI sound
    /// table, the player's hurt rumble, and what the root scene and the HUD scene hold for the
    /// world's tools: the gamepad vibration controller that the player's hurts and the animation
    /// events rumble through, the overlay of the console's kill-count activity, and the developer
    /// menu with its button prefab.
    /// </summary>
    internal static class WorldJobsContent
    {
        /// <summary>
        /// The sound system's object: made once, in the first scene, and kept from then on.
        /// </summary>
        public static void BuildAudio()
        {
            if (!SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                GameObject audio = new GameObject("AudioController", typeof(AudioController));
                Object.DontDestroyOnLoad(audio);
            }
        }

        /// <summary>Each UI sound by the name of its kind.</summary>
        public static AudioUIDictionarySO CreateAudioUIDictionary()
        {
            AudioUIDictionarySO dictionary = ScriptableObject.CreateInstance<AudioUIDictionarySO>();
            dictionary.name = "AudioUIDictionary";
            List<AudioUIDictionarySO.SoundInfo> infos = new List<AudioUIDictionarySO.SoundInfo>();
            foreach (AudioUIDictionarySO.ESoundType type in Enum.GetValues(typeof(AudioUIDictionarySO.ESoundType)))
            {
                if (type != AudioUIDictionarySO.ESoundType.None)
                {
                    infos.Add(new AudioUIDictionarySO.SoundInfo { Type = type, ID = "UI_" + type });
                }
            }
            Engine.SetField(dictionary, "_soundInfos", infos);
            return dictionary;
        }

        /// <summary>
        /// The rumble of the player's hurt, a short kick that fades out, which the player's hurt box
        /// plays on each hit it takes.
        /// </summary>
        public static void AddHurtVibration(AssetDatabaseSO database)
        {
            Engine.SetField(database.GamepadVibrations, "_playerHurt", new GamepadVibrationSO.VibrationCurve
            {
                Duration = 0.3f,
                CurveL = AnimationCurve.Linear(0f, 1f, 1f, 0f),
                Mirrored = true,
                CurveR = AnimationCurve.Linear(0f, 1f, 1f, 0f),
            });
            DamageReceiverPlayer hurtBox = database.PlayerPrefab.GetComponentInChildren<DamageReceiverPlayer>(true);
            Engine.SetField(hurtBox, "_runVibrationOnDamage", true);
        }

        public static void BuildRoot(Scene scene)
        {
            new GameObject("GamepadVibration", typeof(GamepadVibrationController));
        }

        public static void BuildScreenUI(ScreenUIController controller, Transform root)
        {
            if (Object.FindObjectOfType<PlayerInputNewUI>() == null)
            {
                new GameObject("UIInput", typeof(PlayerInputNewUI));
            }

            SceneKit.Set(controller, "_ps4ActivityPanel", BuildActivityPanel(root));
            BuildDeveloperMenu(root);
        }

        /// <summary>The kill counter, held switched off until an activity starts.</summary>
        private static PS4ActivityPanel BuildActivityPanel(Transform root)
        {
            GameObject panel = SceneKit.Ui("PS4ActivityPanel", root, 600f, 300f);
            panel.SetActive(false);
            TextMeshProUGUI label = SceneKit.Text("Label", panel.transform, 0f, 0f, "0/0");
            label.color = Color.white;
            SimpleShaker shaker = label.gameObject.AddComponent<SimpleShaker>();
            shaker.enabled = false;
            PS4ActivityPanel activity = panel.AddComponent<PS4ActivityPanel>();
            SceneKit.Set(activity, "_label", label);
            SceneKit.Set(activity, "_labelColorCompleted", Color.green);
            SceneKit.Set(activity, "_labelColorFailed", Color.red);
            SceneKit.Set(activity, "_labelColorProgress", Color.yellow);
            SceneKit.Set(activity, "_labelShaker", shaker);
            return activity;
        }

        /// <summary>
        /// The developer menu: its hidden view with the list that the buttons fill, the registry of
        /// developer actions, and the controller that the menu key opens and closes.
        /// </summary>
        private static void BuildDeveloperMenu(Transform root)
        {
            GameObject menu = SceneKit.Ui("DeveloperMenu", root, 0f, 0f);
            GameObject view = SceneKit.Ui("View", menu.transform, 0f, 0f);
            view.SetActive(false);
            UIView uiView = view.AddComponent<UIView>();
            RectTransform content = (RectTransform)SceneKit.Ui("Content", view.transform, 0f, 0f, typeof(UnityEngine.UI.VerticalLayoutGroup)).transform;

            menu.AddComponent<DeveloperMenuData>();
            DeveloperMenuController developerMenu = menu.AddComponent<DeveloperMenuController>();
            SceneKit.Set(developerMenu, "_view", uiView);
            SceneKit.Set(developerMenu, "_buttonPrefab", CreateDeveloperButtonPrefab());
            SceneKit.Set(developerMenu, "_contentParent", content);
        }

        private static DeveloperMenuButton CreateDeveloperButtonPrefab()
        {
            GameObject prefab = Engine.CreatePrefab("DeveloperMenuButton", typeof(RectTransform));
            ButtonExpanded button = SceneKit.Button("Button", prefab.transform, 0f, 0f, "Action");
            DeveloperMenuButton entry = prefab.AddComponent<DeveloperMenuButton>();
            SceneKit.Set(entry, "_selectable", button);
            SceneKit.Set(entry, "_label", button.GetComponentInChildren<TextMeshProUGUI>());
            SceneKit.Set(entry, "_button", button);
            return entry;
        }
    }
}
