/*
 * Builds a complete arena for the two-stage moon boss fight in code, so tests can drive it: a
 * background, a root object that collects the arena's pieces, prefabs for the talking boss, the
 * stage 1 boss and her moon, and the stage 2 moon, plus the event trees that run between stages.
 * Build wires all of these into one BossIrmaArenaController and returns the handles. The static
 * helpers (Unit, Graph, Tree, Node, Receiver and the three projectile factories) are used by
 * Build, and tests can also call them directly. Shared string IDs tie the trigger nodes in the
 * trees to the receivers that the controller holds.
 */
using System.Collections.Generic;
using BehaviourStateMachine;
using NodeTree;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The red moon boss's arena as its level holds it: the talking boss at her spawner, the stage 1
    /// boss and her moon, the shared moon armour, the stage 2 moon with its position spots, the
    /// camera zone, the music and the event trees that run between the stages. The graphs are
    /// do-nothing graphs that only hold the flags that the units read.
    /// </summary>
    internal sealed class IrmaArena
    {
        /// <summary>
        /// Handles that tests keep after Build. The prefab fields hold the templates passed to the
        /// controller, not spawned units. Moon1Idle and Moon1Armor are children of the arena root.
        /// </summary>
        public BossIrmaArenaController Arena;
        public UnitSpawner NpcSpawner;
        public UnitController NpcPrefab;
        public UnitControllerBossIrma1 Irma1Prefab;
        public UnitControllerBossMoon1 Moon1Prefab;
        public UnitControllerBossMoon2 Moon2Prefab;
        public HealthEntity ArmorHealth;
        public ParticleSystem ArmorTunnel;
        public CameraZoneArena Camera;
        public GameObject Platforms;
        public MoonBackground MoonBackground;
        public SpriteRenderer Sky;
        public Transform Moon1Idle;
        public Transform Moon1Armor;

        /// <summary>
        /// Each trigger ID is used twice: as the _id of a TriggerEntity node, and as both the name
        /// and the _id of a receiver child under the root. Changing a constant here updates both
        /// sides together.
        /// </summary>
        public const string StartAudioID = "IrmaStartAudio";
        public const string StartAnimID = "IrmaStartAnim";
        public const string DetachID = "IrmaDetach";
        /// <summary>
        /// The death tree's SetFlag node writes this key as true once its chain reaches the last
        /// node.
        /// </summary>
        public const string DeadFlag = "APEX/RedIrmaIsDead";

        /// <summary>The arena left of x = npcX with the talking boss standing at npcX.</summary>
        public static IrmaArena Build(float npcX, params UnitControllerBossIrma1.BuffSettings[] moreBuffs)
        {
            // Every position below is offset from npcX. For example, with npcX = 10 the arena
            // spans x 0 to 12 for the camera and x -2 to 14 for the player.
            IrmaArena a = new IrmaArena();

            // The level's background: the moon that the intro moves away and the sky it tints.
            a.MoonBackground = new GameObject("MoonBackground").AddComponent<MoonBackground>();
            // The background moon starts 8 units above ground, straight over the talking boss.
            a.MoonBackground.transform.localPosition = new Vector3(npcX, 8f, 0f);
            GameObject sky = new GameObject("Sky");
            // The sky has no parent and is not passed to the controller by reference. Only this
            // tag and its renderer are set here.
            sky.tag = "RooftopsSky";
            a.Sky = sky.AddComponent<SpriteRenderer>();

            GameObject go = new GameObject("BossIrmaArena");
            // The root is deactivated before any component is added. The arena's own components
            // are therefore only enabled once every field is filled, by the SetActive(true) at the
            // end.
            go.SetActive(false);
            Transform t = go.transform;

            // The talking boss: walking into her reach runs her encounter tree, whose events
            // trigger the arena's music and intro.
            EventTreeSO intro = Tree("IrmaEncounter");
            // The audio node is created first, so Node makes it the tree's start. Swapping these
            // two calls would start the tree with the anim trigger instead.
            NodeInfo audio = Node<Event_General_TriggerEntity>(intro, "_id", StartAudioID);
            NodeInfo anim = Node<Event_General_TriggerEntity>(intro, "_id", StartAnimID);
            // The link runs audio before anim.
            intro.CreateNewLink(audio, anim);
            // The talking boss uses an empty graph and 40 HP.
            a.NpcPrefab = Unit<UnitControllerNPCBossIrma, UnitPawn, HealthEntity, DamageReceiver, UnitAnimatorController>("IrmaNpc", Graph(), 40);
            // Her reach is a 2 by 2 trigger box centred 0.8 units up. It covers 1 unit to either
            // side and from -0.2 to 1.8 in height relative to her.
            GameObject interact = EnemiesKit.Child("Interact", a.NpcPrefab.gameObject, new Vector3(0f, 0.8f, 0f));
            BoxCollider2D reach = interact.AddComponent<BoxCollider2D>();
            reach.isTrigger = true;
            reach.size = new Vector2(2f, 2f);
            interact.AddComponent<PlayerTrigger>();
            UnitInteractController interactController = interact.AddComponent<UnitInteractController>();
            interactController.EventOnEnter = intro;
            // She is marked friendly, and the interact controller found under her is set on her
            // controller.
            EnemiesKit.Fill(a.NpcPrefab, "_interactController", interactController, "_isFriendly", true);
            // The spawner stands on the ground at npcX, where the talking boss appears.
            a.NpcSpawner = EnemiesKit.Spawner(a.NpcPrefab, new Vector2(npcX, 0f));

            // Stage 1: the boss (armour buff off cooldown at once) and her moon with one orbit.
            a.Irma1Prefab = Unit<UnitControllerBossIrma1, UnitPawnBossIrma1, HealthEntityDoppelganger, DamageReceiverBossIrma, UnitAnimatorControllerBossIrma1>(
                "Irma1", Graph("armorCooldown", "armorTimestamp", "rageCooldown", "rageTimestamp", "spellChainIndexFollow"), 100);
            // The armour renderer starts inactive.
            GameObject armorRenderer = EnemiesKit.Child("ArmorRenderer", a.Irma1Prefab.gameObject, Vector3.zero);
            armorRenderer.SetActive(false);
            EnemiesKit.Fill(a.Irma1Prefab.GetComponent<UnitPawnBossIrma1>(), "_armorRenderer", armorRenderer, "_moonArmorLoopSoundID", "Irma_ArmorLoop");
            EnemiesKit.Fill(a.Irma1Prefab.GetComponentInChildren<DamageReceiverBossIrma>(), "_damageInputMultiplier", 1f, "_soundID", "Irma_Hurt");
            List<UnitControllerBossIrma1.BuffSettings> buffs = new List<UnitControllerBossIrma1.BuffSettings>
            {
                new UnitControllerBossIrma1.BuffSettings
                {
                    // The armour buff is available at once. Its cooldown and timestamp keys are
                    // among the flags the stage 1 graph seeds at 0.
                    BuffType = UnitControllerBossIrma1.EBuffs.MoonArmor, FlagCooldown = "armorCooldown", FlagTimestamp = "armorTimestamp", AvailableToUse = true,
                },
            };
            // Extra buffs are appended after the armour buff. An empty moreBuffs leaves only the
            // armour buff. The graph also seeds rageCooldown and rageTimestamp, so an extra buff
            // using those keys finds them at 0.
            buffs.AddRange(moreBuffs);
            // The boss gets no spells. Her heal fields are set to 1000 damage over 5 seconds.
            EnemiesKit.Fill(a.Irma1Prefab, "_damageReceiveForHeal", 1000, "_damageReceiveForHealTime", 5f, "_spellSettings", new UnitControllerBossIrma1.SpellSettings[0],
                "_buffSettings", buffs.ToArray());

            // Stage 1's moon graph seeds only _armorActive, plus the four keys that Graph always
            // adds.
            a.Moon1Prefab = Unit<UnitControllerBossMoon1, UnitPawnBossMoon1, HealthEntity, DamageReceiverBossIrma, UnitAnimatorController>(
                "Moon1", Graph("_armorActive"), 100);
            // One orbit point and one extruded point go into arrays of length one, so both arrays
            // pair at index 0.
            GameObject orbit = EnemiesKit.Child("Orbit", a.Moon1Prefab.gameObject, new Vector3(-1.5f, 0.5f, 0f));
            GameObject extrude = EnemiesKit.Child("OrbitExtrude", a.Moon1Prefab.gameObject, new Vector3(-1f, 0.5f, 0f));
            // Homing shots deal 12, healing shots mend 25 and needles deal 8. Each needle carries
            // a plain NeedleExplosion prefab.
            EnemiesKit.Fill(a.Moon1Prefab.GetComponent<UnitPawnBossMoon1>(), "_projectileOrbits", new[] { orbit.transform },
                "_projectileOrbitsExtrude", new[] { extrude.transform }, "_homingProjectilePrefab", HomingPrefab(12), "_healingProjectilePrefab", HealingPrefab(25),
                "_needlePrefab", NeedlePrefab(8, Engine.CreatePrefab("NeedleExplosion")),
                "_homingProjectileShootInterval", 0.5f, "_flightMaxSpeed", 4f, "_targetPositionRandomizedRadius", 0.05f);

            // Stage 2: the moon that moves between two spots.
            a.Moon2Prefab = Unit<UnitControllerBossMoon2, UnitPawnBossMoon2, HealthEntity, DamageReceiver, UnitAnimatorController>(
                "Moon2", Graph("_attacksCount", "_brakerActive", "_attackAvailable", "crownCooldown", "crownTimestamp"), 100);
            // Stage 2's moon gets empty orbit and ray arrays, so only its two sprite children and
            // the randomised radius carry content.
            UnitPawnBossMoon2 moon2Pawn = a.Moon2Prefab.GetComponent<UnitPawnBossMoon2>();
            EnemiesKit.Fill(moon2Pawn, "_irmaInside", EnemiesKit.Child("IrmaInside", a.Moon2Prefab.gameObject, Vector3.zero).AddComponent<SpriteRenderer>(),
                "_glowPulse", EnemiesKit.Child("Glow", a.Moon2Prefab.gameObject, Vector3.zero).AddComponent<SpriteRenderer>(),
                "_orbits", new Transform[0], "_orbitsExtruded", new Transform[0], "_rays", new BossIrmaMoonRay[0], "_targetPositionRandomizedRadius", 0.05f);
            // The controller's receiver is the one found under the moon's children. Its only
            // attack is NeedleCrown, whose keys are seeded in the stage 2 graph.
            EnemiesKit.Fill(a.Moon2Prefab, "_damageReceiver", a.Moon2Prefab.GetComponentInChildren<DamageReceiver>(), "_attackInfos", new[]
            {
                new UnitControllerBossMoon2.AttackInfo { AttackName = UnitControllerBossMoon2.EAttackName.NeedleCrown, CooldownKey = "crownCooldown", TimestampKey = "crownTimestamp", AvailableToUse = true },
            });

            // The shared armour health, its particle tunnel, the spots and the platforms.
            GameObject armor = EnemiesKit.Child("MoonArmor", go, Vector3.zero);
            // One health entity with 30 HP and no receivers is the armour the controller shares
            // between stages.
            a.ArmorHealth = armor.AddComponent<HealthEntity>();
            EnemiesKit.Fill(a.ArmorHealth, "_maxHP", 30, "_receivers", new DamageReceiver[0], "_showHealText", false);
            GameObject tunnel = EnemiesKit.Child("ArmorTunnel", go, Vector3.zero);
            a.ArmorTunnel = tunnel.AddComponent<ParticleSystem>();
            // The particle tunnel starts inactive.
            tunnel.SetActive(false);
            // With npcX = 10 the idle spot is (6, 4), the armour spot (9, 3) and the moon's spawn
            // (6, 6).
            a.Moon1Idle = EnemiesKit.Child("Moon1Idle", go, new Vector3(npcX - 4f, 4f, 0f)).transform;
            a.Moon1Armor = EnemiesKit.Child("Moon1Armor", go, new Vector3(npcX - 1f, 3f, 0f)).transform;
            Transform moon1Spawn = EnemiesKit.Child("Moon1Spawn", go, new Vector3(npcX - 4f, 6f, 0f)).transform;
            GameObject positions = EnemiesKit.Child("Moon2Positions", go, Vector3.zero);
            BossMoon2PositionController positionController = positions.AddComponent<BossMoon2PositionController>();
            // Two spots 8 units apart with a minimum change range of 1. With npcX = 10 they sit at
            // (2, 4) and (10, 4).
            EnemiesKit.Fill(positionController, "_minimumChangeRange", 1f, "_positions", new[]
            {
                EnemiesKit.Child("Spot1", positions, new Vector3(npcX - 8f, 4f, 0f)).transform,
                EnemiesKit.Child("Spot2", positions, new Vector3(npcX, 4f, 0f)).transform,
            });
            a.Platforms = EnemiesKit.Child("Platforms", go, Vector3.zero);
            // The platforms start inactive.
            a.Platforms.SetActive(false);

            // The arena's camera zone.
            GameObject cameraGo = EnemiesKit.Child("CameraZone", go, Vector3.zero);
            a.Camera = cameraGo.AddComponent<CameraZoneArena>();
            // With npcX = 10 the camera is held to x 0 to 12 and y 0 to 6. The player bounds are 2
            // units wider on each side and 2 higher, at x -2 to 14 and y 0 to 8.
            EnemiesKit.Fill(a.Camera, "_targetPositionTransform", EnemiesKit.Child("CameraTarget", cameraGo, Vector3.zero).transform,
                "_cameraLimitLeftBottom", EnemiesKit.Child("LimitLB", cameraGo, new Vector3(npcX - 10f, 0f, 0f)).transform,
                "_cameraLimitRightTop", EnemiesKit.Child("LimitRT", cameraGo, new Vector3(npcX + 2f, 6f, 0f)).transform,
                "_playerBoundsLeftBottom", EnemiesKit.Child("BoundsLB", cameraGo, new Vector3(npcX - 12f, 0f, 0f)).transform,
                "_playerBoundsRightTop", EnemiesKit.Child("BoundsRT", cameraGo, new Vector3(npcX + 4f, 8f, 0f)).transform);

            // The music starts on Music_Irma1 and has two transitions. The first sets a next loop
            // ID, the second a transition ID, each with no extra layers.
            MusicPlayHorizontal music = EnemiesKit.Child("Music", go, Vector3.zero).AddComponent<MusicPlayHorizontal>();
            EnemiesKit.Fill(music, "_firstLayerID", "Music_Irma1", "_transitions", new[]
            {
                new MusicPlayHorizontal.TransitionProperties { NextLoopID = "Music_Irma2", AdditionalLayers = new string[0] },
                new MusicPlayHorizontal.TransitionProperties { TransitionID = "Music_IrmaEnd", AdditionalLayers = new string[0] },
            });

            // The trees between the stages: a short scene each; the death one marks the boss dead.
            EventTreeSO transition = Tree("IrmaTransition");
            // The transition tree is a single half-second wait, which becomes its start node.
            Node<Event_General_Wait>(transition, "_seconds", 0.5f);
            EventTreeSO death = Tree("IrmaDeath");
            // The death tree runs in order: wait half a second, fire the detach trigger, then set
            // the dead flag.
            NodeInfo wait = Node<Event_General_Wait>(death, "_seconds", 0.5f);
            NodeInfo detach = Node<Event_General_TriggerEntity>(death, "_id", DetachID);
            NodeInfo flag = Node<Event_General_SetFlag>(death, "_key", DeadFlag, "_useBool", true, "_valueBool", true);
            death.CreateNewLink(wait, detach);
            death.CreateNewLink(detach, flag);

            // The controller is added last, after everything it references exists.
            a.Arena = go.AddComponent<BossIrmaArenaController>();
            // Each Receiver call adds a new child under the root, named by its ID. Moon1Idle is
            // reused for the breaker, the needle rain and the shadow spawn, and the shadow prefab
            // is the stage 1 boss prefab itself.
            EnemiesKit.Fill(a.Arena, "_customCamera", a.Camera, "_triggerStartAnim", Receiver(go, StartAnimID), "_triggerStartAudio", Receiver(go, StartAudioID),
                "_triggerDetachIrma", Receiver(go, DetachID), "_musicController", music, "_startSoundID", "Irma_Start",
                "_startMoonMoveDelta", new Vector3(0f, 3f, 0f), "_startMoonMoveLerpCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_startDuration", 1f,
                "_skyTargetColor", Color.red, "_npcSpawner", a.NpcSpawner, "_irma1Prefab", a.Irma1Prefab, "_irmaID", "RedIrma",
                "_moon1Prefab", a.Moon1Prefab, "_moon1SpawnPos", moon1Spawn, "_moon1IdlePos", a.Moon1Idle, "_moon1ArmorPos", a.Moon1Armor,
                "_moonArmorTunnel", a.ArmorTunnel, "_moonArmorHealth", a.ArmorHealth, "_eventTransition", transition, "_transferSoundID", "Irma_Transfer",
                "_moon2Prefab", a.Moon2Prefab, "_moonPositionController", positionController, "_platforms", a.Platforms,
                "_brakerPosition", a.Moon1Idle, "_needleRainPosition", a.Moon1Idle, "_shadowIrmaPrefab", a.Irma1Prefab, "_shadowIrmaSpawnPos", a.Moon1Idle,
                "_onDeathEvent", death, "_transiDeathSoundID", "Irma_Death");
            // Activating the root enables the arena with all its fields set.
            go.SetActive(true);
            return a;
        }

        /// <summary>The moon's homing shot: a body without gravity, a small solid box, and a damager that hurts the player.</summary>
        public static BossIrmaMoonHomingProjectile HomingPrefab(int damage)
        {
            // The damager child starts inactive and the solid box starts disabled, so a fresh shot
            // can neither hurt nor collide until something enables them.
            GameObject go = EnemiesKit.ProjectilePrefab("HomingProjectile", damage, out Rigidbody2D body, out DamagingTrigger damager);
            damager.gameObject.SetActive(false);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.1f, 0.1f);
            box.enabled = false;
            // The hurt box child takes hits on the projectile. Its effect and blood arrays are
            // empty, so it has nothing to spawn.
            GameObject hurt = EnemiesKit.Child("HurtBox", go, Vector3.zero);
            ProjectileDamageReceiver receiver = hurt.AddComponent<ProjectileDamageReceiver>();
            EnemiesKit.Fill(receiver, "_onHitEffects", new Transform[0], "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0]);
            BossIrmaMoonHomingProjectile projectile = go.AddComponent<BossIrmaMoonHomingProjectile>();
            // The shot moves at speed 6 and turns at most 360 per unit of its turn rate, with no
            // explode sounds.
            EnemiesKit.Fill(projectile, "_rb", body, "_physicsCollider", box, "_damager", damager.gameObject, "_projectileDamageReceiver", receiver,
                "_speed", 6f, "_maxTurnRate", 360f, "_explodeSoundIDs", new string[0]);
            return projectile;
        }

        /// <summary>
        /// The moon's needle: it turns to its target while its anticipation sheet loops, then flies
        /// at where the target was, its solid box waking only near that point.
        /// </summary>
        public static BossIrmaMoonNeedle NeedlePrefab(int damage, GameObject explosion)
        {
            // Unlike the homing shot, the needle's damager stays active and only its solid box
            // starts disabled.
            GameObject go = EnemiesKit.ProjectilePrefab("Needle", damage, out Rigidbody2D body, out DamagingTrigger damager);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.1f, 0.1f);
            box.enabled = false;
            GameObject renderer = EnemiesKit.Child("Renderer", go, Vector3.zero);
            SpriteRenderer sprite = renderer.AddComponent<SpriteRenderer>();
            // Both sheet controllers sit on the same renderer object. Anticipation cycles two
            // sprites every 0.1 and starts enabled. The one-sprite fly sheet starts disabled.
            SpritesheetController anticipation = renderer.AddComponent<SpritesheetController>();
            EnemiesKit.Fill(anticipation, "_spriteArray", new[] { new Sprite(), new Sprite() }, "_interval", 0.1f, "_loop", true);
            SpritesheetController fly = renderer.AddComponent<SpritesheetController>();
            EnemiesKit.Fill(fly, "_spriteArray", new[] { new Sprite() }, "_loop", true);
            fly.enabled = false;
            BossIrmaMoonNeedle needle = go.AddComponent<BossIrmaMoonNeedle>();
            // A lifetime range of (3, 3) gives every needle the same lifetime of 3.
            EnemiesKit.Fill(needle, "_lifeTimeRandom", new Vector2(3f, 3f), "_speed", 6f, "_rendererTransform", renderer.transform, "_explosionPrefab", explosion,
                "_anticipAnimation", anticipation, "_flyAnimation", fly, "_spriteRenderer", sprite, "_staticSprite", new Sprite(), "_rb", body,
                "_collisionCollider", box, "_damagingTrigger", damager, "_hitSoundIDs", new string[0], "_dieSoundIDs", new string[0]);
            return needle;
        }

        /// <summary>The moon's healing shot: a homing shot whose healing trigger mends the boss it reaches.</summary>
        public static BossIrmaMoonHomingProjectile HealingPrefab(int heal)
        {
            // A healing shot is a homing shot built with 0 damage, with a healing child added on
            // top.
            BossIrmaMoonHomingProjectile projectile = HomingPrefab(0);
            GameObject child = EnemiesKit.Child("Healing", projectile.gameObject, Vector3.zero);
            BoxCollider2D box = child.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            // The healing box is 0.8 across, eight times the 0.1 solid box, and it is a trigger.
            box.size = new Vector2(0.8f, 0.8f);
            HealingTrigger healing = child.AddComponent<HealingTrigger>();
            // The heal mask is the enemy layer, so the heal aims at the boss's side.
            healing.MaskDamageType = EnemiesKit.EnemyLayer;
            EnemiesKit.Fill(healing, "_properties", new HealingTriggerProperties { HealAmount = heal }, "_modifiersToApply", new List<UnitModifierBase>());
            // The trigger is set on the projectile after the homing fields, so the projectile
            // holds both its damager and its healer.
            EnemiesKit.Fill(projectile, "_healingTrigger", healing);
            return projectile;
        }

        /// <summary>
        /// A unit prefab laid out as the enemy kit lays it out, with the boss's own health,
        /// receiver and animator kinds; the body floats.
        /// </summary>
        public static TController Unit<TController, TPawn, THealth, TReceiver, TAnimator>(string name, BehaviourSO behaviour, int maxHP)
            where TController : UnitController
            where TPawn : UnitPawn
            where THealth : HealthEntity
            where TReceiver : DamageReceiver
            where TAnimator : UnitAnimatorController
        {
            // Delegates unchanged to the enemy kit's prefab builder, passing along all five
            // component kinds.
            return EnemiesKit.EnemyPrefab<TController, TPawn, THealth, TReceiver, TAnimator>(name, behaviour, maxHP);
        }

        /// <summary>A one-state graph holding the given flags (and the airborne units' own) at 0.</summary>
        public static BehaviourSO Graph(params string[] flags)
        {
            // A graph with one state named Fight.
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            graph.State("Fight");
            // The four kit keys are appended after the caller's flags. Graph() with no arguments
            // still seeds four keys, and Graph("a") seeds five.
            List<string> keys = new List<string>(flags) { "_spawnPosX", "_spawnPosY", "_spawnTooFar", "_shouldCheckBlocked" };
            foreach (string key in keys)
            {
                // Each key starts at 0f. A key passed twice is simply set to 0 twice.
                graph.Behaviour.SetFlag(key, 0f);
            }
            return graph.Behaviour;
        }

        public static EventTreeSO Tree(string name)
        {
            // An unsaved ScriptableObject whose name only labels it. Its nodes are added through
            // Node.
            EventTreeSO tree = ScriptableObject.CreateInstance<EventTreeSO>();
            tree.name = name;
            return tree;
        }

        /// <summary>A node with its serialized fields; the first node of a tree is its start.</summary>
        public static NodeInfo Node<T>(NodeTreeBase tree, params object[] fields) where T : NodeBase
        {
            // The count is read before the node is created. Only a node added to an empty tree
            // becomes the start, and later calls never replace it.
            bool first = tree.Nodes.Count == 0;
            NodeInfo info = tree.CreateNewNode<T>(Vector2.zero);
            // Fields are set as name and value pairs on the created node, not on the NodeInfo
            // wrapper.
            EnemiesKit.Fill(info.Node, fields);
            if (first)
            {
                tree.SetStartingNode(info);
            }
            return info;
        }

        private static TriggerReceiver Receiver(GameObject parent, string id)
        {
            // The receiver's child object and its _id share the same string, so the object's name
            // matches the ID it answers to.
            TriggerReceiver receiver = EnemiesKit.Child(id, parent, Vector3.zero).AddComponent<TriggerReceiver>();
            EnemiesKit.Fill(receiver, "_id", id);
            return receiver;
        }
    }
}
