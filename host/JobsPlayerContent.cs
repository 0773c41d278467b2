/*
 * Builds the player prefab's combat and movement setup: its hurt box, its attack, air-drop, dash
 * and parry hit boxes, the parry stun and feedback, movement curves and forces, and the spike
 * detector. It also places the hub's clone spawn point and the first-doppelganger event, fills the
 * cloning settings with special generation rules, weapons and bravery bonuses, and builds the
 * bonus pick, moon indicator and special weapon panels. Everything is written into private fields
 * through Engine.SetField, using the shared helpers Child, Damager, Effect and Hit. The special
 * generation rules, the weapons and the special generation panel are only created when none exist
 * yet, while the bravery bonus list is always replaced.
 */
using MoonscarsUI;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player prefab's movement and combat parts: the dash curve and its damager, the spike
    /// detector, the gauntlet and long-dash particles, the wall-slide, gauntlet and air forces, the
    /// attack damagers that the attack clips switch on, the air-drop damagers and effects, and the
    /// parry's stagger damager, stun and feedback. Damage layers: the player's hurt box is layer 1,
    /// the player's attacks hit layer 2 (the enemies). Courage: the bonuses that level-ups offer,
    /// the bonus pick panel's choices and the moonhunger moon on the HUD. Cloning: the hub's clone
    /// spawn point, the event tree of the first doppelganger's death (a short wait), the special
    /// weapons a new clone chooses from and the panel it chooses in.
    /// </summary>
    public static class JobsPlayerContent
    {
        /// <summary>
        /// The receiver's mask and every damager's mask come from these two constants, so the
        /// player's hurt box and the player's attacks are on different layers.
        /// </summary>
        public const EDamageReceiverLayer PlayerDamageLayer = (EDamageReceiverLayer)1;
        public const EDamageReceiverLayer EnemyDamageLayer = (EDamageReceiverLayer)2;

        /// <summary>The attack children that the player's attack clips switch on, by name.</summary>
        public static readonly string[] Attacks = { "AttackLight", "AttackAir", "AttackSpecial" };

        public static void FillPlayer(GameObject player, PlayerController controller)
        {
            // Passing true includes inactive children. The prefab must already hold the receiver
            // and the damager group.
            PlayerPawn pawn = player.GetComponent<PlayerPawn>();
            DamageReceiverPlayer receiver = player.GetComponentInChildren<DamageReceiverPlayer>(true);
            DamagingTriggerGroupPlayer damagers = player.GetComponentInChildren<DamagingTriggerGroupPlayer>(true);
            // The receiver takes hits on the player layer. Its camera shake and slow motion are
            // default-constructed.
            receiver.MaskDamageType = PlayerDamageLayer;
            Engine.SetField(receiver, "_unitPawn", pawn);
            Engine.SetField(receiver, "_shakeOnHurt", new CameraShakeProperties());
            Engine.SetField(receiver, "_slowmoOnHurt", new UnitAnimatorController.SlowMoProperties());

            // The attacks: hit boxes in front of the player, off until their clip switches them on.
            foreach (DamagingTriggerPlayer existing in damagers.GetComponentsInChildren<DamagingTriggerPlayer>(true))
            {
                existing.MaskDamageType = EnemyDamageLayer;
                Engine.SetField(existing, "_properties", Hit(10));
            }
            foreach (string attack in Attacks)
            {
                // The attacks sit at local (0.8, 0.8), in front of and above the player's origin.
                DamagingTriggerPlayer damager = Damager(attack, damagers.transform, new Vector3(0.8f, 0.8f, 0f), damagers, attack == "AttackSpecial" ? 20 : 10);
                Engine.SetField(damager, "_isSpecialAttack", attack == "AttackSpecial");
            }
            // The air drops deal 10 (simple) and 25 (big), centred on the player. The dash
            // amulet's damager deals 5, and its field stores the damager's GameObject.
            Engine.SetField(pawn, "_airDropSimpleDamager", Damager("AirDropSimple", damagers.transform, Vector3.zero, damagers, 10));
            Engine.SetField(pawn, "_airDropBigDamager", Damager("AirDropBig", damagers.transform, Vector3.zero, damagers, 25));
            Engine.SetField(pawn, "_dashDamagerAmulet", Damager("DashDamager", damagers.transform, new Vector3(0f, 0.8f, 0f), damagers, 5).gameObject);
            // These fields store the SpriteRenderer of each effect prefab.
            Engine.SetField(pawn, "_airDropAirFXPrefab", Effect("AirDropAirFX").GetComponent<SpriteRenderer>());
            Engine.SetField(pawn, "_airDropLandFXPrefab", Effect("AirDropLandFX").GetComponent<SpriteRenderer>());
            // The landing sound id lists are left empty.
            Engine.SetField(pawn, "_sfxLandLightID", new string[0]);
            Engine.SetField(pawn, "_sfxLandHardID", new string[0]);
            // The air drop uses two impulses: first (1, 4), up and forward, then (0, -18),
            // straight down.
            Engine.SetField(pawn, "_airDropImpulse1", new Vector2(1f, 4f));
            Engine.SetField(pawn, "_airDropImpulse2", new Vector2(0f, -18f));
            Engine.SetField(pawn, "_airSlash1Impulse", new Vector2(2f, 3f));
            Engine.SetField(pawn, "_airSlash2Impulse", new Vector2(2f, 4f));

            // The parry: a stagger hit in front, the stun put on the attacker, and its feedback.
            UnitModifierStun stun = ScriptableObject.CreateInstance<UnitModifierStun>();
            stun.name = "ParryStun";
            stun.Flags = UnitModifierBase.EModifierFlags.NegativeEffect | UnitModifierBase.EModifierFlags.Timed | UnitModifierBase.EModifierFlags.NonStackable;
            stun.Duration = 1.5f;
            // The counter clip switches the stagger off after its short life: a one-shot sheet that
            // switches its object off at its end stands in for it.
            DamagingTriggerPlayer stagger = Damager("ParryStagger", damagers.transform, new Vector3(0.8f, 0.8f, 0f), damagers, 15);
            stagger.gameObject.AddComponent<SpriteRenderer>();
            SpritesheetController staggerClip = stagger.gameObject.AddComponent<SpritesheetController>();
            Engine.SetField(staggerClip, "_spriteArray", new[] { SceneKit.Placeholder("parry_stagger") });
            Engine.SetField(staggerClip, "_disableGameObjectOnEnd", true);
            // The receiver and the damager group share this one stun instance.
            Engine.SetField(receiver, "_parryStaggerDamager", stagger);
            Engine.SetField(receiver, "_parryStunModifier", stun);
            Engine.SetField(damagers, "_parryStunModifier", stun);
            Engine.SetField(pawn, "_parrySuccessShake", new CameraShakeProperties());
            // The slow motion curve rises linearly from 0.2 at time 0 to 1 at time 1, so at 0.5 it
            // evaluates to 0.6. The effect lasts 0.5.
            Engine.SetField(pawn, "_parrySuccessSlowmo", AnimationCurve.Linear(0f, 0.2f, 1f, 1f));
            Engine.SetField(pawn, "_parrySuccessSlowmoDuration", 0.5f);
            Engine.SetField(pawn, "_parrySuccessFX", Effect("ParrySuccessFX").transform);

            // Movement.
            Engine.SetField(pawn, "_dashRegularVelocityXCurve", AnimationCurve.Linear(0f, 14f, 0.3f, 6f));
            Engine.SetField(pawn, "_wallSlideJumpForce", new Vector2(6f, 10f));
            Engine.SetField(pawn, "_wallSlideJumpUpForce", new Vector2(2f, 11f));
            // The gauntlet slide aims for velocity (9, -1), with a minimum speed of 2 and lerp
            // coefficients (0.2, 1).
            Engine.SetField(pawn, "_gauntletSlideTargetVelocity", new Vector2(9f, -1f));
            Engine.SetField(pawn, "_gauntletSlideMinimumSpeed", 2f);
            Engine.SetField(pawn, "_gauntletSlideLerpCoeficients", new Vector2(0.2f, 1f));
            Engine.SetField(pawn, "_gauntletSlideJumpForce", new Vector2(6f, 10f));
            // Healing effects, harpoons and long-dash particles are empty arrays. The gauntlet
            // particles are one ParticleSystem on a child at the origin.
            Engine.SetField(pawn, "_healingFX", new SimpleSpriteColorizer[0]);
            Engine.SetField(pawn, "_harpoonPrefabs", new PlayerHarpoon[0]);
            Engine.SetField(pawn, "_longDashParticles", new ParticleSystem[0]);
            Engine.SetField(pawn, "_gauntletParticles", Child("GauntletParticles", player.transform, Vector3.zero).AddComponent<ParticleSystem>());

            // The trigger box is 0.6 wide and 1.6 tall, centred 0.8 up, so it spans from the
            // player's origin to 1.6 above it.
            GameObject spikes = Child("SpikeDetector", player.transform, new Vector3(0f, 0.8f, 0f));
            BoxCollider2D spikesBox = spikes.AddComponent<BoxCollider2D>();
            spikesBox.isTrigger = true;
            spikesBox.size = new Vector2(0.6f, 1.6f);
            Engine.SetField(pawn, "_spikeProximityDetector", spikes.AddComponent<SpikeProximityDetector>());
            Engine.SetField(pawn, "_playerActionTracker", player.AddComponent<PlayerActionTracker>());
        }

        /// <summary>Where the cloning machine puts the new body: the hub's clone spawn point.</summary>
        public static readonly Vector3 HubCloneSpawn = new Vector3(-20f, 3f, 0f);

        public static void BuildRoot(UnityEngine.SceneManagement.Scene scene)
        {
            // The spawn object is created in the active scene. FindObjectOfType without true finds
            // only an active SceneController.
            GameObject spawn = new GameObject("HubCloneSpawnPoint");
            spawn.transform.position = HubCloneSpawn;
            SceneController sceneController = Object.FindObjectOfType<SceneController>();
            Engine.SetField(sceneController, "_hubCloneSpawnPoint", spawn.transform);
            // The event tree has one node, a wait, which is also its starting node.
            ScriptedEvents.EventTreeSO firstDoppelgangerDeath = ScriptableObject.CreateInstance<ScriptedEvents.EventTreeSO>();
            firstDoppelgangerDeath.SetStartingNode(firstDoppelgangerDeath.CreateNewNode<ScriptedEvents.Event_General_Wait>(Vector2.zero));
            Engine.SetField(sceneController, "_eventOnFirstDoppelgangerDeath", firstDoppelgangerDeath);
        }

        /// <summary>
        /// The courage bonuses that a level-up offers, each taken up to twice; the special weapons
        /// that a new clone chooses from (one of each kind, all of the first tier, when the item
        /// list has none) and the rule that rolls their tier.
        /// </summary>
        public static void AddAssets(AssetDatabaseSO database)
        {
            // Rules already assigned are kept; this rule is added only when the field is null.
            if (database.CloningSystemSettings.SpecialGenerationRules == null)
            {
                database.CloningSystemSettings.SpecialGenerationRules = new[]
                {
                    new CloningSystemSettingSO.SpecialGenerationRule { FlagRequired = "", ChanceTier1 = 1f, ChanceTier2 = 1f },
                };
            }
            // If the regular item list holds no weapon, one tier-0 weapon is created for each enum
            // value from 1 to 7, seven in all. A value named X gives the object name Weapon_X and
            // the guid weapon_x.
            if (!database.ItemList.ItemRegularList.Exists(item => item is PlayerItemWeapon))
            {
                for (int type = 1; type <= 7; type++)
                {
                    Constants.PlayerRelated.EPlayerWeaponType weaponType = (Constants.PlayerRelated.EPlayerWeaponType)type;
                    PlayerItemWeapon weapon = ScriptableObject.CreateInstance<PlayerItemWeapon>();
                    weapon.name = "Weapon_" + weaponType;
                    weapon.Name = "Items/Weapon" + weaponType;
                    weapon.Description = "Items/Weapon" + weaponType + "Description";
                    weapon.Icon = SceneKit.Placeholder(weapon.name);
                    weapon.Category = PlayerItemBaseSO.EPlayerItemCategory.Weapon;
                    Engine.SetField(weapon, "_guid", "weapon_" + weaponType.ToString().ToLowerInvariant());
                    Engine.SetField(weapon, "_weaponType", weaponType);
                    Engine.SetField(weapon, "_tier", 0);
                    // Each weapon is added straight to ItemRegularList.
                    database.ItemList.ItemRegularList.Add(weapon);
                }
            }
            // The bonus list is replaced on every call. It holds two move speed bonuses, at 1.2
            // and 1.1, and one attack speed bonus at 1.2.
            database.CloningSystemSettings.BraveryBonusEffects = new[]
            {
                Bonus<UnitModifierMoveSpeed>("Swiftness", m => m.Multiplier = 1.2f),
                Bonus<UnitModifierAttackSpeed>("Fury", m => m.Multiplier = 1.2f),
                Bonus<UnitModifierMoveSpeed>("Stride", m => m.Multiplier = 1.1f),
            };
        }

        /// <summary>
        /// The common fields are set first, then fill sets the type-specific value. For example,
        /// "Fury" gets the keys Bravery/Fury and Bravery/FuryDescription and the icons Fury and
        /// Fury_small.
        /// </summary>
        private static CloningSystemSettingSO.BraveryBonusPair Bonus<T>(string name, System.Action<T> fill) where T : UnitModifierBase
        {
            T modifier = ScriptableObject.CreateInstance<T>();
            modifier.name = name;
            modifier.Name = "Bravery/" + name;
            modifier.InfoScreenDescription = "Bravery/" + name + "Description";
            modifier.Icon = SceneKit.Placeholder(name);
            modifier.IconSmall = SceneKit.Placeholder(name + "_small");
            fill(modifier);
            return new CloningSystemSettingSO.BraveryBonusPair { Effect = modifier, MaxStacks = 2 };
        }

        /// <summary>
        /// The bonus pick panel's three choices and its points text, and the moonhunger moon.
        /// </summary>
        public static void BuildScreenUI(ScreenUIController controller, Transform root)
        {
            // The panel must be somewhere under root; inactive objects are included. Its three
            // buttons sit at y = 0, -60 and -120, and each button's icon is its own background
            // Image.
            BraveryBonusPickPanel panel = root.GetComponentInChildren<BraveryBonusPickPanel>(true);
            BraveryBonusPickButton[] buttons = new BraveryBonusPickButton[3];
            for (int i = 0; i < buttons.Length; i++)
            {
                GameObject go = SceneKit.Ui("Bonus" + i, panel.transform, 0f, -60f * i, typeof(Image), typeof(Button));
                BraveryBonusPickButton button = go.AddComponent<BraveryBonusPickButton>();
                Engine.SetField(button, "_button", go.GetComponent<Button>());
                Engine.SetField(button, "_bonusIcon", go.GetComponent<Image>());
                Engine.SetField(button, "_bonusName", SceneKit.Text("Name", go.transform, 40f, 0f, ""));
                Engine.SetField(button, "_bonusDescription", SceneKit.Text("Description", go.transform, 40f, -20f, ""));
                buttons[i] = button;
            }
            Engine.SetField(panel, "_buttons", buttons);
            Engine.SetField(panel, "_pointsLeftText", SceneKit.Text("PointsLeft", panel.transform, 0f, 60f, ""));

            // The moon is built inactive and switched on only after its fields are set, so
            // MoonhungerIndicatorHUD's Awake runs with them in place.
            GameObject moon = SceneKit.Ui("MoonhungerIndicator", root, 600f, 300f, typeof(Image));
            moon.SetActive(false);
            GameObject glow = SceneKit.Ui("RedMoonGlow", moon.transform, 0f, 0f);
            MoonhungerIndicatorHUD indicator = moon.AddComponent<MoonhungerIndicatorHUD>();
            Engine.SetField(indicator, "_image", moon.GetComponent<Image>());
            Engine.SetField(indicator, "_moonNormal", SceneKit.Placeholder("moon_normal"));
            Engine.SetField(indicator, "_moonRed", SceneKit.Placeholder("moon_red"));
            Engine.SetField(indicator, "_redMoonGlow", glow);
            moon.SetActive(true);

            // A special generation panel the controller already holds is kept; a new one is built
            // only when the field is null.
            if (Get(controller, "_specialGeneration") == null)
            {
                Engine.SetField(controller, "_specialGeneration", BuildSpecialGeneration(root));
            }
        }

        /// <summary>The new clone's choice of special weapon: three offers, each a button.</summary>
        private static SpecialGenerationPanel BuildSpecialGeneration(Transform root)
        {
            // The panel stays inactive. Its three options sit at x = -200, 0 and 200.
            GameObject go = SceneKit.Ui("SpecialGeneration", root, 0f, 0f);
            go.SetActive(false);
            ButtonItemPickable[] options = new ButtonItemPickable[3];
            for (int i = 0; i < options.Length; i++)
            {
                GameObject option = SceneKit.Ui("Option" + i, go.transform, -200f + 200f * i, 0f, typeof(Image), typeof(ButtonExpanded));
                Image border = SceneKit.Ui("Border", option.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
                Image icon = SceneKit.Ui("Icon", option.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
                GameObject amountBackground = SceneKit.Ui("AmountBackground", option.transform, 20f, -20f);
                TextMeshProUGUI amount = SceneKit.Text("Amount", amountBackground.transform, 0f, 0f, "");
                ButtonItemPickable pickable = option.AddComponent<ButtonItemPickable>();
                Engine.SetField(pickable, "_itemIconImage", icon);
                Engine.SetField(pickable, "_borderImage", border);
                Engine.SetField(pickable, "_buttonComponent", option.GetComponent<ButtonExpanded>());
                Engine.SetField(pickable, "_amountTextBackground", amountBackground);
                Engine.SetField(pickable, "_amountText", amount);
                Engine.SetField(pickable, "_borderSpriteSelected", SceneKit.Placeholder("border_selected"));
                Engine.SetField(pickable, "_borderSpritePicked", SceneKit.Placeholder("border_picked"));
                options[i] = pickable;
            }
            SpecialGenerationPanel panel = go.AddComponent<SpecialGenerationPanel>();
            Engine.SetField(panel, "_options", options);
            return panel;
        }

        /// <summary>
        /// Reads a non-public instance field declared on the target's runtime type, by name.
        /// </summary>
        private static object Get(object target, string field)
        {
            return target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// A hit with the given damage, a critical multiplier of 1, and the hurt animation
        /// triggered.
        /// </summary>
        private static DamageTriggerProperties Hit(int damage)
        {
            return new DamageTriggerProperties { Damage = damage, CritMultiplier = 1f, TriggerHurtAnimation = true };
        }

        /// <summary>
        /// Creates a child on the parent's layer with a 1.2 by 1 trigger box, aimed at the enemy
        /// layer and assigned to the group. It is left inactive, so it stays off until something
        /// switches it on.
        /// </summary>
        private static DamagingTriggerPlayer Damager(string name, Transform parent, Vector3 localPosition, DamagingTriggerGroup group, int damage)
        {
            GameObject go = Child(name, parent, localPosition);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1.2f, 1f);
            DamagingTriggerPlayer damager = go.AddComponent<DamagingTriggerPlayer>();
            damager.MaskDamageType = EnemyDamageLayer;
            Engine.SetField(damager, "_properties", Hit(damage));
            Engine.SetField(damager, "_damagingGroup", group);
            go.SetActive(false);
            return damager;
        }

        /// <summary>
        /// Creates an effect prefab: an object whose SpriteRenderer shows a placeholder sprite
        /// keyed by the name.
        /// </summary>
        private static GameObject Effect(string name)
        {
            GameObject prefab = Engine.CreatePrefab(name, typeof(SpriteRenderer));
            prefab.GetComponent<SpriteRenderer>().sprite = SceneKit.Placeholder(name);
            return prefab;
        }

        /// <summary>
        /// SetParent with false keeps the local values, so localPosition is relative to the parent.
        /// The layer is copied from the parent for the physics checks.
        /// </summary>
        private static GameObject Child(string name, Transform parent, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            go.layer = parent.gameObject.layer;
            return go;
        }
    }
}
