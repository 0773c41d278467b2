using BehaviourStateMachine;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The boss Laios's arena as its level holds it, built in code: the arena controller with its
    /// entry trigger, camera zone and music, the boss controller with its shared health, its
    /// part prefabs (torso, bottom hands, top hands with the hammer wave and the boulder, the
    /// flying head, the palms), the head's positions and the stalactites with their controller.
    /// The animators are data holders: the parts' animation events are sent by name.
    /// </summary>
    internal sealed class LaiosArena
    {
        public const string KilledFlag = "LaiosKilled";
        public const int BossHP = 400;

        public BossLaiosArenaController Arena;
        public LaiosController Boss;
        public HealthEntity BossHealth;
        public PlayerTrigger EntryTrigger;
        public CameraZoneArena Camera;
        public MusicPlayHorizontal Music;
        public BossLaiosStalactitesController Stalactites;
        public Stalactite Stalactite;
        public PlayerTrigger PalmLeftZone;

        private static T Fill<T>(T target, params object[] fields)
        {
            return EnemiesKit.Fill(target, fields);
        }

        private static GameObject Child(string name, GameObject parent, Vector3 localPosition)
        {
            return EnemiesKit.Child(name, parent, localPosition);
        }

        private static BoxCollider2D Box(GameObject go, Vector2 size)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            return box;
        }

        private static PlayerTrigger Zone(string name, GameObject parent, Vector3 localPosition, Vector2 size)
        {
            GameObject go = Child(name, parent, localPosition);
            Box(go, size);
            return go.AddComponent<PlayerTrigger>();
        }

        /// <summary>A part's hurt box, on the enemies' receiver layer, hit through the health that it is given.</summary>
        private static T Receiver<T>(string name, GameObject parent, Vector3 localPosition) where T : DamageReceiver
        {
            GameObject go = Child(name, parent, localPosition);
            go.layer = LayerMask.NameToLayer("HealthSystem");
            Box(go, new Vector2(1f, 1f));
            T receiver = go.AddComponent<T>();
            receiver.MaskDamageType = EnemiesKit.EnemyLayer;
            Fill(receiver, "_onHitEffects", new Transform[0], "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0]);
            return receiver;
        }

        private static HealthEntity Health(GameObject go, int maxHP, params DamageReceiver[] receivers)
        {
            HealthEntity health = go.AddComponent<HealthEntity>();
            Fill(health, "_maxHP", maxHP, "_receivers", receivers, "_showHealText", false);
            return health;
        }

        /// <summary>
        /// The arena with the boss at (x, 0): the entry trigger on the boss, a spawn delay of 3 s
        /// (1 s of it the music's intro), the kill flag, moonhunger turned off at the boss's death.
        /// </summary>
        public static LaiosArena Build(float x, int headHP = 1000, bool firstStageOnly = false)
        {
            LaiosArena a = new LaiosArena();
            GameObject root = new GameObject("BossLaiosArena");
            root.SetActive(false);
            root.transform.position = new Vector3(x, 0f, 0f);

            a.EntryTrigger = Zone("ArenaTrigger", root, Vector3.zero, new Vector2(6f, 4f));

            GameObject cam = Child("CameraZone", root, Vector3.zero);
            a.Camera = cam.AddComponent<CameraZoneArena>();
            Fill(a.Camera, "_targetPositionTransform", Child("CameraTarget", cam, Vector3.zero).transform,
                "_cameraLimitLeftBottom", Child("CamLB", cam, new Vector3(-2f, 0f, 0f)).transform,
                "_cameraLimitRightTop", Child("CamRT", cam, new Vector3(2f, 2f, 0f)).transform,
                "_playerBoundsLeftBottom", Child("PlayerLB", cam, new Vector3(-8f, 0f, 0f)).transform,
                "_playerBoundsRightTop", Child("PlayerRT", cam, new Vector3(8f, 6f, 0f)).transform);

            a.Music = Child("Music", root, Vector3.zero).AddComponent<MusicPlayHorizontal>();
            Fill(a.Music, "_firstLayerID", "laios_stage1", "_transitions", new[]
            {
                new MusicPlayHorizontal.TransitionProperties { NextLoopID = "laios_stage2", AdditionalLayers = new string[0] },
                new MusicPlayHorizontal.TransitionProperties { TransitionID = "laios_end", AdditionalLayers = new string[0] },
            });

            GameObject boss = Child("Laios", root, Vector3.zero);
            a.BossHealth = Health(boss, BossHP);

            GameObject positions = Child("HeadPositions", root, Vector3.zero);
            BossLaiosHeadPositionController positionController = positions.AddComponent<BossLaiosHeadPositionController>();
            Fill(positionController, "_positions", new[]
            {
                Child("PosA", positions, new Vector3(-4f, 5f, 0f)).transform,
                Child("PosB", positions, new Vector3(4f, 5f, 0f)).transform,
            }, "_highestPositions", new[] { Child("PosHigh", positions, new Vector3(0f, 7f, 0f)).transform }, "_minimumChangeRange", 1f);

            GameObject ceiling = Child("Stalactites", root, Vector3.zero);
            a.Stalactite = StalactiteAt(ceiling, new Vector3(1f, 8f, 0f));
            a.Stalactites = ceiling.AddComponent<BossLaiosStalactitesController>();
            Fill(a.Stalactites, "_cameraShakeSingle", new CameraShakeProperties { Duration = 0.4f },
                "_torsoAttacksCount", new Vector2Int(1, 1), "_initialWaitTime", 0.5f, "_stalactites", new[] { a.Stalactite },
                "_stage1sequenceCount", new Vector2Int(1, 1), "_stage1sequenceInterval", new Vector2(0.1f, 0.1f),
                "_stage1CountInSequence", new Vector2Int(1, 1), "_stage1intervalInSequence", new Vector2(0.1f, 0.1f),
                "_stalactitesLeft", new[] { StalactiteAt(ceiling, new Vector3(-3f, 8f, 0f)), StalactiteAt(ceiling, new Vector3(-4f, 8f, 0f)) },
                "_stalactitesRight", new[] { StalactiteAt(ceiling, new Vector3(3f, 8f, 0f)), StalactiteAt(ceiling, new Vector3(4f, 8f, 0f)) },
                "_initialWaitTimeStage2", 0.5f, "_stage2Count", new Vector2Int(2, 2), "_stage2Interval", new Vector2(0.2f, 0.2f));

            a.PalmLeftZone = Zone("PalmLeftZone", root, new Vector3(-5f, 1f, 0f), new Vector2(3f, 3f));
            PlayerTrigger palmRightZone = Zone("PalmRightZone", root, new Vector3(5f, 1f, 0f), new Vector2(3f, 3f));

            a.Boss = boss.AddComponent<LaiosController>();
            Fill(a.Boss, "_torso1Prefab", TorsoPrefab(), "_handBottomPrefab", HandBottomPrefab(), "_handsTopPrefab", HandsTopPrefab(),
                "_headPrefab", HeadPrefab(headHP), "_headSpawnPos", Child("HeadSpawn", boss, new Vector3(0f, 7f, 0f)).transform,
                "_palmPrefab", PalmPrefab(), "_palmLeftZone", a.PalmLeftZone,
                "_palmLeftIdlePos", Child("PalmLeftIdle", root, new Vector3(-5f, 3f, 0f)).transform,
                "_palmLeftSignPos", Child("PalmLeftSign", root, new Vector3(-5f, 5f, 0f)).transform,
                "_palmRightZone", palmRightZone,
                "_palmRightIdlePos", Child("PalmRightIdle", root, new Vector3(5f, 3f, 0f)).transform,
                "_palmRightSignPos", Child("PalmRightSign", root, new Vector3(5f, 5f, 0f)).transform,
                "_positionController", positionController, "_stalactiteController", a.Stalactites, "_bossHealth", a.BossHealth,
                "_firstStageOnly", firstStageOnly);

            a.Arena = root.AddComponent<BossLaiosArenaController>();
            Fill(a.Arena, "_musicIntroDuration", 1f, "_playerTriggerArena", a.EntryTrigger, "_customCamera", a.Camera,
                "_laiosController", a.Boss, "_spawnSoundID", "laios_spawn", "_spawnDelay", 3f, "_setMoonStatusBlood", false,
                "_musicController", a.Music, "_useFlag", KilledFlag);
            root.SetActive(true);
            return a;
        }

        /// <summary>
        /// A stalactite hanging from the ceiling: a body held still until it falls, with a damager
        /// that hurts the player for 20; one that resets goes back up after its fall.
        /// </summary>
        public static Stalactite StalactiteAt(GameObject parent, Vector3 localPosition, bool resetOnFall = false)
        {
            GameObject go = Child("Stalactite", parent, localPosition);
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.simulated = false;
            BoxCollider2D solid = go.AddComponent<BoxCollider2D>();
            solid.size = new Vector2(0.4f, 1f);
            // The shaker moves the sprite about its place under the stalactite.
            SimpleShaker shaker = Child("Sprite", go, Vector3.zero).AddComponent<SimpleShaker>();
            shaker.enabled = false;
            TriggerReceiver receiver = go.AddComponent<TriggerReceiver>();
            // The damager is the tip, reaching below the solid body.
            DamagingTrigger damager = EnemiesKit.DamagerChild(go, 20);
            damager.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            damager.gameObject.SetActive(false);
            Stalactite stalactite = go.AddComponent<Stalactite>();
            Fill(stalactite, "_triggerReceiver", receiver, "_damager", damager, "_rigidbody", body, "_shaker", shaker,
                "_fxOnImpact", Engine.CreatePrefab("StalactiteImpact"), "_resetOnFall", resetOnFall);
            return stalactite;
        }

        private static LaiosTorso TorsoPrefab()
        {
            GameObject go = Engine.CreatePrefab("LaiosTorso");
            go.AddComponent<Animator>();
            DamageReceiver torso = Receiver<DamageReceiverLaiosTorso>("TorsoReceiver", go, new Vector3(0f, 1.5f, 0f));
            DamageReceiver heart = Receiver<DamageReceiver>("Heart", go, new Vector3(0f, 3.5f, 0f));
            DamageReceiver heartS2 = Receiver<DamageReceiver>("HeartS2", go, new Vector3(0f, 3.5f, 0f));
            torso.gameObject.SetActive(false);
            heart.gameObject.SetActive(false);
            // The second heart's hurt box is switched on by the stage 2 clips.
            heartS2.gameObject.SetActive(false);
            // The stage 2 hand that covers the second heart, shown by a stage 2 clip's event.
            GameObject cover = Child("CoveringHand", go, new Vector3(0f, 3.5f, 0f));
            DamageReceiver coverReceiver = Receiver<DamageReceiver>("CoverReceiver", cover, Vector3.zero);
            HealthEntity coverHealth = Health(cover, 60, coverReceiver);
            Fill(coverHealth, "_healthbarPosition", Child("CoverBar", cover, Vector3.up).transform);
            Fill(coverReceiver, "_healthEntity", coverHealth);
            cover.SetActive(false);
            GameObject heartVisual = Child("HeartVisual", go, new Vector3(0f, 3f, 0f));
            heartVisual.SetActive(false);
            LaiosTorso t = go.AddComponent<LaiosTorso>();
            Fill(t, "_damageReceiverTorso", torso, "_damageReceiverHeart", heart, "_damageReceiverHeartS2", heartS2, "_heartVisual", heartVisual,
                "_coveringHand", cover, "_coveringHandHealthEntity", coverHealth, "_handUncoverTime", 2f,
                "_heartHealthbarPos", Child("HeartBar", go, new Vector3(0f, 4f, 0f)).transform,
                "_heartS2HealthbarPos", Child("HeartS2Bar", go, new Vector3(0f, 4f, 0f)).transform);
            return t;
        }

        private static LaiosHandBottom HandBottomPrefab()
        {
            GameObject go = Engine.CreatePrefab("LaiosHandBottom");
            go.AddComponent<Animator>();
            LaiosHandBottom hand = go.AddComponent<LaiosHandBottom>();
            Fill(hand, "_triggerZone", Zone("SwipeZone", go, new Vector3(-3f, 1f, 0f), new Vector2(2f, 2f)),
                "_damageReceiver", Receiver<DamageReceiverLaiosHandBottom>("HandReceiver", go, new Vector3(-3f, 0.5f, 0f)),
                "_swipeFxSpawnPos", Child("SwipeFx", go, new Vector3(-3f, 0f, 0f)).transform, "_swipeFxPrefab", Engine.CreatePrefab("SwipeFx"));
            return hand;
        }

        /// <summary>The top hands: the hammer zone on the boss's left, a hammer wave of 2 units a second over 3 units that hurts for 25.</summary>
        private static LaiosHandTop HandsTopPrefab()
        {
            GameObject wave = Engine.CreatePrefab("HammerWave");
            DamagingTrigger waveDamager = EnemiesKit.DamagerChild(wave, 25);
            LaiosHammerWave waveComp = wave.AddComponent<LaiosHammerWave>();
            Fill(waveComp, "_damager", waveDamager, "_fxPrefab", Engine.CreatePrefab("HammerFx").transform, "_travelDistance", 3f);

            GameObject boulder = EnemiesKit.ProjectilePrefab("Boulder", 30, out Rigidbody2D body, out DamagingTrigger boulderDamager);
            BossLaiosBoulderProjectile boulderComp = boulder.AddComponent<BossLaiosBoulderProjectile>();
            Fill(boulderComp, "_explosionPrefab", Engine.CreatePrefab("BoulderExplosion"), "_rb", body, "_speed", 6f);

            GameObject go = Engine.CreatePrefab("LaiosHandsTop");
            go.AddComponent<Animator>();
            GameObject head = Child("HeadStage2", go, new Vector3(0f, 6f, 0f));
            head.SetActive(false);
            LaiosHandTop hand = go.AddComponent<LaiosHandTop>();
            Fill(hand, "_triggerZoneHammer", Zone("HammerZone", go, new Vector3(-4f, 1f, 0f), new Vector2(4f, 3f)),
                "_triggerZoneBoulder", Zone("BoulderZone", go, Vector3.zero, new Vector2(20f, 10f)),
                "_wavePrefab", waveComp, "_waveSpawnLeft", Child("WaveLeft", go, new Vector3(-2f, 0f, 0f)).transform,
                "_waveSpawnRight", Child("WaveRight", go, new Vector3(2f, 0f, 0f)).transform, "_headStage2", head,
                "_boulderPrefab", boulderComp, "_boulderSpawnPos", Child("BoulderSpawn", go, new Vector3(0f, 6f, 0f)).transform);
            return hand;
        }

        private static EnemiesKit.Graph IdleGraph(params string[] flags)
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            graph.State("Idle");
            foreach (string key in new[] { "_spawnPosX", "_spawnPosY", "_spawnTooFar", "_shouldCheckBlocked" })
            {
                graph.Behaviour.SetFlag(key, 0f);
            }
            for (int i = 0; i < flags.Length; i += 2)
            {
                graph.Behaviour.SetFlag(flags[i], float.Parse(flags[i + 1], System.Globalization.CultureInfo.InvariantCulture));
            }
            return graph;
        }

        /// <summary>
        /// The flying head: an airborne unit whose health is the head's own (windowed damage,
        /// 1000 HP, so the main line's hits do not wear it out), idling in its graph.
        /// </summary>
        private static UnitControllerLaiosHead HeadPrefab(int maxHP)
        {
            EnemiesKit.Graph graph = IdleGraph("_changePosDisabled", "0", "_recovering", "0", "_isIdling", "1", "_attackAvailable", "-1");
            UnitControllerLaiosHead head = EnemiesKit.EnemyPrefab<UnitControllerLaiosHead, UnitPawnLaiosHead>("LaiosHead", graph.Behaviour);
            // The head's health is its own kind: swap the plain one the unit builder gives.
            HealthEntity plain = head.GetComponent<HealthEntity>();
            DamageReceiver receiver = head.GetComponentInChildren<DamageReceiver>();
            Object.DestroyImmediate(plain, true);
            HealthEntityLaiosHead health = head.gameObject.AddComponent<HealthEntityLaiosHead>();
            Fill(health, "_maxHP", maxHP, "_receivers", new[] { receiver }, "_damageLimit", 100, "_retentionTime", 2f, "_showHealText", false);
            Fill(receiver, "_healthEntity", health);
            Fill(head.GetComponentInChildren<DamagingTriggerGroup>(), "_healthEntity", health);
            Fill(head, "_damageReceiver", receiver, "_attackInfos", new UnitControllerLaiosHead.AttackInfo[0]);
            GameObject holds = EnemiesKit.Child("SpitHolds", head.gameObject, Vector3.zero);
            Fill(head.GetComponent<UnitPawnLaiosHead>(), "_spitPrefab", SpitPrefab(), "_spitHoldPos", new[]
            {
                EnemiesKit.Child("SpitHoldLeft", holds, new Vector3(-1f, 1f, 0f)).transform,
                EnemiesKit.Child("SpitHoldRight", holds, new Vector3(1f, 1f, 0f)).transform,
            });
            return head;
        }

        /// <summary>
        /// The head's spit: a floating body with a small solid box (off until shot), a damager a
        /// little wider that hurts the player for 10, and a hurt box that a hit shoots it down by.
        /// </summary>
        private static BossLaiosSpitProjectile SpitPrefab()
        {
            GameObject go = EnemiesKit.ProjectilePrefab("Spit", 10, out Rigidbody2D body, out DamagingTrigger damager);
            damager.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
            damager.gameObject.SetActive(false);
            BoxCollider2D solid = go.AddComponent<BoxCollider2D>();
            solid.size = new Vector2(0.2f, 0.2f);
            solid.enabled = false;
            ProjectileDamageReceiver receiver = Receiver<ProjectileDamageReceiver>("SpitReceiver", go, Vector3.zero);
            BossLaiosSpitProjectile spit = go.AddComponent<BossLaiosSpitProjectile>();
            Fill(spit, "_rb", body, "_physicsCollider", solid, "_damager", damager.gameObject, "_projectileDamageReceiver", receiver);
            return spit;
        }

        private static UnitControllerLaiosPalm PalmPrefab()
        {
            EnemiesKit.Graph graph = IdleGraph("_playerInZone", "0");
            UnitControllerLaiosPalm palm = EnemiesKit.EnemyPrefab<UnitControllerLaiosPalm, UnitPawnLaiosPalm>("LaiosPalm", graph.Behaviour);
            Fill(palm.GetComponent<HealthEntity>(), "_maxHP", 1000);
            Fill(palm, "_damageReceiver", palm.GetComponentInChildren<DamageReceiver>());
            return palm;
        }

        /// <summary>
        /// A level's stalactite trigger at the position: a hurt box that, hit once, drops the
        /// given stalactites a quarter second apart.
        /// </summary>
        public static StalactiteTrigger Trigger(Vector2 position, params Stalactite[] stalactites)
        {
            GameObject go = new GameObject("StalactiteTrigger");
            go.SetActive(false);
            go.transform.position = position;
            DamageReceiver receiver = Receiver<DamageReceiver>("Receiver", go, Vector3.zero);
            GameObject glow = Child("Glow", go, Vector3.zero);
            glow.SetActive(false);
            StalactiteTrigger trigger = go.AddComponent<StalactiteTrigger>();
            Fill(trigger, "_stalactites", new System.Collections.Generic.List<Stalactite>(stalactites), "_damageReceiver", receiver, "_glow", glow);
            go.SetActive(true);
            return trigger;
        }

        /// <summary>A player's hit of the given damage on what lies at the position (a weapon's trigger switched on for a few frames).</summary>
        public static void Hit(Vector2 position, int damage)
        {
            DamagingTrigger hitbox = CombatKit.Hitbox(position, EnemiesKit.EnemyLayer, new DamageTriggerProperties { Damage = damage });
            // As the player's weapon, the hitbox moves with a body.
            hitbox.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            CombatKit.Swing(hitbox);
            Object.Destroy(hitbox.gameObject);
        }
    }
}
