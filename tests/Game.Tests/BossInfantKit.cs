using System.Collections.Generic;
using BehaviourStateMachine;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Builders for the infant boss: its unit prefab (the boss's own health, receivers, animator and
    /// pawn in place of the plain ones), its projectiles, the arena as a level holds it (spawn
    /// trigger, camera zone and bounds, falling platforms, doors, side damagers, music) and the
    /// position controller that hands out its flying spots.
    /// </summary>
    internal static class BossInfantKit
    {
        public const string DefeatedFlag = "boss_infant_defeated";
        public const string DeathEventFlag = "boss_infant_after";

        /// <summary>What the arena holds, for the test to read.</summary>
        public sealed class Arena
        {
            public BossInfantArenaController Controller;
            public PlayerTrigger SpawnTrigger;
            public GameObject SideDamager;
            public Transform CamBoundsLB;
            public Transform CamBoundsLB_Stage1;
            public CameraZoneArena CameraZone;
            public BossInfantCameraController CameraController;
            public MusicPlayHorizontal Music;
            public readonly List<string> Triggered = new List<string>();
            public TriggerReceiver[] Platforms;
        }

        /// <summary>
        /// The boss's graph: it waits for its intro, then hovers, asking for a new spot every few
        /// seconds; a queued scream switches to the scream state (which clears the flag) until the
        /// scream clip ends, and the
        /// stage flag past 0 grounds it.
        /// </summary>
        public static BehaviourSO Behaviour()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State hover = graph.State("Hover");
            graph.Update<StateActionSendMessageEvent>(hover, "_message", "s0changePos", "_interval", 4f);
            State scream = graph.State("Scream");
            graph.Enter<StateActionSetFlag>(scream, "_key", "screamQueued", "_setType", StateActionSetFlag.EFlagSetType.FixedValue, "_valueFixed", 0f, "_interval", 0f);
            graph.Enter<StateActionAnimatorTrigger>(scream, "_triggerName", "doScream", "_triggerOneFrame", true);
            graph.Update<StateActionWaitForStateTrigger>(scream, "_trigger", EventInput.EStateTrigger.OnAttackComplete);
            State grounded = graph.State("Grounded");
            graph.Enter<StateActionAnimatorTrigger>(grounded, "_triggerName", "doStage1", "_triggerOneFrame", true);

            graph.When<QueryCheckFlag>(graph.Link(hover, scream), "_key", "screamQueued", "_condition", QueryCheckFlag.ECondition.Greater, "_value", 0.5f);
            graph.Link(scream, hover, requireCompleted: true);
            graph.When<QueryCheckFlag>(graph.Link(hover, grounded), "_key", "stage", "_condition", QueryCheckFlag.ECondition.Greater, "_value", 0.5f);
            return graph.Behaviour;
        }

        /// <summary>
        /// The boss prefab as the unit prefabs are laid out, with the boss's own parts: a hurt box
        /// and a spike receiver (both the boss's receivers), three orbits for its small projectiles,
        /// a death statue; 100 health, a scream after 15 damage kept 5 s, no jitter in its flight.
        /// The boss's behaviour waits for the intro; a clone's runs at once.
        /// </summary>
        public static T BossPrefab<T>(string name, bool isClone, params object[] controllerFields) where T : UnitControllerBossInfant
        {
            GameObject unit = Engine.CreatePrefab(name);
            unit.layer = LayerMask.NameToLayer("Enemy");
            GameObject sprite = EnemiesKit.Child("Sprite", unit, Vector3.zero);
            GameObject raycastTarget = EnemiesKit.Child("RaycastTarget", unit, new Vector3(0f, 0.8f, 0f));
            GameObject groundTrigger = EnemiesKit.Child("GroundTrigger", unit, Vector3.zero);
            GameObject hurtBox = EnemiesKit.Child("HurtBox", unit, new Vector3(0f, 0.8f, 0f));
            hurtBox.layer = LayerMask.NameToLayer("HealthSystem");
            GameObject spikes = EnemiesKit.Child("SpikeReceiver", unit, new Vector3(0f, 0.8f, 0f));
            spikes.layer = hurtBox.layer;
            GameObject attacks = EnemiesKit.Child("Attacks", unit, Vector3.zero);
            Transform[] orbits = new Transform[3];
            for (int i = 0; i < orbits.Length; i++)
            {
                orbits[i] = EnemiesKit.Child("Orbit" + i, unit, new Vector3(i - 1f, 2f, 0f)).transform;
            }

            Rigidbody2D body = unit.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            BoxCollider2D physics = unit.AddComponent<BoxCollider2D>();
            physics.size = new Vector2(1.5f, 1.5f);
            physics.offset = new Vector2(0f, 0.75f);
            physics.enabled = false;
            BoxCollider2D ground = groundTrigger.AddComponent<BoxCollider2D>();
            ground.isTrigger = true;
            ground.size = new Vector2(0.5f, 0.1f);
            foreach (GameObject box in new[] { hurtBox, spikes })
            {
                BoxCollider2D hurt = box.AddComponent<BoxCollider2D>();
                hurt.isTrigger = true;
                hurt.size = new Vector2(2f, 2f);
            }

            SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
            UnitShaderController shader = sprite.AddComponent<UnitShaderController>();
            EnemiesKit.Fill(shader, "_renderer", renderer, "_defaultSettings", new UnitShaderSettings());

            unit.AddComponent<Animator>();
            UnitAnimatorControllerBossInfant animator = unit.AddComponent<UnitAnimatorControllerBossInfant>();
            EnemiesKit.Fill(animator, "_cameraShakes", new CameraShakeProperties[0], "_slowMoProperties", new UnitAnimatorController.SlowMoProperties[0]);
            unit.AddComponent<RigidbodySimpleLerp>();
            unit.AddComponent<UnitEffectsSpawner>();
            UnitModifierController modifiers = unit.AddComponent<UnitModifierController>();
            HealthEntityBossInfant health = unit.AddComponent<HealthEntityBossInfant>();
            DamageReceiverBossInfant receiver = hurtBox.AddComponent<DamageReceiverBossInfant>();
            DamageReceiverBossInfant spikeReceiver = spikes.AddComponent<DamageReceiverBossInfant>();
            DamagingTriggerGroup damagers = attacks.AddComponent<DamagingTriggerGroup>();

            EnemiesKit.Fill(modifiers, "_damageReceiver", receiver);
            EnemiesKit.Fill(health, "_maxHP", 100, "_receivers", new DamageReceiver[] { receiver, spikeReceiver });
            receiver.MaskDamageType = EnemiesKit.EnemyLayer;
            spikeReceiver.MaskDamageType = EDamageReceiverLayer.Spike;
            foreach (DamageReceiverBossInfant r in new[] { receiver, spikeReceiver })
            {
                EnemiesKit.Fill(r, "_healthEntity", health, "_modifierController", modifiers, "_onHitEffects", new Transform[0],
                    "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0], "_spikeDamageCoeficient", 0.5f);
            }
            EnemiesKit.Fill(damagers, "_modifierController", modifiers, "_healthEntity", health);

            UnitPawnBossInfant pawn = unit.AddComponent<UnitPawnBossInfant>();
            EnemiesKit.Fill(pawn, "_spriteRenderer", renderer, "_behaviourRaycastTarget", raycastTarget.transform, "_physicsCollider", physics,
                "_groundTrigger", ground, "_flippables", new[] { attacks.transform }, "_damageReceiver", receiver,
                "_damagingTriggerGroup", damagers, "_modifierController", modifiers, "_shaderController", shader,
                "_damageReceiverSpikes", spikes, "_fewProjectilesOrbits", orbits, "_fewProjectilesCount", 3,
                "_fewProjectilesSpawnInterval", 0.2f, "_fewProjectilesPostSpawnDelay", 0.5f, "_fewProjectilesShootInterval", 0.2f,
                "_smallProjectilePrefab", SmallProjectilePrefab(), "_targetPositionRandomizedRadius", 0f, "_flightTargetAddAltitude", 0f,
                "_flightMaxSpeed", 6f, "_speedCoef", 3f);
            EnemiesKit.Fill(receiver, "_unitPawn", pawn);
            EnemiesKit.Fill(spikeReceiver, "_unitPawn", pawn);

            T controller = unit.AddComponent<T>();
            EnemiesKit.Fill(controller, "_behaviourRaycastTarget", raycastTarget.transform, "_behaviourTemplate", Behaviour(),
                "_autoRunBehaviour", isClone, "_isClone", isClone, "_affectedByMoonhunger", false,
                "_screamDmgLimitStage0", new Vector2(15f, 16f), "_screamRetentionTimeStage0", 5f,
                "_screamDmgLimitStage1", new Vector2(30f, 31f), "_screamRetentionTimeStage1", 5f,
                "_deathStatuePrefab", Engine.CreatePrefab("InfantStatue", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            EnemiesKit.Fill(controller, controllerFields);
            EnemiesKit.Fill(damagers, "_unitController", controller);
            return controller;
        }

        /// <summary>
        /// The stage 1 attacks on the boss prefab: the homing projectile held above it, and the two
        /// wide tentacles (each a sprite stretching from the boss, with its damagers for the way
        /// out and back and a spike it leaves on the floor).
        /// </summary>
        public static void AddStage1Attacks(UnitControllerBossInfant boss)
        {
            GameObject go = EnemiesKit.ProjectilePrefab("InfantHomingProjectile", 8, out Rigidbody2D body, out DamagingTrigger damager);
            damager.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
            damager.gameObject.SetActive(false);
            BoxCollider2D solid = go.AddComponent<BoxCollider2D>();
            solid.size = new Vector2(0.1f, 0.1f);
            solid.enabled = false;
            ProjectileDamageReceiver receiver = EnemiesKit.Child("Receiver", go, Vector3.zero).AddComponent<ProjectileDamageReceiver>();
            EnemiesKit.Fill(receiver, "_onHitEffects", new Transform[0], "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0]);
            BossInfantHomingProjectile homing = go.AddComponent<BossInfantHomingProjectile>();
            EnemiesKit.Fill(homing, "_rb", body, "_physicsCollider", solid, "_damager", damager.gameObject, "_projectileDamageReceiver", receiver,
                "_speed", 8f, "_maxTurnRate", 180f, "_lifeTime", 6f);

            Transform spike = Engine.CreatePrefab("InfantSpike").transform;
            GameObject tentacles = EnemiesKit.Child("Tentacles", boss.gameObject, Vector3.zero);
            tentacles.SetActive(false);
            BossInfantWideTentacle[] pair = new BossInfantWideTentacle[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject tentacle = EnemiesKit.Child(i == 0 ? "TentacleRight" : "TentacleLeft", tentacles, Vector3.zero);
                SpriteRenderer renderer = tentacle.AddComponent<SpriteRenderer>();
                pair[i] = tentacle.AddComponent<BossInfantWideTentacle>();
                EnemiesKit.Fill(pair[i], "_bossTransform", boss.transform, "_renderer", renderer, "_expandSpeed", 30f, "_stuckWaitTime", 0.3f,
                    "_retractSpeed", 30f, "_toLeft", i == 1, "_damagerExpand", EnemiesKit.DamagerChild(tentacle, 10).gameObject,
                    "_damagerRetract", EnemiesKit.DamagerChild(tentacle, 10).gameObject, "_spikePrefabs", new[] { spike }, "_spikeSpawnInterval", 3f);
                tentacle.SetActive(false);
            }
            BossInfantWideTentaclesController controller = tentacles.AddComponent<BossInfantWideTentaclesController>();
            EnemiesKit.Fill(controller, "_s1lateralTentacleRight", pair[0], "_s1lateralTentacleLeft", pair[1]);
            tentacles.SetActive(true);
            EnemiesKit.Fill(boss.GetComponent<UnitPawnBossInfant>(), "_homingProjectilePrefab", homing, "_homingProjectileSpawnDelay", 0.6f,
                "_homingProjectileHoldPosition", EnemiesKit.Child("HomingHold", boss.gameObject, new Vector3(0f, 3f, 0f)).transform,
                "_s1lateralTentacles", controller);
        }

        /// <summary>
        /// A small projectile: a body without gravity, its small solid box off until it is shot, a
        /// wider damager child that hurts the player for 6 (so it reaches the player before the
        /// solid box stops on the player's body) and the receiver that the player's attacks can hit.
        /// </summary>
        public static BossInfantSmallProjectile SmallProjectilePrefab()
        {
            GameObject go = EnemiesKit.ProjectilePrefab("InfantSmallProjectile", 6, out Rigidbody2D body, out DamagingTrigger damager);
            damager.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
            damager.gameObject.SetActive(false);
            BoxCollider2D solid = go.AddComponent<BoxCollider2D>();
            solid.size = new Vector2(0.1f, 0.1f);
            solid.enabled = false;
            GameObject receiverGo = EnemiesKit.Child("Receiver", go, Vector3.zero);
            BoxCollider2D receiverBox = receiverGo.AddComponent<BoxCollider2D>();
            receiverBox.isTrigger = true;
            ProjectileDamageReceiver receiver = receiverGo.AddComponent<ProjectileDamageReceiver>();
            receiver.MaskDamageType = EDamageReceiverLayer.Projectiles;
            EnemiesKit.Fill(receiver, "_onHitEffects", new Transform[0], "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0]);
            BossInfantSmallProjectile projectile = go.AddComponent<BossInfantSmallProjectile>();
            EnemiesKit.Fill(projectile, "_rb", body, "_physicsCollider", solid, "_damager", damager.gameObject,
                "_projectileDamageReceiver", receiver, "_speed", 12f, "_lifeTime", 4f);
            return projectile;
        }

        /// <summary>
        /// The flying spots 4 apart along y = 1 between x = 20 and 36 (a new spot is 2 to 9 away),
        /// with the limits that map the player's x onto a clone's spot.
        /// </summary>
        public static BossInfantPositionController Positions()
        {
            GameObject go = new GameObject("BossInfantPositions");
            Transform[] spots = new Transform[5];
            for (int i = 0; i < spots.Length; i++)
            {
                spots[i] = Marker("Spot" + i, go.transform, new Vector2(20f + 4f * i, 1f));
            }
            BossInfantPositionController positions = go.AddComponent<BossInfantPositionController>();
            EnemiesKit.Fill(positions, "_positions", spots, "_stage0pickRange", new Vector2(2f, 9f),
                "_playerLimitLeft", Marker("PlayerLeft", go.transform, new Vector2(18f, 0f)),
                "_playerLimitRight", Marker("PlayerRight", go.transform, new Vector2(38f, 0f)),
                "_cloneLimitLeft", Marker("CloneLeft", go.transform, new Vector2(22f, 5f)),
                "_cloneLimitRight", Marker("CloneRight", go.transform, new Vector2(34f, 5f)));
            return positions;
        }

        /// <summary>
        /// The arena: a spawn trigger around x = 24, the boss spawning at (28, 1), a camera zone
        /// whose bounds move down in stage 1, two platforms that fall, a door, a side damager and
        /// music with a stage transition (one extra layer) and an end.
        /// </summary>
        public static Arena BuildArena(UnitControllerBossInfant bossPrefab, EventTreeSO onDeath)
        {
            Arena arena = new Arena();
            GameObject root = new GameObject("BossInfantArena");
            root.SetActive(false);

            GameObject triggerGo = new GameObject("SpawnTrigger");
            triggerGo.transform.SetParent(root.transform, false);
            triggerGo.transform.position = new Vector3(24f, 1f, 0f);
            BoxCollider2D triggerBox = triggerGo.AddComponent<BoxCollider2D>();
            triggerBox.isTrigger = true;
            triggerBox.size = new Vector2(2f, 4f);
            arena.SpawnTrigger = triggerGo.AddComponent<PlayerTrigger>();

            arena.SideDamager = EnemiesKit.Child("SideDamager", root, new Vector3(18f, 0f, 0f));

            GameObject cameraGo = EnemiesKit.Child("Camera", root, Vector3.zero);
            arena.CameraZone = cameraGo.AddComponent<CameraZoneArena>();
            arena.CamBoundsLB = Marker("CamLB", cameraGo.transform, new Vector2(20f, 2f));
            Transform rt = Marker("CamRT", cameraGo.transform, new Vector2(36f, 8f));
            arena.CamBoundsLB_Stage1 = Marker("CamLB_S1", cameraGo.transform, new Vector2(20f, -2f));
            EnemiesKit.Fill(arena.CameraZone, "_targetPositionTransform", Marker("CamTarget", cameraGo.transform, Vector2.zero),
                "_cameraLimitLeftBottom", arena.CamBoundsLB, "_cameraLimitRightTop", rt,
                "_playerBoundsLeftBottom", Marker("PlayerLB", cameraGo.transform, new Vector2(18f, 0f)),
                "_playerBoundsRightTop", Marker("PlayerRT", cameraGo.transform, new Vector2(38f, 8f)));
            arena.CameraController = cameraGo.AddComponent<BossInfantCameraController>();
            EnemiesKit.Fill(arena.CameraController, "_cameraZone", arena.CameraZone, "_camBoundsLB", arena.CamBoundsLB, "_camBoundsRT", rt,
                "_camBoundsLB_Stage1", arena.CamBoundsLB_Stage1, "_camBoundsRT_Stage1", Marker("CamRT_S1", cameraGo.transform, new Vector2(36f, 4f)),
                "_camBoundsMoveDuration", 1f);

            // The music's loops and layers loop, as the audio data marks them.
            foreach (string id in new[] { "infant_loop0", "infant_loop1", "infant_layer1" })
            {
                AudioController.GetAudioItem(id).Loop = ClockStone.AudioItem.LoopMode.LoopSubitem;
            }
            arena.Music = EnemiesKit.Child("Music", root, Vector3.zero).AddComponent<MusicPlayHorizontal>();
            EnemiesKit.Fill(arena.Music, "_firstLayerID", "infant_loop0", "_transitions", new[]
            {
                new MusicPlayHorizontal.TransitionProperties { NextLoopID = "infant_loop1", AdditionalLayers = new[] { "infant_layer1" } },
                new MusicPlayHorizontal.TransitionProperties { TransitionID = "infant_end", AdditionalLayers = new string[0] },
            });

            arena.Controller = root.AddComponent<BossInfantArenaController>();
            EnemiesKit.Fill(arena.Controller, "_spawnTrigger", arena.SpawnTrigger,
                "_bossSpawnPos", Marker("BossSpawn", root.transform, new Vector2(28f, 1f)),
                "_bossPrefab", bossPrefab, "_saveDataFlag", DefeatedFlag, "_onDeathEvent", onDeath,
                "_sideDamagers", new[] { arena.SideDamager }, "_cameraController", arena.CameraController,
                "_platforms", arena.Platforms = new[] { Receiver("Platform0", null, arena), Receiver("Platform1", null, arena) },
                "_platformsScript", new MovingPlatform[0], "_platformFallInterval", 0.5f,
                "_doors", new[] { Receiver("Door", root, arena) }, "_musicController", arena.Music);
            root.SetActive(true);
            return arena;
        }

        /// <summary>
        /// A scripted receiver (in the arena, or on its own as the level's platforms are) that
        /// notes in the arena's list each time it is triggered.
        /// </summary>
        private static TriggerReceiver Receiver(string name, GameObject parent, Arena arena)
        {
            GameObject go = parent != null ? EnemiesKit.Child(name, parent, Vector3.zero) : new GameObject(name);
            TriggerReceiver receiver = go.AddComponent<TriggerReceiver>();
            EnemiesKit.Fill(receiver, "_id", name);
            receiver.OnReceivedTriggerSimple += () => arena.Triggered.Add(name);
            return receiver;
        }

        public static Transform Marker(string name, Transform parent, Vector2 position)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            return go.transform;
        }

        /// <summary>The arena's death event: a tree of one node that sets a flag.</summary>
        public static EventTreeSO DeathEvent()
        {
            EventTreeSO tree = ScriptableObject.CreateInstance<EventTreeSO>();
            tree.name = "BossInfantDeath";
            NodeTree.NodeInfo info = tree.CreateNewNode<Event_General_SetFlag>(Vector2.zero);
            EnemiesKit.Fill(info.Node, "_key", DeathEventFlag, "_useBool", true, "_valueBool", true);
            tree.SetStartingNode(info);
            return tree;
        }
    }
}
