using BehaviourStateMachine;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Builders for the old castle boss fight: the arena as its level holds it (the NPC's
    /// spawner under a units group, the music player, the camera zone and the arena controller on
    /// the root), the NPC that turns into the boss, the boss prefab with its own health entity,
    /// its claw (the boss-only damager) and its graph, the shadow, the spikes and the grenade.
    /// </summary>
    internal static class BossChokranKit
    {
        public const float ArenaX = -138f;

        private static readonly UnitControllerBoss2.EAction[] Actions =
        {
            UnitControllerBoss2.EAction.AttackSingle, UnitControllerBoss2.EAction.AttackChain, UnitControllerBoss2.EAction.Dash,
            UnitControllerBoss2.EAction.Shadow, UnitControllerBoss2.EAction.AirSpikes, UnitControllerBoss2.EAction.Jump,
        };

        /// <summary>
        /// The boss's graph: it asks its controller for an action each tenth of a second, and
        /// when the pool names the single attack it attacks once (stamping the action's time and
        /// counting the attack), then chooses again after the attack clip. Every action keeps a
        /// cooldown and a time-stamp flag, as the boss's asset does.
        /// </summary>
        public static BehaviourSO BossBehaviour()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State choose = graph.State("Choose");
            graph.Update<StateActionSendMessageEvent>(choose, "_message", "updateActions", "_interval", 0.1f);
            State attack = graph.State("AttackSingle");
            graph.Enter<StateActionSetFlag>(attack, "_key", "AttackSingleTime", "_setType", StateActionSetFlag.EFlagSetType.TimeNow, "_interval", 0f);
            graph.Enter<StateActionSendMessageEvent>(attack, "_message", "incrementAttackCount", "_interval", 0f);
            graph.Update<StateActionAttack>(attack, "_interval", 2f);
            Transition pick = graph.Link(choose, attack);
            graph.When<QueryCheckFlag>(pick, "_key", "_anyActionAvailable", "_condition", QueryCheckFlag.ECondition.Greater, "_value", 0f);
            graph.And<QueryCheckFlag>(pick, "_key", "_actionIndexToChose", "_condition", QueryCheckFlag.ECondition.Equals, "_value", 0f);
            graph.Link(attack, choose, requireCompleted: true);
            foreach (UnitControllerBoss2.EAction action in Actions)
            {
                graph.Behaviour.SetFlag(action + "Cooldown", 1f);
                graph.Behaviour.SetFlag(action + "Time", 0f);
            }
            foreach (string key in new[] { "_stage", "_dashRandom", "_anyActionAvailable", "_actionIndexToChose" })
            {
                graph.Behaviour.SetFlag(key, 0f);
            }
            return graph.Behaviour;
        }

        /// <summary>
        /// The boss: an enemy unit whose health entity retains damage, 100 health; its stages at
        /// 60 % and 30 %; only the single attack available at first; its claw (off until the
        /// attack clip swings it) one unit ahead, hurting the player and other units.
        /// </summary>
        public static UnitControllerBoss2 BossPrefab(EventTreeSO wave, EventTreeSO deathEvent)
        {
            UnitControllerBoss2 boss = EnemiesKit.EnemyPrefab<UnitControllerBoss2, UnitPawnBoss2>("Chokran", BossBehaviour());
            GameObject go = boss.gameObject;
            Object.DestroyImmediate(go.GetComponent<HealthEntity>(), true);
            HealthEntityBossChokran health = go.AddComponent<HealthEntityBossChokran>();
            DamageReceiver receiver = go.GetComponentInChildren<DamageReceiver>();
            EnemiesKit.Fill(health, "_maxHP", 100, "_receivers", new[] { receiver }, "_damageLimit", 30, "_retentionTime", 3f);
            EnemiesKit.Fill(receiver, "_healthEntity", health);
            DamagingTriggerGroup group = go.GetComponentInChildren<DamagingTriggerGroup>();
            EnemiesKit.Fill(group, "_healthEntity", health);

            GameObject claw = EnemiesKit.Child("Claw", group.gameObject, new Vector3(2f, 0.8f, 0f));
            BoxCollider2D box = claw.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 2f);
            DamagingTriggerBossOC damager = claw.AddComponent<DamagingTriggerBossOC>();
            damager.MaskDamageType = EnemiesKit.PlayerLayer | EnemiesKit.EnemyLayer;
            EnemiesKit.Fill(damager, "_properties", new DamageTriggerProperties { Damage = 40 }, "_damagingGroup", group);
            claw.SetActive(false);

            UnitControllerBoss2.ActionSettings[] settings = System.Array.ConvertAll(Actions, action => new UnitControllerBoss2.ActionSettings
            {
                ActionType = action,
                KeyCooldown = action + "Cooldown",
                KeyTimestamp = action + "Time",
                AvaialableToUse = action == UnitControllerBoss2.EAction.AttackSingle,
            });
            EnemiesKit.Fill(boss, "_healthStage1", 0.6f, "_healthStage2", 0.3f, "_stage3SpawnBoth", wave, "_deathEvent", deathEvent,
                "_giveItemsOnDeath", new PlayerItemBaseSO[0], "_actionSettings", settings, "_attackCountForShadow", new Vector2Int(2, 3),
                "_attackCountForJumpStage2", new Vector2Int(3, 4), "_attackCountForJumpStage3", new Vector2Int(3, 4));

            GameObject ray = Engine.CreatePrefab("VampirismRay");
            LineRenderer line = ray.AddComponent<LineRenderer>();
            UnitHealingRay healingRay = EnemiesKit.Fill(ray.AddComponent<UnitHealingRay>(), "_lineRenderer", line, "_healAmount", 20f);
            EnemiesKit.Fill(boss.GetComponent<UnitPawnBoss2>(), "_unitKillVampirismRay", healingRay, "_healingSoundID", "chokran_heal",
                "_shadowPrefab", ShadowPrefab(), "_shadowSpacing", 3f, "_shadowSpawnPosY", 4f);
            return boss;
        }

        /// <summary>
        /// A fan of spikes: warning rays from the predict point, then spears from the origin to
        /// where the rays ended. Both the boss's pawn and its shadow hold one.
        /// </summary>
        public static void FillSpikes(Component owner, int count, float angle)
        {
            GameObject predict = EnemiesKit.Child("SpikesPredict", owner.gameObject, new Vector3(0f, 3f, 0f));
            GameObject origin = EnemiesKit.Child("SpikesOrigin", owner.gameObject, new Vector3(0f, 3f, 0f));
            Enemy9Spear spear = EnemiesKit.ProjectilePrefab("Spike", 6, out Rigidbody2D body, out DamagingTrigger damager).AddComponent<Enemy9Spear>();
            EnemiesKit.Fill(spear, "_rb", body, "_damager", damager, "_speed", 12f);
            EnemiesKit.Fill(owner, "_spikesCount", count, "_spikesAngle", angle, "_spikesPredict", predict.transform, "_spikesOrigin", origin.transform,
                "_spikeRayPrefab", EnemiesKit.AimRayPrefab(), "_spikePrefab", spear);
        }

        /// <summary>The boss's shadow: three spikes fanned 10 degrees apart.</summary>
        public static BossOC_Shadow ShadowPrefab()
        {
            GameObject go = Engine.CreatePrefab("ChokranShadow");
            go.AddComponent<SpriteRenderer>();
            BossOC_Shadow shadow = go.AddComponent<BossOC_Shadow>();
            FillSpikes(shadow, 3, 10f);
            return shadow;
        }

        /// <summary>
        /// The arena as its level holds it, ground included: the NPC's spawner in the units group,
        /// the music player, the camera zone with its limits, and the arena controller on the root.
        /// </summary>
        public static Boss2ChokranArenaController Arena(UnitController npcPrefab, out CameraZoneArena zone, out MusicPlayHorizontal music)
        {
            EnemiesKit.Ground(ArenaX - 15f, ArenaX + 15f, 0f);
            GameObject root = new GameObject("ChokranArena");
            root.SetActive(false);
            root.transform.position = new Vector3(ArenaX, 0f, 0f);
            GameObject units = EnemiesKit.Child("Units", root, Vector3.zero);
            GameObject spawnerGo = EnemiesKit.Child("NpcSpawner", units, new Vector3(2f, 0f, 0f));
            UnitSpawner spawner = EnemiesKit.Fill(spawnerGo.AddComponent<UnitSpawner>(), "_unitPrefab", npcPrefab);

            music = EnemiesKit.Child("Music", root, Vector3.zero).AddComponent<MusicPlayHorizontal>();
            MusicPlayHorizontal.TransitionProperties[] transitions = new MusicPlayHorizontal.TransitionProperties[3];
            for (int i = 0; i < transitions.Length; i++)
            {
                transitions[i] = new MusicPlayHorizontal.TransitionProperties { NextLoopID = i < 2 ? "chokran_" + (i + 2) : null, AdditionalLayers = new string[0] };
            }
            EnemiesKit.Fill(music, "_firstLayerID", "chokran_1", "_transitions", transitions);

            GameObject zoneGo = EnemiesKit.Child("CameraZone", root, Vector3.zero);
            zone = zoneGo.AddComponent<CameraZoneArena>();
            EnemiesKit.Fill(zone, "_targetPositionTransform", EnemiesKit.Child("CameraTarget", zoneGo, Vector3.zero).transform,
                "_cameraLimitLeftBottom", EnemiesKit.Child("LimitLB", zoneGo, new Vector3(-3f, 3f, 0f)).transform,
                "_cameraLimitRightTop", EnemiesKit.Child("LimitRT", zoneGo, new Vector3(3f, 5f, 0f)).transform,
                "_playerBoundsLeftBottom", EnemiesKit.Child("BoundsLB", zoneGo, new Vector3(-6f, 0f, 0f)).transform,
                "_playerBoundsRightTop", EnemiesKit.Child("BoundsRT", zoneGo, new Vector3(6f, 6f, 0f)).transform);

            Boss2ChokranArenaController arena = root.AddComponent<Boss2ChokranArenaController>();
            EnemiesKit.Fill(arena, "_cameraZoneArena", zone, "_npcSpawner", spawner);
            root.SetActive(true);
            return arena;
        }

        /// <summary>The NPC that its transform clip turns into the boss, under the given ID.</summary>
        public static UnitControllerNPCBossOC NpcPrefab(UnitControllerBoss2 bossPrefab)
        {
            UnitControllerNPCBossOC npc = EnemiesKit.EnemyPrefab<UnitControllerNPCBossOC, UnitPawn>("ChokranNpc", null);
            EnemiesKit.Fill(npc, "_isFriendly", true, "_bossPrefab", bossPrefab, "_unitIDoverride", "BossChokran",
                "_customSettings", new UnitPawnSpawnerSettings());
            return npc;
        }

        /// <summary>A one-node event tree that sets a flag, standing in for a wave or a cut-scene.</summary>
        public static EventTreeSO FlagTree(string name, string key)
        {
            EventTreeSO tree = ScriptableObject.CreateInstance<EventTreeSO>();
            tree.name = name;
            NodeTree.NodeInfo info = tree.CreateNewNode<Event_General_SetFlag>(Vector2.zero);
            EnemiesKit.Fill(info.Node, "_key", key, "_useBool", true, "_valueBool", true);
            tree.SetStartingNode(info);
            return tree;
        }

        /// <summary>The boss's grenade: a falling body with a small solid box.</summary>
        public static Boss2Grenade GrenadePrefab(Transform explosion)
        {
            GameObject go = Engine.CreatePrefab("BossGrenade");
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.2f, 0.2f);
            return EnemiesKit.Fill(go.AddComponent<Boss2Grenade>(), "_rb", body, "_collisionCollider", box, "_explosionPrefab", explosion);
        }
    }
}
