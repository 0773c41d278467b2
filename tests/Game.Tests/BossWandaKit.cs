using System.Collections.Generic;
using BehaviourStateMachine;
using NodeTree;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The boss Wanda's arena as its level chunk holds it: the spawner of the kneeling NPC, the
    /// tentacle controller with its blocking tentacles, the arena camera, the boss music, the
    /// stage-two jump limits, and the prefabs of both stages, the NPC, the projectile, the
    /// tentacles, the heads and the shed skin. Graphs and event trees are made in code as their
    /// editors make them; the animator's clip events are sent by name by the tests.
    /// </summary>
    internal sealed class WandaArena
    {
        public const string DeadFlag = "Boss/WandaDead";
        public const string EpilogueFlag = "Story/WandaEpilogue";
        public const string NpcStageFlag = "DP/WandaBossStage";

        public BossWandaArenaController Arena;
        public UnitSpawner SpawnerNPC;
        public BossWandaTentacleController Tentacles;
        public Animator[] Blocking;
        public CameraZoneArena Camera;
        public MusicPlayHorizontal Music;

        /// <summary>
        /// Builds the arena switched off (as the chunk scene holds it) around the NPC's spawner at
        /// npcX on ground level, then switches it on, as the chunk loads.
        /// </summary>
        public static WandaArena Load(float npcX)
        {
            WandaArena w = new WandaArena();
            GameObject root = new GameObject("BossWandaArena");
            root.SetActive(false);

            GameObject spawner = EnemiesKit.Child("SpawnerNPC", root, new Vector3(npcX, 0f, 0f));
            spawner.SetActive(false);
            w.SpawnerNPC = EnemiesKit.Fill(spawner.AddComponent<UnitSpawner>(), "_unitPrefab", BuildNpcPrefab());

            GameObject tentacles = EnemiesKit.Child("Tentacles", root, Vector3.zero);
            w.Blocking = new[] { Blocker(tentacles, npcX - 12f), Blocker(tentacles, npcX + 12f) };
            w.Tentacles = EnemiesKit.Fill(tentacles.AddComponent<BossWandaTentacleController>(), "_tentaclePrefab", TentaclePrefab(),
                "_stage1ChanceTripleSpawn", 0f, "_stage1CooldownRange", new Vector2(1f, 1f), "_stage1SingleEnemySpawnChance", 0f,
                "_stage2GardenTentacleAmountRandom", new Vector2Int(3, 4), "_stage2GardenTimeInterval", 0.2f,
                "_boundLT", EnemiesKit.Child("BoundLT", root, new Vector3(npcX - 10f, 6f, 0f)).transform,
                "_boundRB", EnemiesKit.Child("BoundRB", root, new Vector3(npcX + 10f, 0f, 0f)).transform, "_blockingTentacles", w.Blocking);

            GameObject camera = EnemiesKit.Child("ArenaCamera", root, Vector3.zero);
            w.Camera = EnemiesKit.Fill(camera.AddComponent<CameraZoneArena>(),
                "_targetPositionTransform", EnemiesKit.Child("Target", camera, new Vector3(npcX, 3f, 0f)).transform,
                "_playerBoundsLeftBottom", EnemiesKit.Child("PlayerLB", camera, new Vector3(npcX - 10f, 0f, 0f)).transform,
                "_playerBoundsRightTop", EnemiesKit.Child("PlayerRT", camera, new Vector3(npcX + 10f, 6f, 0f)).transform,
                "_cameraLimitLeftBottom", EnemiesKit.Child("CameraLB", camera, new Vector3(npcX - 3f, 3f, 0f)).transform,
                "_cameraLimitRightTop", EnemiesKit.Child("CameraRT", camera, new Vector3(npcX + 3f, 3f, 0f)).transform);

            foreach (string id in new[] { "Wanda_Loop1", "Wanda_Loop2", "Wanda_End" })
            {
                AudioController.GetAudioItem(id).Loop = ClockStone.AudioItem.LoopMode.LoopSubitem;
            }
            w.Music = EnemiesKit.Fill(EnemiesKit.Child("Music", root, Vector3.zero).AddComponent<MusicPlayHorizontal>(),
                "_firstLayerID", "Wanda_Loop1", "_additionalLayersFadeTime", 0.5f, "_transitions", new[]
                {
                    new MusicPlayHorizontal.TransitionProperties { NextLoopID = "Wanda_Loop2", PreviousLoopFadeoutDuration = 0.3f, AdditionalLayers = new string[0] },
                    new MusicPlayHorizontal.TransitionProperties { NextLoopID = "Wanda_End", PreviousLoopFadeoutDuration = 0.3f, AdditionalLayers = new string[0] },
                });

            w.Arena = EnemiesKit.Fill(root.AddComponent<BossWandaArenaController>(), "_spawnerNPC", w.SpawnerNPC,
                "_eventPreTransformBoss", Tree<Event_General_Wait>("WandaPreTransform", "_seconds", 0.5f),
                "_onDeathEvent", Tree<Event_General_SetFlag>("WandaDeath", "_key", EpilogueFlag, "_useBool", true, "_valueBool", true),
                "_prefabWanda1", Wanda1Prefab(), "_prefabWanda2", Wanda2Prefab(), "_tentacleController", w.Tentacles, "_customCamera", w.Camera,
                "_wanda2JumpLimitLeft", EnemiesKit.Child("JumpLimitL", root, new Vector3(npcX - 8f, 0f, 0f)).transform,
                "_wanda2JumpLimitRight", EnemiesKit.Child("JumpLimitR", root, new Vector3(npcX + 8f, 0f, 0f)).transform,
                "_musicController", w.Music, "_onWandaDeadSetFlag", DeadFlag);
            root.SetActive(true);
            return w;
        }

        /// <summary>An arena wall tentacle, hidden until the fight closes the arena.</summary>
        private static Animator Blocker(GameObject parent, float x)
        {
            GameObject go = new GameObject("BlockingTentacle");
            go.transform.SetParent(parent.transform, false);
            go.transform.position = new Vector3(x, 0f, 0f);
            go.SetActive(false);
            return go.AddComponent<Animator>();
        }

        // ---- event trees ----

        /// <summary>A one-event tree: the event, with its serialized fields, is its start.</summary>
        private static EventTreeSO Tree<T>(string name, params object[] fields) where T : EventBase
        {
            EventTreeSO tree = ScriptableObject.CreateInstance<EventTreeSO>();
            tree.name = name;
            NodeInfo info = tree.CreateNewNode<T>(Vector2.zero);
            EnemiesKit.Fill(info.Node, fields);
            tree.SetStartingNode(info);
            return tree;
        }

        // ---- prefabs ----

        /// <summary>
        /// The NPC: unkillable, its hurt box off until the dialogue stage flag is set, and the talk
        /// area whose event tree (the dialogue's end) sets that flag.
        /// </summary>
        private static UnitControllerNPCWanda BuildNpcPrefab()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            graph.State("Idle", notCombat: true);
            UnitControllerNPCWanda npc = EnemiesKit.EnemyPrefab<UnitControllerNPCWanda, UnitPawn>("WandaNPC", graph.Behaviour);
            GameObject hurtBox = npc.transform.Find("HurtBox").gameObject;
            hurtBox.SetActive(false);
            GameObject talk = EnemiesKit.Child("Talk", npc.gameObject, new Vector3(0f, 1f, 0f));
            BoxCollider2D area = talk.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            area.size = new Vector2(3f, 2f);
            talk.AddComponent<PlayerTrigger>();
            UnitInteractController interact = talk.AddComponent<UnitInteractController>();
            interact.EventOnEnter = Tree<Event_General_SetFlag>("WandaTalk", "_key", NpcStageFlag, "_useFloat", true, "_valueFloat", 1f);
            EnemiesKit.Fill(npc, "_damageReceiver", hurtBox.GetComponent<DamageReceiver>(), "_interactController", interact);
            return npc;
        }

        /// <summary>Stage one: faces the player; its cast clip throws the projectile from its hand.</summary>
        private static UnitControllerBossWanda1 Wanda1Prefab()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State fight = graph.State("Fight");
            graph.Update<StateActionFacePlayer>(fight, "_interval", 0.1f);
            UnitControllerBossWanda1 wanda = EnemiesKit.EnemyPrefab<UnitControllerBossWanda1, UnitPawnWanda1>("Wanda1", graph.Behaviour);
            GameObject hand = EnemiesKit.Child("Hand", wanda.transform.Find("Attacks").gameObject, new Vector3(0.8f, 0f, 0f));
            SpriteRenderer outline = EnemiesKit.Child("SpriteOut", wanda.gameObject, Vector3.zero).AddComponent<SpriteRenderer>();
            EnemiesKit.Fill(wanda.GetComponent<UnitPawnWanda1>(), "_projectilePrefab", ProjectilePrefab(), "_projectileShootPosition", hand.transform,
                "_rendererOut", outline);
            return wanda;
        }

        /// <summary>
        /// Wanda's orb: flies level, bursts by the player (its blast, off until then, hurts the
        /// player for 15) at the blast height, which is the player's hurt box here.
        /// </summary>
        private static BossWanda1Projectile ProjectilePrefab()
        {
            GameObject go = EnemiesKit.ProjectilePrefab("WandaOrb", 15, out Rigidbody2D body, out DamagingTrigger blast);
            ((BoxCollider2D)blast.GetComponent<Collider2D>()).size = new Vector2(2f, 2f);
            // The blast keeps its own (kinematic) body: the orb's body stops simulating as it bursts.
            blast.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            blast.gameObject.SetActive(false);
            GameObject near = EnemiesKit.Child("ExplodeTrigger", go, Vector3.zero);
            BoxCollider2D nearBox = near.AddComponent<BoxCollider2D>();
            nearBox.isTrigger = true;
            nearBox.size = new Vector2(0.6f, 3f);
            PlayerTrigger nearTrigger = near.AddComponent<PlayerTrigger>();
            SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
            SpritesheetController loop = go.AddComponent<SpritesheetController>();
            SpritesheetController explode = go.AddComponent<SpritesheetController>();
            explode.enabled = false;
            BossWanda1Projectile orb = go.AddComponent<BossWanda1Projectile>();
            return EnemiesKit.Fill(orb, "_lifeTime", 10f, "_triggerExplode", nearTrigger, "_velocity", new Vector2(6f, 0f), "_onExplodePosY", 0.8f,
                "_rigidBody", body, "_spriteRenderer", sprite, "_damagingTrigger", blast, "_animatorLoop", loop, "_animatorExplode", explode);
        }

        /// <summary>A tentacle from the arena's floor or ceiling: it deploys after its anticipation.</summary>
        private static BossWandaTentacle TentaclePrefab()
        {
            GameObject go = Engine.CreatePrefab("WandaTentacle");
            Animator animator = go.AddComponent<Animator>();
            SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
            GameObject tip = EnemiesKit.Child("EnemySpawn", go, new Vector3(0f, 1f, 0f));
            return EnemiesKit.Fill(go.AddComponent<BossWandaTentacle>(), "_animator", animator, "_anticipationDuration", 0.3f,
                "_enemySpawnPosition", tip.transform, "_renderer", sprite, "_deploySimpleSoundID", "Wanda_TentacleSimple", "_deployHardSoundID", "Wanda_TentacleHard");
        }

        /// <summary>
        /// Stage two: its graph asks each fifth of a second which attacks are ready (a melee slash
        /// ready two seconds after the last, a head volley on a long cooldown) and goes into the
        /// garden once the hits counted for it are in, resetting the count as it enters.
        /// </summary>
        private static UnitControllerBossWanda2 Wanda2Prefab()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State fight = graph.State("Fight");
            graph.Update<StateActionSendMessageEvent>(fight, "_message", "updateAttacksAvailability", "_interval", 0.2f);
            State garden = graph.State("Garden");
            graph.Enter<StateActionSendMessageEvent>(garden, "_message", "resetGarden", "_interval", 0f);
            graph.When<QueryCheckFlag>(graph.Link(fight, garden), "_key", "_gardenAvailable", "_condition", QueryCheckFlag.ECondition.Equals, "_value", 1f);
            foreach (string key in new[] { "_gardenAvailable", "_meleeAttackAvailable", "_rangedAttackAvailable", "_slashTime", "_headsTime" })
            {
                graph.Behaviour.SetFlag(key, 0f);
            }
            graph.Behaviour.SetFlag("_slashCooldown", 2f);
            graph.Behaviour.SetFlag("_headsCooldown", 1000f);

            UnitControllerBossWanda2 wanda = EnemiesKit.EnemyPrefab<UnitControllerBossWanda2, UnitPawnWanda2>("Wanda2", graph.Behaviour);
            EnemiesKit.Fill(wanda, "_meleeAttacks", new[] { new UnitControllerBossWanda2.AttackInfo { CooldownKey = "_slashCooldown", TimestampKey = "_slashTime" } },
                "_rangedAttacks", new[] { new UnitControllerBossWanda2.AttackInfo { CooldownKey = "_headsCooldown", TimestampKey = "_headsTime" } },
                "_gardenDamageCounterRandom", new Vector2Int(2, 3), "_damageReceiver", wanda.transform.Find("HurtBox").GetComponent<DamageReceiver>());

            GameObject particles = EnemiesKit.Child("JumpParticles", wanda.gameObject, Vector3.zero);
            particles.SetActive(false);
            RigidbodyBallisticLerp jumper = wanda.gameObject.AddComponent<RigidbodyBallisticLerp>();
            GameObject heads = EnemiesKit.Child("Heads", wanda.gameObject, new Vector3(0f, 2f, 0f));
            Transform[] holds =
            {
                EnemiesKit.Child("HeadHoldL", heads, new Vector3(-1.5f, 1f, 0f)).transform,
                EnemiesKit.Child("HeadHoldR", heads, new Vector3(1.5f, 1f, 0f)).transform,
            };
            EnemiesKit.Fill(wanda.GetComponent<UnitPawnWanda2>(), "_headPrefab", HeadPrefab(), "_headSpawnPositions", holds, "_headSpawnInitialPosition", heads.transform,
                "_jumpParticles", particles, "_jumper", jumper, "_prepareLandJumpDistance01", 0.8f, "_jumpOffset", 2f, "_skinPrefab", SkinPrefab(),
                "_gardenLoopSoundID", "Wanda_GardenLoop");
            return wanda;
        }

        /// <summary>
        /// An enraged head: 10 health, a wide engage area and a close explode area (player
        /// triggers), its blast (off until it explodes) hurting the player for 20.
        /// </summary>
        private static BossWanda2Head HeadPrefab()
        {
            GameObject go = Engine.CreatePrefab("WandaHead");
            go.layer = LayerMask.NameToLayer("Enemy");
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            GameObject sprite = EnemiesKit.Child("Sprite", go, Vector3.zero);
            SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
            ParticleSystem trail = go.AddComponent<ParticleSystem>();
            HealthEntity health = go.AddComponent<HealthEntity>();
            EnemiesKit.Fill(health, "_maxHP", 10, "_receivers", new DamageReceiver[0]);
            PlayerTrigger engage = Area(go, "Engage", 16f);
            PlayerTrigger explode = Area(go, "Explode", 1f);
            DamagingTrigger blast = EnemiesKit.DamagerChild(go, 20);
            ((BoxCollider2D)blast.GetComponent<Collider2D>()).size = new Vector2(2f, 2f);
            blast.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            blast.gameObject.SetActive(false);
            return EnemiesKit.Fill(go.AddComponent<BossWanda2Head>(), "_rb", body, "_healthEntity", health, "_spriteRenderer", renderer,
                "_particleSystem", trail, "_triggerEngage", engage, "_triggerExplode", explode, "_speed", 6f, "_maxTurnRate", 90f, "_damager", blast.gameObject,
                "_explodeDelay", 0.3f);
        }

        private static PlayerTrigger Area(GameObject parent, string name, float size)
        {
            GameObject go = EnemiesKit.Child(name, parent, Vector3.zero);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(size, size);
            return go.AddComponent<PlayerTrigger>();
        }

        /// <summary>
        /// The skin stage two sheds on its jump: its graph tells it to go each second (the first
        /// telling, in the graph's first step, comes before the skin listens).
        /// </summary>
        private static UnitControllerBossWanda2Skin SkinPrefab()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State stand = graph.State("Stand");
            graph.Update<StateActionSendMessageEvent>(stand, "_message", "destroySelf", "_interval", 1f);
            return EnemiesKit.EnemyPrefab<UnitControllerBossWanda2Skin, UnitPawnWanda2Skin>("Wanda2Skin", graph.Behaviour);
        }

        // ---- reading the world ----

        /// <summary>What an animator holds: a set trigger or bool reads 1.</summary>
        public static bool AnimatorHolds(Animator animator, string name)
        {
            Dictionary<int, float> parameters = EnemiesKit.Get<Dictionary<int, float>>(animator, "_parameters");
            return parameters.TryGetValue(Animator.StringToHash(name), out float value) && value != 0f;
        }

        public static bool Playing(string audioId)
        {
            foreach (ClockStone.AudioObject audio in Object.FindObjectsOfType<ClockStone.AudioObject>())
            {
                if (audio.audioItem != null && audio.audioItem.Name == audioId && audio.IsPlaying())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The player's light attack: J asks for it and the clip's hit box (10 damage) strikes what
        /// stands just ahead; then the attack's recovery passes.
        /// </summary>
        public static void PlayerStrikes(PlayerController player)
        {
            Engine.Tap("j");
            Engine.Step(1);
            GameObject hitBox = player.transform.Find("Attacks/AttackLight").gameObject;
            hitBox.SetActive(true);
            Engine.Step(3);
            hitBox.SetActive(false);
            Engine.Step(30);
        }
    }
}
