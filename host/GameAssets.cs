/*
 * Builds the ScriptableObject that GameScenes registers as the "AssetDatabase" resource, and the
 * font resources that the language data loads by name. Create first fills the database's own
 * settings, then passes the same instance to the other content classes, which add to or replace
 * its fields. Because of that, the order of those calls matters. CreateKeysUI ties the Controls
 * table to the four per-platform action maps of a fresh player actions asset. CreatePlayerPrefab
 * links the player's components to one another through their serialized fields. VibrationCheck
 * stands apart and returns a new curve on each call.
 */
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
    /// points named by a new save, the gamepad vibration settings, the key-name label prefab, the
    /// cloning system settings that a new save starts from, and what entering the world reads: the
    /// player prefab, the camera, unit, shading, item and (empty) chunk scene settings.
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

        /// <summary>
        /// Names of the four action maps inside the player actions asset. CreateKeysUI joins each
        /// name with a Controls action name, so "PlayerActionsKeyboard" and "Jump" give the path
        /// "PlayerActionsKeyboard/Jump". The sprite override scan below skips the keyboard map.
        /// </summary>
        private const string KeyboardMap = "PlayerActionsKeyboard";
        private const string XboxMap = "PlayerActionsGamepadXBOX";
        private const string SwitchMap = "PlayerActionsGamepadSwitch";
        private const string PsMap = "PlayerActionsGamepadPS4";

        /// <summary>
        /// The text fonts that the language data names for each language (its "LOC_FONT" term), as
        /// resources loaded by that name.
        /// </summary>
        public static readonly string[] Fonts = { "Fonts/Latin SDF", "Fonts/Cyrillic SDF", "Fonts/Japanese SDF", "Fonts/Chinese SDF" };

        /// <summary>
        /// Registers one empty TMP font asset per Fonts entry, under that entry's path and named by
        /// the same path. A load of "Fonts/Cyrillic SDF" therefore returns an asset whose name is
        /// also "Fonts/Cyrillic SDF".
        /// </summary>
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
            // The database's own settings are assigned before any content class sees the instance.
            // The classes called below read or extend these same fields.
            database.KeysUI = CreateKeysUI();
            database.KeyHintNameText = CreateKeyHintNameText();
            database.SavePointsDatabase = CreateSavePoints();
            database.GamepadVibrations = CreateGamepadVibrations();
            // The cloning settings are a fresh instance with the type's default values. HudContent
            // later sizes the HUD's mana fills from ManaBlocksAvailableMax on the
            // CloningSystemSettings of AssetDatabaseSO.Instance.
            database.CloningSystemSettings = ScriptableObject.CreateInstance<CloningSystemSettingSO>();
            database.CameraSettings = CreateCameraSettings();
            database.GenericSettings = CreateGenericSettings();
            database.SceneDatabase = CreateSceneDatabase();
            database.ItemList = CreateItemList();
            database.SceneShadingSettings = CreateShadingSettings();
            database.PlayerPrefab = CreatePlayerPrefab();
            // From here on, the other content classes receive the partly built database.
            // CombatContent.AddAssets reads PlayerPrefab and GenericSettings.MinistunSettings, so
            // both must be assigned above its call.
            JobsPlayerContent.AddAssets(database);
            database.AudioUIDictionary = WorldJobsContent.CreateAudioUIDictionary();
            WorldJobsContent.AddHurtVibration(database);
            CombatContent.AddAssets(database);
            // HudContent.AddAssets assigns AchievementSettings without checking it first. Its list
            // therefore replaces the empty one that CombatContent.AddAssets creates when the field
            // is null. It also replaces the system messages and both unit health bar prefabs.
            HudContent.AddAssets(database);
            ItemsContent.AddAssets(database);
            StoryContent.AddAssets(database);
            return database;
        }

        /// <summary>
        /// The key prompts. The action references point into the player actions asset, as the
        /// asset's references do into the input actions file; the game finds the same actions by
        /// id in its live copy.
        /// </summary>
        private static KeysUISO CreateKeysUI()
        {
            // Each new PlayerActionsAsset wrapper yields its own InputActionAsset, and every
            // reference made below points into this one instance.
            InputActionAsset actions = new PlayerActionsAsset().asset;
            KeysUISO keys = ScriptableObject.CreateInstance<KeysUISO>();
            keys.name = "Keys UI";

            List<KeysUISO.KeyInfo> infos = new List<KeysUISO.KeyInfo>();
            // Makes one KeyInfo per Controls entry. Sprites are named from the key's enum name
            // plus a platform suffix, so jump gives jump_xbox, jump_pc, jump_switch and jump_ps.
            // Each FindAction call passes throwIfNotFound. An action name missing from any of the
            // four maps therefore throws here rather than storing a null reference.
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
            // One empty TMP sprite asset per platform, named from the enum value, for example
            // "KeySprites_PC" or "KeySprites_xBox".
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
            // Collects every distinct binding path of the three gamepad maps, each with a sprite
            // of the same name. Composite entries themselves are skipped, while their part
            // bindings carry control paths and are kept. Bindings with no path are skipped. A path
            // already taken from an earlier map is not added again, so a button bound in all three
            // maps appears once.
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
            // The prefab has a RectTransform and a TextMeshProUGUI from creation, and only the
            // text component is stored.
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
            // Three save points, each with an id string and a display name. _hubID repeats the
            // first entry's id, so changing "savePoint_hub" in one place but not the other leaves
            // the hub id matching no entry. The group list starts empty.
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

        /// <summary>
        /// The player: its unit parts on the root (controller, pawn, body, health, modifiers,
        /// animator, sounds), the sprite with its shader, the ground trigger, the hurt box and the
        /// light-charged attack's damager. Each child is parented before its components are added,
        /// so it belongs to the prefab.
        /// </summary>
        private static PlayerController CreatePlayerPrefab()
        {
            GameObject player = Engine.CreatePrefab("Player");
            player.tag = "Player";
            // The layer is set before any child is made, because PrefabChild copies the parent's
            // layer. Every child below starts on "Player", and only the hurt box is moved
            // afterwards.
            player.layer = LayerMask.NameToLayer("Player");

            GameObject sprite = PrefabChild("Sprite", player.transform, Vector3.zero);
            GameObject raycastTarget = PrefabChild("RaycastTarget", player.transform, new Vector3(0f, 0.8f, 0f));
            GameObject groundTrigger = PrefabChild("GroundTrigger", player.transform, Vector3.zero);
            GameObject hurtBox = PrefabChild("HurtBox", player.transform, new Vector3(0f, 0.8f, 0f));
            // Only the hurt box moves to "HealthSystem". AttackLightCharged is created after this
            // under Attacks, takes Attacks' layer and stays on "Player".
            hurtBox.layer = LayerMask.NameToLayer("HealthSystem");
            GameObject attacks = PrefabChild("Attacks", player.transform, Vector3.zero);
            GameObject lightCharged = PrefabChild("AttackLightCharged", attacks.transform, new Vector3(0.8f, 0.8f, 0f));

            player.AddComponent<Rigidbody2D>();
            // The body box is 0.6 by 1.6 with its centre raised 0.8, so it spans y 0 to 1.6 and
            // its bottom edge sits on the object's origin. The hurt box covers the same area: it
            // is placed 0.8 up with the same size and no offset.
            BoxCollider2D physicsCollider = player.AddComponent<BoxCollider2D>();
            physicsCollider.size = new Vector2(0.6f, 1.6f);
            physicsCollider.offset = new Vector2(0f, 0.8f);
            // The ground trigger is 0.5 by 0.1 around the origin. It covers y -0.05 to 0.05 at the
            // body's bottom edge and is 0.05 narrower than the body on each side.
            BoxCollider2D groundCollider = groundTrigger.AddComponent<BoxCollider2D>();
            groundCollider.isTrigger = true;
            groundCollider.size = new Vector2(0.5f, 0.1f);
            BoxCollider2D hurtCollider = hurtBox.AddComponent<BoxCollider2D>();
            hurtCollider.isTrigger = true;
            hurtCollider.size = new Vector2(0.6f, 1.6f);
            BoxCollider2D lightChargedCollider = lightCharged.AddComponent<BoxCollider2D>();
            lightChargedCollider.isTrigger = true;
            lightChargedCollider.size = new Vector2(1.2f, 1f);
            // The light-charged trigger starts inactive, so its box takes no part in collisions
            // until the object is enabled. The box is 1.2 by 1, centred 0.8 forward and 0.8 up.
            lightCharged.SetActive(false);

            SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
            renderer.sprite = SceneKit.Placeholder("player");
            // The shader controller sits on the Sprite child next to the renderer it is given, and
            // starts from default UnitShaderSettings.
            UnitShaderController shader = sprite.AddComponent<UnitShaderController>();
            Engine.SetField(shader, "_renderer", renderer);
            Engine.SetField(shader, "_defaultSettings", new UnitShaderSettings());

            player.AddComponent<Animator>();
            PlayerAnimatorController animator = player.AddComponent<PlayerAnimatorController>();
            // Camera shakes, slow-motion entries and sound collections are given as zero-length
            // arrays.
            Engine.SetField(animator, "_cameraShakes", new CameraShakeProperties[0]);
            Engine.SetField(animator, "_slowMoProperties", new UnitAnimatorController.SlowMoProperties[0]);
            SoundHelper sounds = player.AddComponent<SoundHelper>();
            Engine.SetField(sounds, "_soundCollection", new SoundHelper.SoundCollection[0]);
            Engine.SetField(sounds, "_animatorController", animator);
            player.AddComponent<RigidbodySimpleLerp>();
            player.AddComponent<UnitEffectsSpawner>();

            // All health-system components are created before any is linked, because the fields
            // below refer to each other in a loop. The receiver points at health and modifiers,
            // health lists the receiver, and the damager group points back at both.
            PlayerModifierController modifiers = player.AddComponent<PlayerModifierController>();
            HealthEntityPlayer health = player.AddComponent<HealthEntityPlayer>();
            DamageReceiverPlayer receiver = hurtBox.AddComponent<DamageReceiverPlayer>();
            DamagingTriggerGroupPlayer damagers = attacks.AddComponent<DamagingTriggerGroupPlayer>();
            DamagingTriggerPlayer lightChargedDamager = lightCharged.AddComponent<DamagingTriggerPlayer>();

            Engine.SetField(modifiers, "_damageReceiver", receiver);
            Engine.SetField(modifiers, "_damagingTriggerGroupPlayer", damagers);
            Engine.SetField(modifiers, "_specialRenegerationBonuses", new UnitModifierBase[0]);

            // Max HP is 100, and the hurt box's receiver is the only one in this health entity's
            // list.
            Engine.SetField(health, "_maxHP", 100);
            Engine.SetField(health, "_receivers", new DamageReceiver[] { receiver });
            Engine.SetField(health, "_playerModifierController", modifiers);

            Engine.SetField(receiver, "_healthEntity", health);
            Engine.SetField(receiver, "_modifierController", modifiers);
            Engine.SetField(receiver, "_soundHelper", sounds);
            Engine.SetField(receiver, "_onHitEffects", new Transform[0]);
            Engine.SetField(receiver, "_bloodPrefabOmni", new Transform[0]);
            Engine.SetField(receiver, "_bloodPrefabDirectional", new Transform[0]);
            Engine.SetField(receiver, "_soundIdsOnHurt", new string[0]);

            Engine.SetField(damagers, "_modifierController", modifiers);
            Engine.SetField(damagers, "_healthEntity", health);
            Engine.SetField(damagers, "_lightChargedDamagingTrigger", lightChargedDamager);
            Engine.SetField(damagers, "_attacksToDamageProjectiles", new DamagingTriggerPlayer[0]);
            // The light-charged damager and its group now point at each other.
            Engine.SetField(lightChargedDamager, "_damagingGroup", damagers);

            PlayerPawn pawn = player.AddComponent<PlayerPawn>();
            Engine.SetField(pawn, "_spriteRenderer", renderer);
            Engine.SetField(pawn, "_behaviourRaycastTarget", raycastTarget.transform);
            Engine.SetField(pawn, "_physicsCollider", physicsCollider);
            Engine.SetField(pawn, "_groundTrigger", groundCollider);
            Engine.SetField(pawn, "_flippables", new Transform[] { attacks.transform });
            Engine.SetField(pawn, "_damageReceiver", receiver);
            Engine.SetField(pawn, "_damagingTriggerGroup", damagers);
            Engine.SetField(pawn, "_modifierController", modifiers);
            Engine.SetField(pawn, "_shaderController", shader);
            // Stamina maximum is 100 with 50 regenerated per second, so an empty bar refills in
            // 100 / 50 = 2 seconds at that rate.
            Engine.SetField(pawn, "_staminaMaximum", 100f);
            Engine.SetField(pawn, "_staminaRegenPerSecond", 50f);
            Engine.SetField(pawn, "_jumpImpulse", 12f);

            // The controller is added last, because damagers._unitController can only be set once
            // it exists. _doNotRegisterUnit is set true on it.
            PlayerController controller = player.AddComponent<PlayerController>();
            Engine.SetField(controller, "_behaviourRaycastTarget", raycastTarget.transform);
            Engine.SetField(controller, "_damageReceiver", receiver);
            Engine.SetField(controller, "_damagingTriggerGroup", damagers);
            Engine.SetField(controller, "_doNotRegisterUnit", true);
            Engine.SetField(damagers, "_unitController", controller);
            // JobsPlayerContent and StoryContent receive the finished prefab and its controller,
            // with every part above already created and linked.
            JobsPlayerContent.FillPlayer(player, controller);
            StoryContent.AddDialogueAnchor(player, controller);
            return controller;
        }

        /// <summary>
        /// Creates a named child with SetParent(parent, false), so the local position set next is
        /// kept as given. It then copies the parent's current layer. A later change to the parent's
        /// layer does not reach children made earlier.
        /// </summary>
        private static GameObject PrefabChild(string name, Transform parent, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            go.layer = parent.gameObject.layer;
            return go;
        }

        /// <summary>
        /// The camera rig's follow settings: the view sits a little above the player.
        /// </summary>
        private static CameraSettingsSO CreateCameraSettings()
        {
            CameraSettingsSO camera = ScriptableObject.CreateInstance<CameraSettingsSO>();
            camera.name = "CameraSettings";
            camera.AddHeight = 1f;
            camera.LookDownHeight = 2f;
            camera.LerpSpeed = 5f;
            camera.ZoomLerpSpeed = 3f;
            camera.PlayerVelocityMultiplier = 0.2f;
            camera.PlayerVelocityLerpSpeed = 2f;
            return camera;
        }

        /// <summary>
        /// The units' common settings: a mini-stun after five stacks, units starting with none.
        /// </summary>
        private static GenericSettingsSO CreateGenericSettings()
        {
            GenericSettingsSO settings = ScriptableObject.CreateInstance<GenericSettingsSO>();
            settings.name = "GenericSettings";
            // StartingStacksRandom of (0, 0) leaves no range, so units start with zero stacks. The
            // ministun modifier itself is added later by CombatContent.AddAssets, which fills
            // MinistunModifier only while it is null.
            settings.MinistunSettings = new MinistunSettings { StacksToStun = 5, StartingStacksRandom = new Vector2Int(0, 0), StacksResetTime = 3f };
            return settings;
        }

        /// <summary>
        /// The level's chunk scenes: none are built yet.
        /// </summary>
        private static SceneDatabaseSO CreateSceneDatabase()
        {
            SceneDatabaseSO scenes = ScriptableObject.CreateInstance<SceneDatabaseSO>();
            scenes.name = "SceneDatabase";
            Engine.SetField(scenes, "_sceneList", new List<SceneDatabaseSO.SceneInfo>());
            return scenes;
        }

        private static ItemListSO CreateItemList()
        {
            ItemListSO items = ScriptableObject.CreateInstance<ItemListSO>();
            items.name = "ItemList";
            // The regular item list starts empty. ItemsContent.AddAssets is called later in Create
            // with this same database.
            items.ItemRegularList = new List<PlayerItemBaseSO>();
            return items;
        }

        /// <summary>
        /// The player's look and the camera's background for each kind of place.
        /// </summary>
        private static ShadingSettingsSO CreateShadingSettings()
        {
            ShadingSettingsSO shading = ScriptableObject.CreateInstance<ShadingSettingsSO>();
            shading.name = "ShadingSettings";
            // Hit flash only raises exposure to 3. The two depths shadings darken and desaturate
            // the player, with DepthsLight milder than Depths (exposure 0.8 against 0.6,
            // saturation 0.7 against 0.5). Each player shading names its choice through
            // LinkedChoice.
            shading.HitFlashUnitShading = new UnitShaderSettings { Exposure = 3f };
            shading.RegularPlayerShading = new UnitShaderSettings { LinkedChoice = ShadingSettingsSO.EShadingChoice.Regular };
            shading.DepthsPlayerShading = new UnitShaderSettings { Exposure = 0.6f, Saturation = 0.5f, LinkedChoice = ShadingSettingsSO.EShadingChoice.Depths };
            shading.DepthsLightPlayerShading = new UnitShaderSettings { Exposure = 0.8f, Saturation = 0.7f, LinkedChoice = ShadingSettingsSO.EShadingChoice.DepthsLight };
            shading.RegularCameraBackgroundColor = new Color(0.1f, 0.1f, 0.12f, 1f);
            shading.DepthsCameraBackgroundColor = Color.black;
            shading.DepthsGroundColor = Color.black;
            shading.ExteriorCameraBackgroundColor = new Color(0.3f, 0.35f, 0.45f, 1f);
            return shading;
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
            // Both motors get the same linear fall from 1 at time 0 to 0 at time 1, with a
            // Duration of 0.3. Each call builds a new instance, so a caller that edits its curve
            // leaves every other caller's copy unchanged.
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
