/*
 * Builds, for tests, the sculptor boss arena out of plain game objects with their serialized
 * fields filled by name through EnemiesKit.Fill, given as alternating name and value pairs. Build
 * is the entry point. It lays the door, music, trigger receivers, camera, mirrors, the First One's
 * health and the spear groups under one inactive root. It then adds the arena controller, hands it
 * fresh prefabs from the builders below, and activates the root last. The Arena object returns the
 * handles a test needs, and EventTree makes the one-node event trees that Build takes for the
 * encounter and the two death moments.
 */
using System.Collections.Generic;
using NodeTree;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Builders for the sculptor's arena as its scene holds it: the sculptor met first as a talking
    /// unit, the boss and the First One as unit prefabs, the mirrors, the spear groups with their
    /// spear prefab, the door, the music, the arena camera and the event trees the arena runs.
    /// </summary>
    internal static class SculptorKit
    {
        /// <summary>
        /// Build gives this id to the receiver wired as the controller's _triggerStartMusic, so a
        /// test or event tree can reach that receiver by this string alone.
        /// </summary>
        public const string MusicTrigger = "SculptorMusic";
        /// <summary>
        /// The id of the receiver wired as the controller's _triggerBossKneel.
        /// </summary>
        public const string KneelTrigger = "SculptorKneel";

        /// <summary>What a test reads back from the arena it built.</summary>
        public sealed class Arena
        {
            /// <summary>
            /// The controller component that Build adds to the arena root; its fields are the ones
            /// Build fills.
            /// </summary>
            public BossSculptorArenaController Controller;
            public UnitSpawner NpcSpawner;
            public Door Door;
            public SculptorMirror[] Mirrors;
            /// <summary>
            /// A stand-alone health of 20 with an empty receiver list, passed to the controller as
            /// the First One's health entity.
            /// </summary>
            public HealthEntity FirstOneHealth;
            public GlobalSpearsGroup SpearsVertical;
            public GlobalSpearsGroup SpearsLateral;
        }

        /// <summary>An event tree of one event, with its serialized fields.</summary>
        public static EventTreeSO EventTree<T>(string name, params object[] fields) where T : EventBase
        {
            // The tree is created in memory rather than loaded from an asset, so each call gives
            // an independent tree.
            EventTreeSO tree = ScriptableObject.CreateInstance<EventTreeSO>();
            tree.name = name;
            NodeInfo info = tree.CreateNewNode<T>(Vector2.zero);
            EnemiesKit.Fill(info.Node, fields);
            // The single node is made the starting node so that running the tree runs this event.
            tree.SetStartingNode(info);
            return tree;
        }

        private static GameObject Obj(string name, Transform parent, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            // worldPositionStays is false, so the position set next is relative to the parent; for
            // example, local -11 under the root at x = 20 lands at world x = 9.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        private static BoxCollider2D Box(GameObject go, Vector2 size, bool isTrigger)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = isTrigger;
            return box;
        }

        /// <summary>The sculptor met before the fight: a talking unit whose zone runs the encounter tree.</summary>
        public static UnitControllerNPCSculptor NpcPrefab(EventTreeSO encounter)
        {
            // One Idle state flagged notCombat is the whole behaviour graph.
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            graph.State("Idle", notCombat: true);
            UnitControllerNPCSculptor prefab = EnemiesKit.EnemyPrefab<UnitControllerNPCSculptor, UnitPawnNPCSculptor>("NpcSculptor", graph.Behaviour);
            // The talk zone is a 3 by 3 trigger one unit above the unit's pivot; PlayerTrigger
            // sits beside the interact controller that runs the encounter tree on enter.
            GameObject zone = Obj("TalkZone", prefab.transform, new Vector3(0f, 1f, 0f));
            Box(zone, new Vector2(3f, 3f), true);
            zone.AddComponent<PlayerTrigger>();
            UnitInteractController interact = zone.AddComponent<UnitInteractController>();
            interact.EventOnEnter = encounter;
            // The prefab is linked to its interact controller and marked friendly.
            EnemiesKit.Fill(prefab, "_interactController", interact, "_isFriendly", true);
            return prefab;
        }

        /// <summary>
        /// The boss: immune with its hurt box off until stage 2, a melee spear (off until stage 2), a
        /// graph that asks for the attacks' availability and holds every flag the controller reads.
        /// </summary>
        public static UnitControllerBossSculptor SculptorPrefab()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            BehaviourStateMachine.State idle = graph.State("Idle");
            // Idle sends updateAttacksAvailability every 0.1 s, which keeps the attack flags below
            // current while the boss idles.
            graph.Update<BehaviourStateMachine.StateActionSendMessageEvent>(idle, "_message", "updateAttacksAvailability", "_interval", 0.1f);
            // Every flag the controller reads is created up front at 0, so the first read finds a
            // value.
            foreach (string key in new[] { "_stage2Started", "_anyMeleeAvailable", "_meleeIndex", "_anyGlobalAvailable", "_globalIndex", "_attackCount", "_paceBreakerQueued" })
            {
                graph.Behaviour.SetFlag(key, 0f);
            }
            // This index flag starts at -1, unlike the others.
            graph.Behaviour.SetFlag("_globalRepeatedIndex", -1f);
            List<UnitControllerBossSculptor.AttackMeleeSettings> melees = new List<UnitControllerBossSculptor.AttackMeleeSettings>();
            // Each melee attack gets its own flag pair named from its enum value, "cd" plus the
            // name at 2 s and "ts" plus the name at 0. If a global attack shared a name with a
            // melee one, the global loop's 8 s would overwrite the same flag.
            foreach (UnitControllerBossSculptor.EMeleeAttacks attack in System.Enum.GetValues(typeof(UnitControllerBossSculptor.EMeleeAttacks)))
            {
                graph.Behaviour.SetFlag("cd" + attack, 2f);
                graph.Behaviour.SetFlag("ts" + attack, 0f);
                melees.Add(new UnitControllerBossSculptor.AttackMeleeSettings { AttackType = attack, FlagCooldown = "cd" + attack, FlagTimestamp = "ts" + attack, AvailableToUse = true });
            }
            List<UnitControllerBossSculptor.AttackGlobalSettings> globals = new List<UnitControllerBossSculptor.AttackGlobalSettings>();
            foreach (UnitControllerBossSculptor.EGlobalAttacks attack in System.Enum.GetValues(typeof(UnitControllerBossSculptor.EGlobalAttacks)))
            {
                graph.Behaviour.SetFlag("cd" + attack, 8f);
                graph.Behaviour.SetFlag("ts" + attack, 0f);
                // Global attacks get an 8 s cooldown, with 3 s before their first use.
                globals.Add(new UnitControllerBossSculptor.AttackGlobalSettings { AttackType = attack, FlagCooldown = "cd" + attack, FlagTimestamp = "ts" + attack, AvailableToUse = true, InitialCooldown = 3f });
            }

            UnitControllerBossSculptor prefab = EnemiesKit.EnemyPrefab<UnitControllerBossSculptor, UnitPawnBossSculptor>("Sculptor", graph.Behaviour);
            // The spear hierarchy is MeleeSpear, then Tip, then Damager, with the damager one unit
            // above the tip, so moving the tip carries the hit box along with it.
            GameObject spear = Obj("MeleeSpear", prefab.transform, new Vector3(0f, 1f, 0f));
            GameObject tip = Obj("Tip", spear.transform, Vector3.zero);
            GameObject damager = Obj("Damager", tip.transform, new Vector3(0f, 1f, 0f));
            // The damager is a 0.4 by 1.5 trigger dealing 5 to the player layer. It starts
            // inactive and is switched on only during a jab.
            Box(damager, new Vector2(0.4f, 1.5f), true);
            DamagingTrigger jab = damager.AddComponent<DamagingTrigger>();
            jab.MaskDamageType = EnemiesKit.PlayerLayer;
            EnemiesKit.Fill(jab, "_properties", new DamageTriggerProperties { Damage = 5 });
            damager.SetActive(false);
            GameObject anticipation = Obj("AnticipationFX", spear.transform, Vector3.zero);
            anticipation.SetActive(false);
            // The jab is triggered within 2.5 units, on a 1 s cooldown. It has a 0.2 s
            // anticipation, a 0.5 s clip with its damager on for 0.3 s, and a linear curve that
            // moves the tip.
            EnemiesKit.Fill(spear.AddComponent<SculptorMeleeSpear>(), "_cooldown", 1f, "_triggerRange", 2.5f,
                "_attackCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_attackAnimDuration", 0.5f, "_damagerEnabledTime", 0.3f,
                "_attackTimeInCurve", 0.3f, "_anticipTime", 0.2f, "_haltAimRange", new Vector2(0.2f, 0.9f),
                "_translateTarget", tip.transform, "_damager", damager, "_anticipFX", anticipation, "_attackSoundID", "Sculptor_Jab");
            spear.SetActive(false);

            // Both Find calls depend on EnemyPrefab having made children named Sprite and HurtBox;
            // Find returns null otherwise.
            SimpleTranslatorCurve translator = prefab.transform.Find("Sprite").gameObject.AddComponent<SimpleTranslatorCurve>();
            EnemiesKit.Fill(prefab.GetComponent<UnitPawnBossSculptor>(), "_damageReceiverCollider", prefab.transform.Find("HurtBox").GetComponent<BoxCollider2D>(),
                "_spear", spear, "_translator", translator);
            // With a repeat chance of 0, random rolls never pick the same global attack twice in a
            // row.
            EnemiesKit.Fill(prefab, "_attacksMeleeSettings", melees.ToArray(), "_attacksGlobalSettings", globals.ToArray(), "_repeatGlobalChance", 0f);
            return prefab;
        }

        /// <summary>The First One: repairs a mirror a tick at a time; its hurt box is off until it heals.</summary>
        public static UnitControllerBossTheFirstOne FirstOnePrefab()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            graph.State("Idle");
            UnitControllerBossTheFirstOne prefab = EnemiesKit.EnemyPrefab<UnitControllerBossTheFirstOne, UnitPawnBossTheFirstOne>("TheFirstOne", graph.Behaviour);
            // Each repair tick adds 10 every 0.5 s. Against the 30 health that Mirror gives, a
            // full repair is three ticks, 1.5 s.
            EnemiesKit.Fill(prefab, "_mirrorRepairTickValue", 10f, "_mirrorRepairTickInterval", 0.5f);
            return prefab;
        }

        /// <summary>A mirror of 30 health that breaks instead of dying, with the spot the First One repairs it from.</summary>
        public static SculptorMirror Mirror(string name, Transform parent, Vector3 position, bool breakOnStage2)
        {
            GameObject go = new GameObject(name);
            // The object stays inactive until it is fully wired, so its components' Awake and
            // OnEnable run only at the end, after every field has been filled.
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            // The position is set in world space after parenting, so a mirror lands at the given
            // point whatever the parent's position.
            go.transform.position = position;
            GameObject sprite = Obj("Sprite", go.transform, Vector3.zero);
            SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
            SpritesheetController sheet = sprite.AddComponent<SpritesheetController>();
            GameObject hurtBox = Obj("HurtBox", go.transform, new Vector3(0f, 1f, 0f));
            // The hurt box is on the HealthSystem layer, and its receiver's mask is set to
            // EnemyLayer.
            hurtBox.layer = LayerMask.NameToLayer("HealthSystem");
            BoxCollider2D hurt = Box(hurtBox, new Vector2(1f, 2f), true);
            UnitModifierController modifiers = go.AddComponent<UnitModifierController>();
            HealthEntity health = go.AddComponent<HealthEntity>();
            DamageReceiver receiver = hurtBox.AddComponent<DamageReceiver>();
            receiver.MaskDamageType = EnemiesKit.EnemyLayer;
            EnemiesKit.Fill(modifiers, "_damageReceiver", receiver);
            // The hit-effect and blood lists are given empty arrays rather than left unset.
            EnemiesKit.Fill(receiver, "_healthEntity", health, "_modifierController", modifiers, "_onHitEffects", new Transform[0],
                "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0]);
            EnemiesKit.Fill(health, "_maxHP", 30, "_receivers", new[] { receiver }, "_healthbarPosition", Obj("HealthbarPos", go.transform, new Vector3(0f, 2.5f, 0f)).transform);
            GameObject healing = Obj("HealingFX", go.transform, Vector3.zero);
            healing.SetActive(false);
            GameObject spawnFx = Obj("SpawnFX", go.transform, Vector3.zero);
            spawnFx.SetActive(false);
            SculptorMirror mirror = go.AddComponent<SculptorMirror>();
            // The mirror starts Nominal. The First One's repair spot is 1.5 units to its right,
            // and breakOnStage2 passes straight through.
            EnemiesKit.Fill(mirror, "_startingState", SculptorMirror.EMirrorState.Nominal, "_healthEntity", health, "_damageReceiverCollider", hurt,
                "_spriteRenderer", renderer, "_spriteSheetController", sheet, "_brokenSprite", new Sprite(),
                "_inactiveSprite", new Sprite(),
                "_theFirstOnePosition", Obj("FirstOneSpot", go.transform, new Vector3(1.5f, 0f, 0f)).transform,
                "_spawnSettings", new SculptorMirror.SpawnSetting[0], "_breakOnStage2", breakOnStage2,
                "_spawnFx", spawnFx, "_healSoundID", new[] { "Mirror_Heal" }, "_healingFX", healing, "_breakSoundID", "Mirror_Break");
            go.SetActive(true);
            return mirror;
        }

        /// <summary>An arena spear: anticipates, then flies along its up axis; its damager, wider than its tip, hurts the player.</summary>
        public static SculptorArenaSpear SpearPrefab()
        {
            GameObject go = Engine.CreatePrefab("ArenaSpear");
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            // Zero gravity keeps the body on the line set by its rotation.
            body.gravityScale = 0f;
            BoxCollider2D collision = Box(go, new Vector2(0.2f, 0.2f), false);
            GameObject anticipation = Obj("AnticipationFX", go.transform, Vector3.zero);
            anticipation.SetActive(false);
            DamagingTrigger damager = EnemiesKit.DamagerChild(go, 10);
            // The damager is 1.2 by 1.2 against a 0.2 by 0.2 collision box, six times as wide, so
            // it can hurt the player without the spear's body touching it.
            damager.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
            damager.gameObject.SetActive(false);
            GameObject hittable = Obj("ProjectileReceiver", go.transform, Vector3.zero);
            ProjectileDamageReceiver receiver = hittable.AddComponent<ProjectileDamageReceiver>();
            SpritesheetController despawn = go.AddComponent<SpritesheetController>();
            // The despawn sheet is disabled until the spear despawns.
            despawn.enabled = false;
            SculptorArenaSpear spear = go.AddComponent<SculptorArenaSpear>();
            // The spear starts at speed 6 with 0.05 acceleration after 0.2 s of anticipation.
            EnemiesKit.Fill(spear, "_anticipationFX", anticipation, "_anticipationTime", 0.2f, "_speed", 6f, "_acceleration", 0.05f,
                "_rb", body, "_collisionCollider", collision, "_damagingTrigger", damager, "_spriteRenderer", go.AddComponent<SpriteRenderer>(),
                "_projectileDamageReceiver", receiver, "_despawnAnimation", despawn, "_despawnSoundID", "Spear_Despawn");
            return spear;
        }

        /// <summary>A timed spear group: one spear per spawn point (pointing down), fired one after another.</summary>
        public static GlobalSpearsGroup Spears(string name, Transform parent, SculptorArenaSpear prefab, params Vector3[] spawnPoints)
        {
            // 180 degrees points the spawn points, and so the spears, downward.
            return Spears(name, parent, prefab, 180f, spawnPoints);
        }

        /// <summary>A timed spear group whose spears point at the given angle (0 is up, 90 left).</summary>
        public static GlobalSpearsGroup Spears(string name, Transform parent, SculptorArenaSpear prefab, float angle, params Vector3[] spawnPoints)
        {
            GameObject go = Obj(name, parent, Vector3.zero);
            Transform[] points = new Transform[spawnPoints.Length];
            // Spawn points are named Spawn0, Spawn1 and so on in argument order, each placed at
            // its world point and turned about z by the angle.
            for (int i = 0; i < spawnPoints.Length; i++)
            {
                points[i] = Obj("Spawn" + i, go.transform, Vector3.zero).transform;
                points[i].position = spawnPoints[i];
                points[i].rotation = Quaternion.Euler(0f, 0f, angle);
            }
            GlobalSpearsGroup group = go.AddComponent<GlobalSpearsGroup>();
            // Groups fire on time, after a 0.2 s initial delay and a 0.1 s interval, with no
            // player triggers.
            EnemiesKit.Fill(group, "_spawnPositions", points, "_triggers", new PlayerTrigger[0], "_spearPrefab", prefab,
                "_triggerType", GlobalSpearsGroup.ETriggerType.Time, "_initialDelay", 0.2f, "_interval", 0.1f);
            return group;
        }

        /// <summary>
        /// The arena from x = 10 to 30 on ground at y = 0: the sculptor met at x = 14 by a spawner, an
        /// entrance door at x = 9 standing open, two mirrors (the second breaks for stage 2), the
        /// spear groups above, music with its two transitions, the arena camera and the trigger
        /// receivers the event trees fire. The spawner spawns on the next frame.
        /// </summary>
        public static Arena Build(EventTreeSO encounter, EventTreeSO beforeFirstOneDeath, EventTreeSO onSculptorDeath)
        {
            Arena arena = new Arena();
            GameObject root = new GameObject("SculptorArena");
            // The root stays inactive while its children and the controller are wired, and wakes
            // at the end. Children's local offsets count from x = 20.
            root.SetActive(false);
            root.transform.position = new Vector3(20f, 0f, 0f);

            // The spawner is not under the root, so its x = 14 is a world position.
            arena.NpcSpawner = EnemiesKit.Spawner(NpcPrefab(encounter), new Vector2(14f, 0f));

            GameObject doorGo = Obj("DoorEntrance", root.transform, new Vector3(-11f, 0f, 0f));
            GameObject solid = Obj("Solid", doorGo.transform, Vector3.zero);
            GameObject spikesLeft = Obj("SpikesLeft", doorGo.transform, Vector3.zero);
            GameObject spikesRight = Obj("SpikesRight", doorGo.transform, Vector3.zero);
            arena.Door = doorGo.AddComponent<Door>();
            // The door starts open and needs no keys; its collider is a 0.5 by 3 solid box.
            EnemiesKit.Fill(arena.Door, "_collider", Box(solid, new Vector2(0.5f, 3f), false), "_doorSliding", Obj("Sliding", doorGo.transform, Vector3.zero).transform,
                "_spikesLeft", spikesLeft, "_spikesRight", spikesRight, "_requiredKeys", new PlayerItemBaseSO[0], "_startOpen", true, "_soundClose", "Door_Close");

            MusicPlayHorizontal music = Obj("Music", root.transform, Vector3.zero).AddComponent<MusicPlayHorizontal>();
            // The music starts on Sculptor_Stage1. The first transition plays the sting into
            // Stage2, and the second, with no transition id, goes straight to Sculptor_End.
            EnemiesKit.Fill(music, "_firstLayerID", "Sculptor_Stage1", "_additionalLayersFadeTime", 0.5f, "_transitions", new[]
            {
                new MusicPlayHorizontal.TransitionProperties { TransitionID = "Sculptor_Sting", NextLoopID = "Sculptor_Stage2", PreviousLoopFadeoutDuration = 0.3f, AdditionalLayers = new string[0] },
                new MusicPlayHorizontal.TransitionProperties { NextLoopID = "Sculptor_End", PreviousLoopFadeoutDuration = 0.3f, AdditionalLayers = new string[0] },
            });
            TriggerReceiver musicTrigger = Obj("MusicTrigger", root.transform, Vector3.zero).AddComponent<TriggerReceiver>();
            EnemiesKit.Fill(musicTrigger, "_id", MusicTrigger);
            TriggerReceiver kneelTrigger = Obj("KneelTrigger", root.transform, Vector3.zero).AddComponent<TriggerReceiver>();
            EnemiesKit.Fill(kneelTrigger, "_id", KneelTrigger);

            GameObject cameraGo = Obj("ArenaCamera", root.transform, Vector3.zero);
            CameraZoneArena camera = cameraGo.AddComponent<CameraZoneArena>();
            // Relative to the root, the player bounds cover world x 10 to 30 and y -2 to 8, and
            // the camera limits cover x 16 to 24 and y 2 to 4.
            EnemiesKit.Fill(camera, "_targetPositionTransform", Obj("Target", cameraGo.transform, new Vector3(0f, 3f, 0f)).transform,
                "_playerBoundsLeftBottom", Obj("PlayerLB", cameraGo.transform, new Vector3(-10f, -2f, 0f)).transform,
                "_playerBoundsRightTop", Obj("PlayerRT", cameraGo.transform, new Vector3(10f, 8f, 0f)).transform,
                "_cameraLimitLeftBottom", Obj("CameraLB", cameraGo.transform, new Vector3(-4f, 2f, 0f)).transform,
                "_cameraLimitRightTop", Obj("CameraRT", cameraGo.transform, new Vector3(4f, 4f, 0f)).transform);

            // Mirror places in world space, so these sit at x = 12 and 28; only the right one
            // breaks for stage 2.
            arena.Mirrors = new[]
            {
                Mirror("MirrorLeft", root.transform, new Vector3(12f, 0f, 0f), false),
                Mirror("MirrorRight", root.transform, new Vector3(28f, 0f, 0f), true),
            };
            GameObject firstOneHealth = Obj("TheFirstOneHealth", root.transform, Vector3.zero);
            arena.FirstOneHealth = firstOneHealth.AddComponent<HealthEntity>();
            EnemiesKit.Fill(arena.FirstOneHealth, "_maxHP", 20, "_receivers", new DamageReceiver[0]);

            // One spear prefab is shared by all four groups.
            SculptorArenaSpear spear = SpearPrefab();
            arena.SpearsVertical = Spears("SpearsVertical", root.transform, spear, new Vector3(17f, 4f, 0f), new Vector3(20f, 4f, 0f));
            GlobalSpearsGroup fan = Spears("SpearsFan", root.transform, spear, new Vector3(22f, 6f, 0f));
            GlobalSpearsGroup horizontal = Spears("SpearsHorizontal", root.transform, spear, new Vector3(24f, 6f, 0f));
            // The lateral spears wait in the wall until the player runs past their trigger far right.
            arena.SpearsLateral = Spears("SpearsLateral", root.transform, spear, 90f, new Vector3(31f, 1f, 0f));
            // The trigger sits at local 9, which is world x = 29, inside the arena's right end.
            GameObject lateralTrigger = Obj("LateralTrigger", root.transform, new Vector3(9f, 1f, 0f));
            Box(lateralTrigger, new Vector2(1f, 2f), true);
            // This Fill runs after Spears and replaces the group's Time trigger type and empty
            // trigger list with the collision trigger.
            EnemiesKit.Fill(arena.SpearsLateral, "_triggers", new[] { lateralTrigger.AddComponent<PlayerTrigger>() }, "_triggerType", GlobalSpearsGroup.ETriggerType.CollisionTrigger);

            // The controller is added last so that every object it is given already exists.
            arena.Controller = root.AddComponent<BossSculptorArenaController>();
            // The mirror repair cooldown range of 1 to 1 makes it a fixed 1 s. The 1000 s garden
            // wait keeps that phase from starting during a test. The jump limits sit at world x 11
            // and 29, the fly position at (20, 5), and the boomerang spears are an empty list. The
            // sculptor, First One and angel prefabs are built new on every call.
            EnemiesKit.Fill(arena.Controller, "_npcEncounterSpawner", arena.NpcSpawner, "_customCamera", camera, "_doorEntrance", arena.Door,
                "_musicController", music, "_triggerStartMusic", musicTrigger,
                "_mirrors", arena.Mirrors, "_sculptorPrefab", SculptorPrefab(), "_sculptorID", "boss_sculptor",
                "_sculptorSpawnPos", Obj("SculptorSpawn", root.transform, new Vector3(4f, 0f, 0f)).transform,
                "_theFirstOneHealthEntity", arena.FirstOneHealth, "_theFirstOnePrefab", FirstOnePrefab(), "_theFirstOneID", "boss_first_one",
                "_mirrorRepairCooldownRange", new Vector2(1f, 1f),
                "_wandaJumpLimitLeft", Obj("JumpLeft", root.transform, new Vector3(-9f, 0f, 0f)).transform,
                "_wandaJumpLimitRight", Obj("JumpRight", root.transform, new Vector3(9f, 0f, 0f)).transform,
                "_gardenInitialWait", 1000f, "_tentacleSpawnPosY", root.transform,
                "_eventBeforeTheFirstOneDeath", beforeFirstOneDeath,
                "_spearsVertical", arena.SpearsVertical, "_spearsFan", fan, "_spearsHorizontal", horizontal,
                "_spearsLateral", new[] { arena.SpearsLateral }, "_spearsBoomerang", new GlobalSpearsGroup[0], "_angelPrefab", AngelPrefab().gameObject,
                "_paceBreakerSculptorFlyPos", Obj("FlyPos", root.transform, new Vector3(0f, 5f, 0f)).transform,
                "_paceBreakerSculptorLandPos", Obj("LandPos", root.transform, Vector3.zero).transform,
                "_paceBreakerLateralSpears", horizontal,
                "_eventOnSculptorDeath", onSculptorDeath, "_triggerBossKneel", kneelTrigger);
            // Activating the root wakes every component under it at once, all fields already
            // filled.
            root.SetActive(true);
            return arena;
        }

        /// <summary>The angel the sculptor summons through a mirror: a plain unit.</summary>
        public static UnitController AngelPrefab()
        {
            // The angel has a single Idle state and the base controller and pawn types.
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            graph.State("Idle");
            return EnemiesKit.EnemyPrefab<UnitController, UnitPawn>("Angel", graph.Behaviour);
        }
    }
}
