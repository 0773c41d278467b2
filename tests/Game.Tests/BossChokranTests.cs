using System;
using System.Collections.Generic;
using MoonscarsUI;
using SaveSystem;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J20 and J26: the old castle boss fight in the world that the program's start enters. The
    /// arena is built as its level holds it; the animator's part (the NPC's transform clip, the
    /// attack swing, the shadow's and the spikes' events) is sent by name.
    /// </summary>
    public class BossChokranTests : EnemiesWorld
    {
        private static List<CameraZone> Zones => EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones");

        private static DamagingTrigger Claw(UnitControllerBoss2 boss)
        {
            return boss.transform.Find("Attacks/Claw").GetComponent<DamagingTrigger>();
        }

        /// <summary>The NPC of a new arena turns into the boss, which the fight then holds.</summary>
        private static UnitControllerBoss2 WakeBoss(UnitControllerBoss2 bossPrefab, out Boss2ChokranArenaController arena, out CameraZoneArena zone, out MusicPlayHorizontal music)
        {
            arena = BossChokranKit.Arena(BossChokranKit.NpcPrefab(bossPrefab), out zone, out music);
            Engine.Step(2);
            UnitControllerNPCBossOC npc = UnityEngine.Object.FindObjectOfType<UnitControllerNPCBossOC>();
            Assert.NotNull(npc);
            npc.gameObject.SendMessage("OnAnimationCallbackTransformed");
            UnitControllerBoss2 boss = UnityEngine.Object.FindObjectOfType<UnitControllerBoss2>();
            Engine.Step(2);
            Assert.True(npc == null);
            return boss;
        }

        [Fact]
        public void J20_ChokranWakesFightsChangesStageDiesAndTheArenaEnds()
        {
            PlayerController player = EnterWorld(BossChokranKit.ArenaX);
            HealthEntity playerHealth = HittablePlayer(player);
            List<EventBossDefeated.EBossType> defeated = new List<EventBossDefeated.EBossType>();
            Action<EventMessage> onDefeated = message => defeated.Add(((EventBossDefeated)message).BossType);
            EventMessenger.Subscribe<EventBossDefeated>(onDefeated);
            try
            {
                EventTreeSO wave = BossChokranKit.FlagTree("ChokranWave", "ChokranWaveCame");
                EventTreeSO death = BossChokranKit.FlagTree("ChokranDeath", "ChokranDeathSeen");

                // The NPC's transform clip ends: the boss stands in its place under the arena,
                // the camera is locked to the arena, the boss's bar and music start.
                UnitControllerBoss2 boss = WakeBoss(BossChokranKit.BossPrefab(wave, death), out Boss2ChokranArenaController arena, out CameraZoneArena zone, out MusicPlayHorizontal music);
                Assert.NotNull(boss);
                Assert.Same(arena.transform, boss.transform.parent);
                Assert.Equal("BossChokran", boss.UnitID);
                Assert.Equal(BossChokranKit.ArenaX + 2f, boss.transform.position.x, 2);
                Assert.Contains(zone, Zones);
                Assert.Equal(0, music.CurrentLayer);
                Assert.True(EnemiesKit.Get<BossHealthbarController>(ScreenUIController.Instance, "_bossHealthbarView").gameObject.activeSelf);

                // The pool offers the single attack: the boss attacks and its claw hits the player.
                Assert.True(StepUntil(() => StateOf(boss) == "AttackSingle", 60), "never attacked");
                Engine.Step(2);
                Assert.IsType<UnitCommandAttack>(boss.ActiveCommand);
                float before = playerHealth.CurrentHP;
                CombatKit.Swing(Claw(boss));
                Assert.Equal(before - 40f, playerHealth.CurrentHP);

                // The player's blows take it under 60 %: stage 1, the wave runs, the music moves on.
                DamagingTrigger blow = CombatKit.Hitbox((Vector2)boss.transform.position + new Vector2(0f, 0.8f), EnemiesKit.EnemyLayer, new DamageTriggerProperties { Damage = 45 });
                CombatKit.Swing(blow);
                Assert.Equal(1f, Flag(boss, "_stage"));
                Assert.True(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>("ChokranWaveCame"));
                Assert.Equal(1, music.CurrentLayer);
                CombatKit.Swing(blow);
                Assert.Equal(2f, Flag(boss, "_stage"));

                // The claw hit's short invulnerability runs out before the kill.
                CombatKit.Seconds(0.6f);
                Assert.False(playerHealth.IsIgnoringDamage);

                // Killed: the defeat is told, flags and the death event set, moon hunger goes off,
                // the player is briefly safe; the camera is released seven seconds later.
                MoonhungerOn();
                CombatKit.Swing(blow);
                Assert.True(boss.IsDead);
                Assert.Equal(new[] { EventBossDefeated.EBossType.Chokran }, defeated);
                Assert.True(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>("EXT/BossChokranIsDefeated"));
                Assert.True(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>("ChokranDeathSeen"));
                Assert.False(SavesHandler.ActiveSave.WorldData.MoonhungerActive);
                Assert.True(playerHealth.IsIgnoringDamage);
                Assert.Contains(zone, Zones);
                CombatKit.Seconds(7.2f);
                Assert.DoesNotContain(zone, Zones);
                Assert.False(playerHealth.IsIgnoringDamage);
                Assert.Empty(_errors);
            }
            finally
            {
                EventMessenger.Unsubscribe<EventBossDefeated>(onDefeated);
            }
        }

        [Fact]
        public void J26_ShadowFansSpikesAtThePlayerAndAKillingClawHealsTheBoss()
        {
            PlayerController player = EnterWorld(BossChokranKit.ArenaX);
            HealthEntity playerHealth = HittablePlayer(player);
            UnitControllerBoss2 boss = WakeBoss(BossChokranKit.BossPrefab(null, null), out Boss2ChokranArenaController arena, out _, out _);

            // The boss's shadow clip: a shadow rises in the arena beyond the player, on the side
            // away from the boss, at the shadow's height, facing the player.
            boss.gameObject.SendMessage("OnAnimationCallbackSpawnShadow");
            BossOC_Shadow shadow = UnityEngine.Object.FindObjectOfType<BossOC_Shadow>();
            Assert.NotNull(shadow);
            Assert.Same(arena.transform, shadow.transform.parent);
            Assert.Equal(new Vector2(BossChokranKit.ArenaX - 3f, 4f), (Vector2)shadow.transform.position);
            Assert.Equal(1f, shadow.transform.localScale.x);

            // Its events: three warning rays fanned at the player end on the ground, then a spear
            // flies to each end and the one at the player's feet goes through the player.
            float before = playerHealth.CurrentHP;
            shadow.gameObject.SendMessage("OnAnimationCallbackPrepareSpikes");
            BossOC_SpikeRay[] rays = UnityEngine.Object.FindObjectsOfType<BossOC_SpikeRay>();
            Assert.Equal(3, rays.Length);
            shadow.gameObject.SendMessage("OnAnimationCallbackShootSpikes");
            Enemy9Spear[] spears = UnityEngine.Object.FindObjectsOfType<Enemy9Spear>();
            Assert.Equal(3, spears.Length);
            Assert.All(spears, spear => Assert.Equal(0f, EnemiesKit.Get<Vector2>(spear, "_target").y, 2));
            Engine.Step(120);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Enemy9Spear>());
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<BossOC_SpikeRay>());
            Assert.Equal(before - 6f, playerHealth.CurrentHP);
            shadow.gameObject.SendMessage("OnAnimationCallbackEnd");
            Engine.Step();
            Assert.True(shadow == null);

            // A unit that the boss's claw kills sends a ray back to the wounded boss and heals it.
            player.PlayerPawn.Teleport(new Vector2(BossChokranKit.ArenaX - 10f, 0f));
            UnitController ghoul = UnityEngine.Object.Instantiate(EnemiesKit.EnemyPrefab<UnitController, UnitPawn>("Ghoul", null),
                new Vector3(BossChokranKit.ArenaX + 4f, 0f, 0f), Quaternion.identity);
            Engine.Step(30);
            ghoul.transform.position = new Vector3(Claw(boss).transform.position.x, 0f, 0f);
            boss.HealthEntity.TakeDamage(30f, null, out _);
            float wounded = boss.HealthEntity.CurrentHP;
            CombatKit.Swing(Claw(boss));
            Assert.True(ghoul.IsDead);
            Engine.Step(30);
            Assert.Equal(wounded + 20f, boss.HealthEntity.CurrentHP);
            Assert.Empty(_errors);
        }

        [Fact]
        public void ChokranLeapsOverItsTargetAndFansItsOwnSpikesDown()
        {
            PlayerController player = EnterWorld(BossChokranKit.ArenaX);
            HealthEntity playerHealth = HittablePlayer(player);
            UnitControllerBoss2 prefab = BossChokranKit.BossPrefab(null, null);
            BossChokranKit.FillSpikes(prefab.GetComponent<UnitPawnBoss2>(), 5, 15f);
            UnitControllerBoss2 boss = WakeBoss(prefab, out _, out _, out _);
            boss.transform.position = new Vector3(BossChokranKit.ArenaX + 2f, 1f, 0f);
            Engine.Step();

            // The jump clip lands the boss over the player, keeping its height.
            player.PlayerPawn.Teleport(new Vector2(BossChokranKit.ArenaX - 4f, 0f));
            boss.gameObject.SendMessage("OnAnimationCallbackTeleportToPlayer");
            Engine.Step(2);
            Assert.Equal(new Vector2(BossChokranKit.ArenaX - 4f, 1f), (Vector2)boss.transform.position);

            // The air-spikes clip fans five rays down at the player and a spear along each.
            float before = playerHealth.CurrentHP;
            boss.gameObject.SendMessage("OnAnimationCallbackPrepareSpikes");
            Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<BossOC_SpikeRay>().Length);
            boss.gameObject.SendMessage("OnAnimationCallbackShootSpikes");
            Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<Enemy9Spear>().Length);
            Engine.Step(120);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Enemy9Spear>());
            Assert.Equal(before - 6f, playerHealth.CurrentHP);
            Assert.Empty(_errors);
        }

        [Fact]
        public void ChokranGrenadeExplodesOnTheGroundOrWhenItsTimeRunsOut()
        {
            EnterWorld(0f);
            DamagingTrigger explosion = EnemiesKit.DamagerPrefab("BossGrenadeExplosion", 1f, 15, EnemiesKit.PlayerLayer);
            Boss2Grenade prefab = BossChokranKit.GrenadePrefab(explosion.transform);

            // Thrown up and ahead, it falls back and goes off where it lands.
            Boss2Grenade thrown = UnityEngine.Object.Instantiate(prefab, new Vector3(30f, 2f, 0f), Quaternion.identity);
            thrown.Init(new Vector2(2f, 3f), 10f);
            Assert.True(StepUntil(() => thrown == null, 240), "the grenade never exploded");
            DamagingTrigger blast = Array.Find(UnityEngine.Object.FindObjectsOfType<DamagingTrigger>(), d => d.name.StartsWith("BossGrenadeExplosion"));
            Assert.NotNull(blast);
            Assert.InRange(blast.transform.position.x, 31f, 36f);
            Assert.InRange(blast.transform.position.y, -0.5f, 0.5f);

            // Far above any ground, it goes off when its time runs out.
            Boss2Grenade late = UnityEngine.Object.Instantiate(prefab, new Vector3(30f, 50f, 0f), Quaternion.identity);
            late.Init(Vector2.zero, 0.5f);
            Engine.Step(25);
            Assert.True(late != null);
            Engine.Step(10);
            Assert.True(late == null);
            Assert.Empty(_errors);
        }

        [Fact]
        public void ChokranPoolOpensShadowAfterItsAttacksAndStageOneSwapsSingleForChain()
        {
            EnterWorld(BossChokranKit.ArenaX - 10f);
            UnitControllerBoss2 boss = WakeBoss(BossChokranKit.BossPrefab(BossChokranKit.FlagTree("ChokranWave", "ChokranWaveCame"), null), out _, out _, out _);
            List<UnitControllerBoss2.EAction> pool = EnemiesKit.Get<List<UnitControllerBoss2.EAction>>(boss, "_actionsAvailable");
            // The graph is held still: the test sends what its states would.
            boss.SetBehaviourActive(false);
            Engine.Step(90);
            Assert.Equal(new[] { UnitControllerBoss2.EAction.AttackSingle }, pool);

            // Two counted attacks open the shadow; using it closes it again.
            boss.BehaviourInstance.SendMessageToUnit("incrementAttackCount");
            boss.BehaviourInstance.SendMessageToUnit("incrementAttackCount");
            Engine.Step(2);
            Assert.Contains(UnitControllerBoss2.EAction.Shadow, pool);
            boss.BehaviourInstance.SetFlag("ShadowTime", Time.time);
            boss.BehaviourInstance.SendMessageToUnit("shadowUsed");
            Engine.Step(90);
            Assert.DoesNotContain(UnitControllerBoss2.EAction.Shadow, pool);

            // Heavy damage in stage 0 does not open the air spikes; under 60 % the single attack
            // gives way to the chain, and from then on heavy damage opens the air spikes.
            boss.HealthEntity.TakeDamage(35f, null, out _);
            Engine.Step(90);
            Assert.DoesNotContain(UnitControllerBoss2.EAction.AirSpikes, pool);
            boss.HealthEntity.TakeDamage(10f, null, out _);
            Engine.Step(90);
            Assert.Equal(new[] { UnitControllerBoss2.EAction.AttackChain }, pool);
            boss.HealthEntity.TakeDamage(30f, null, out _);
            Engine.Step(90);
            Assert.Contains(UnitControllerBoss2.EAction.AirSpikes, pool);
            Assert.Empty(_errors);
        }
    }
}
