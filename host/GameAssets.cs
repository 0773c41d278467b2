using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The "AssetDatabase" resource with the databases and settings that the start and the menus
    /// read: the key prompts (with the input action references of the player's controls), the save
    /// points named by a new save, the gamepad vibration settings, the key-name label prefab and
    /// the cloning system settings that a new save starts from.
    /// </summary>
    public static class GameAssets
    {
        /// <summary>
        /// The controls that the options' controls page lists, each with the player action that it
        /// rebinds (the same action in each platform's map).
        /// </summary>
        public static readonly KeyValuePair<KeysUISO.EKey, string>[] Controls =
        {
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.jump, "Jump"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.dash, "Dash"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.atk1, "Attack1"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.atk2, "Attack2"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.spell1, "Spell1"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.spell2, "Spell2"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.heal, "Heal"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.parry, "Parry"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.useUpDpad, "Action"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.inventory, "Inventory"),
            new KeyValuePair<KeysUISO.EKey, string>(KeysUISO.EKey.map, "Map"),
        };

        private const string KeyboardMap = "PlayerActionsKeyboard";
        private const string XboxMap = "PlayerActionsGamepadXBOX";
        private const string SwitchMap = "PlayerActionsGamepadSwitch";
        private const string PsMap = "PlayerActionsGamepadPS4";

        /// <summary>
        /// The text fonts that the language data names for each language (its "LOC_FONT" term), as
        /// resources loaded by that name.
        /// </summary>
        public static readonly string[] Fonts = { "Fonts/Latin SDF", "Fonts/Cyrillic SDF", "Fonts/Japanese SDF", "Fonts/Chinese SDF" };

        public static void RegisterFonts()
        {
            foreach (string font in Fonts)
            {
                TMP_FontAsset asset = ScriptableObject.CreateInstance<TMP_FontAsset>();
                asset.name = font;
                Engine.RegisterResource(font, asset);
            }
        }

        public static AssetDatabaseSO Create()
        {
            AssetDatabaseSO database = ScriptableObject.CreateInstance<AssetDatabaseSO>();
            database.name = "AssetDatabase";
            database.KeysUI = CreateKeysUI();
            database.KeyHintNameText = CreateKeyHintNameText();
            database.SavePointsDatabase = CreateSavePoints();
            database.GamepadVibrations = CreateGamepadVibrations();
            database.CloningSystemSettings = ScriptableObject.CreateInstance<CloningSystemSettingSO>();
            return database;
        }

        /// <summary>
        /// The key prompts. The action references point into the player actions asset, as the
        /// asset's references do into the input actions file; the game finds the same actions by
        /// id in its live copy.
        /// </summary>
        private static KeysUISO CreateKeysUI()
        {
            InputActionAsset actions = new PlayerActionsAsset().asset;
            KeysUISO keys = ScriptableObject.CreateInstance<KeysUISO>();
            keys.name = "Keys UI";

            List<KeysUISO.KeyInfo> infos = new List<KeysUISO.KeyInfo>();
            foreach (KeyValuePair<KeysUISO.EKey, string> control in Controls)
            {
                string key = control.Key.ToString();
                infos.Add(new KeysUISO.KeyInfo
                {
                    Key = control.Key,
                    SpriteXbox = SceneKit.Placeholder(key + "_xbox"),
                    SpritePC = SceneKit.Placeholder(key + "_pc"),
                    SpriteSwitch = SceneKit.Placeholder(key + "_switch"),
                    SpritePS4 = SceneKit.Placeholder(key + "_ps"),
                    ActionReferenceKeyboard = InputActionReference.Create(actions.FindAction(KeyboardMap + "/" + control.Value, true)),
                    ActionReferenceXbox = InputActionReference.Create(actions.FindAction(XboxMap + "/" + control.Value, true)),
                    ActionReferenceSwitch = InputActionReference.Create(actions.FindAction(SwitchMap + "/" + control.Value, true)),
                    ActionReferencePS = InputActionReference.Create(actions.FindAction(PsMap + "/" + control.Value, true)),
                });
            }
            Engine.SetField(keys, "_keyInfos", infos);

            List<KeysUISO.SpriteAssetInfo> spriteAssets = new List<KeysUISO.SpriteAssetInfo>();
            foreach (Constants.EPlatform platform in new[] { Constants.EPlatform.PC, Constants.EPlatform.xBox, Constants.EPlatform.Switch, Constants.EPlatform.PS4 })
            {
                TMP_SpriteAsset spriteAsset = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
                spriteAsset.name = "KeySprites_" + platform;
                spriteAssets.Add(new KeysUISO.SpriteAssetInfo { Platform = platform, SpriteAsset = spriteAsset });
            }
            Engine.SetField(keys, "_spriteAssetInfos", spriteAssets.ToArray());
            Engine.SetField(keys, "_keyboardEmpty", SceneKit.Placeholder("keyboard_empty"));

            // Gamepad controls are drawn as button icons; keyboard keys as their name on a blank keycap.
            List<KeysUISO.KeyNameSprite> overrides = new List<KeysUISO.KeyNameSprite>();
            foreach (string map in new[] { XboxMap, SwitchMap, PsMap })
            {
                foreach (InputAction action in actions.FindActionMap(map, true).actions)
                {
                    foreach (InputBinding binding in action.bindings)
                    {
                        if (binding.isComposite || string.IsNullOrEmpty(binding.path) || overrides.Exists(o => o.Name == binding.path))
                        {
                            continue;
                        }
                        overrides.Add(new KeysUISO.KeyNameSprite { Name = binding.path, Sprite = SceneKit.Placeholder(binding.path) });
                    }
                }
            }
            Engine.SetField(keys, "_spriteOverrides", overrides.ToArray());
            Engine.SetField(keys, "_ps4InventorySprite", SceneKit.Placeholder("ps4_touchpad"));
            Engine.SetField(keys, "_ps5InventorySprite", SceneKit.Placeholder("ps5_touchpad"));
            return keys;
        }

        /// <summary>
        /// The label prefab that a key prompt puts on a blank keycap.
        /// </summary>
        private static TextMeshProUGUI CreateKeyHintNameText()
        {
            GameObject prefab = Engine.CreatePrefab("KeyHintNameText", typeof(RectTransform), typeof(TextMeshProUGUI));
            return prefab.GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// The save points that a new save starts with unlocked (the last one is shown on its slot).
        /// </summary>
        private static SavePointsDatabaseSO CreateSavePoints()
        {
            SavePointsDatabaseSO savePoints = ScriptableObject.CreateInstance<SavePointsDatabaseSO>();
            savePoints.name = "SavePointsDatabase";
            List<SavePointsDatabaseSO.SavePointInfo> infos = new List<SavePointsDatabaseSO.SavePointInfo>
            {
                new SavePointsDatabaseSO.SavePointInfo { GUID = "savePoint_hub", Name = "Hub" },
                new SavePointsDatabaseSO.SavePointInfo { GUID = "savePoint_d02b126f-2d4d-41be-8770-43d983fb2a82", Name = "Bloody Chasms" },
                new SavePointsDatabaseSO.SavePointInfo { GUID = "savePoint_02132c65-ebde-4b19-afad-be9c5caa5cbb", Name = "Boneyard" },
            };
            Engine.SetField(savePoints, "_savePointInfos", infos);
            Engine.SetField(savePoints, "_savePointGroupInfos", new List<SavePointsDatabaseSO.SavePointGroupInfo>());
            Engine.SetField(savePoints, "_hubID", "savePoint_hub");
            return savePoints;
        }

        private static GamepadVibrationSO CreateGamepadVibrations()
        {
            GamepadVibrationSO vibrations = ScriptableObject.CreateInstance<GamepadVibrationSO>();
            vibrations.name = "GamepadVibration";
            Engine.SetField(vibrations, "_vibrationsPredefined", new List<GamepadVibrationSO.VibrationCurve>());
            Engine.SetField(vibrations, "_pulseSpeed", 30f);
            return vibrations;
        }

        /// <summary>
        /// A short rumble that fades out, for trying the vibration strength in the options.
        /// </summary>
        public static GamepadVibrationSO.VibrationCurve VibrationCheck()
        {
            return new GamepadVibrationSO.VibrationCurve
            {
                Duration = 0.3f,
                CurveL = AnimationCurve.Linear(0f, 1f, 1f, 0f),
                Mirrored = true,
                CurveR = AnimationCurve.Linear(0f, 1f, 1f, 0f),
            };
        }
    }
}
