using System.Collections.Generic;
using SaveSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J21: the infant boss's fight in its arena, in the world that the program's start enters. The
    /// arena and the boss are built as a level and its prefab hold them; the boss's animation
    /// events are sent by name, as its clips would.
    /// </summary>
    public class BossInfantTests : EnemiesWorld
    {
        private BossInfantKit.Arena _arena;

        [Fact]
        public void J21_InfantArenaSpawnsBossWhoseProjectilesHitAndWhoseDeathOpensTheArena()
        {
            PlayerController player = EnterWorld(12f);
            HealthEntity playerHealth = HittablePlayer(player);
            BossInfantKit.Positions();
            BossInfantKit.Arena arena = BossInfantKit.BuildArena(BossInfantKit.BossPrefab<UnitControllerBossInfant>("BossInfant", false), BossInfantKit.DeathEvent());
            List<EventMessage> defeated = new List<EventMessage>();
            EventMessenger.Subscribe<EventBossDefeated>(defeated.Add);
            Engine.Step(2);
            Assert.Null(Object.FindObjectOfType<UnitControllerBossInfant>());

            // The player walks into the arena: the boss appears at its spawn, in its intro (not
            // hittable, its behaviour waiting), the camera zone takes the player, the music starts
            // and the boss's health bar shows.
            player.PlayerPawn.Teleport(new Vector2(24f, 0f));
            Engine.Step(3);
            UnitControllerBossInfant boss = arena.Controller.GetComponentInChildren<UnitControllerBossInfant>();
            Assert.NotNull(boss);
            Assert.False(arena.SpawnTrigger.gameObject.activeSelf);
            Assert.Equal(28f, boss.transform.position.x, 1);
            Assert.False(boss.transform.Find("HurtBox").gameObject.activeSelf);
            Assert.False(boss.BehaviourInstance.IsBehaviourActive);
            Assert.Contains(arena.CameraZone, EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones"));
            Assert.True(Playing(arena.Music, "infant_loop0"));
            Assert.True(Hud("BossHealthbar").activeSelf);

            // The intro clip ends: the boss can be hit, its graph runs and sends it to another spot.
            boss.gameObject.SendMessage("OnAnimationCallbackOnIntroFinished");
            Engine.Step(200);
            Assert.True(boss.transform.Find("HurtBox").gameObject.activeSelf);
            Assert.Equal("Hover", StateOf(boss));
            Assert.InRange(Mathf.Abs(boss.transform.position.x - 28f), 2f, 9f);

            // Its attack clip spawns three projectiles on its orbits, which fly at the player.
            boss.gameObject.SendMessage("OnAnimationCallbackSpawnFewProjectiles");
            Assert.Single(Object.FindObjectsOfType<BossInfantSmallProjectile>());
            Assert.True(StepUntil(() => Object.FindObjectsOfType<BossInfantSmallProjectile>().Length == 0, 400), "the projectiles never went");
            Assert.True(playerHealth.CurrentHP < playerHealth.MaxHP, "no projectile hit the player");

            // The player's light attack hits the boss.
            Vector3 bossAt = boss.transform.position;
            player.PlayerPawn.Teleport(new Vector2(bossAt.x - 1.2f, 0f));
            player.PlayerPawn.SetFlipLeft(false, true);
            Engine.Step(2);
            Engine.Tap("j");
            Engine.Step(1);
            GameObject slash = player.transform.Find("Attacks/AttackLight").gameObject;
            slash.SetActive(true);
            Engine.Step(3);
            slash.SetActive(false);
            Engine.Step(1);
            Assert.Equal(90f, boss.HealthEntity.CurrentHP);

            // Below 45% health it enters stage 1: the platforms fall one after the other, the
            // camera bounds move down, the music goes to the next section.
            Hit(boss, 50);
            Assert.Equal(1f, Flag(boss, "stage"));
            Assert.Empty(arena.Triggered);
            CombatKit.Seconds(1.2f);
            Assert.Equal(new[] { "Platform0", "Platform1" }, arena.Triggered);
            Assert.Equal(arena.CamBoundsLB_Stage1.position, arena.CamBoundsLB.position);
            Assert.True(Playing(arena.Music, "infant_loop1"));

            // Below 10% it enters stage 2: the music's extra layer, started silent, comes in.
            Assert.Equal(0f, Audio(arena.Music, "infant_layer1").volume);
            Hit(boss, 35);
            Assert.Equal(2f, Flag(boss, "stage"));
            Assert.Equal(1f, Audio(arena.Music, "infant_layer1").volume);

            // It dies: the win is saved, the death event runs, moonhunger goes off, the door opens,
            // the side damagers stop, the camera is let go, the music ends and the player is
            // briefly out of harm's way; a statue stays where its body was.
            MoonhungerOn();
            Assert.Null(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(BossInfantKit.DefeatedFlag));
            Hit(boss, 100);
            Assert.True(boss.IsDead);
            Engine.Step(2);
            Assert.True(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(BossInfantKit.DefeatedFlag));
            Assert.True(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(BossInfantKit.DeathEventFlag));
            Assert.False(SavesHandler.ActiveSave.WorldData.MoonhungerActive);
            Assert.Equal("Door", arena.Triggered[arena.Triggered.Count - 1]);
            Assert.False(arena.SideDamager.activeSelf);
            Assert.True(arena.CameraController == null);
            Assert.DoesNotContain(arena.CameraZone, EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones"));
            Assert.True(Playing(arena.Music, "infant_end"));
            Assert.Single(defeated);
            Assert.True(player.HealthEntity.IsIgnoringDamage);
            CombatKit.Seconds(10.5f);
            Assert.True(boss == null);
            Assert.NotNull(GameObject.Find("InfantStatue(Clone)"));
            Assert.False(player.HealthEntity.IsIgnoringDamage);
            EventMessenger.Unsubscribe<EventBossDefeated>(defeated.Add);
            Assert.Empty(_errors);
        }

        /// <summary>
        /// The world entered, the arena built, the player walked in and the boss's intro over; the
        /// boss has made its first flight to another spot.
        /// </summary>
        private UnitControllerBossInfant StartFight(params object[] bossFields)
        {
            PlayerController player = EnterWorld(12f);
            HittablePlayer(player);
            BossInfantKit.Positions();
            _arena = BossInfantKit.BuildArena(BossInfantKit.BossPrefab<UnitControllerBossInfant>("BossInfant", false, bossFields), null);
            Engine.Step(2);
            player.PlayerPawn.Teleport(new Vector2(24f, 0f));
            Engine.Step(3);
            UnitControllerBossInfant boss = _arena.Controller.GetComponentInChildren<UnitControllerBossInfant>();
            boss.gameObject.SendMessage("OnAnimationCallbackOnIntroFinished");
            Engine.Step(200);
            return boss;
        }

        [Fact]
        public void J21_DamageWithinItsRetentionQueuesAScreamAndSpikesHurtLessAndMoveTheBoss()
        {
            UnitControllerBossInfant boss = StartFight();

            // Two blows of 10 more than the 5 s retention apart do not add up to the 15 limit.
            Hit(boss, 10);
            CombatKit.Seconds(6f);
            Hit(boss, 10);
            Assert.Equal("Hover", StateOf(boss));

            // A third within the retention does: the scream is queued, the graph screams (clearing
            // the flag) until the scream clip ends, and the count starts again.
            Hit(boss, 10);
            Assert.Equal("Scream", StateOf(boss));
            Assert.Equal(0f, Flag(boss, "screamQueued"));
            EnemiesKit.AnimatorSends(boss, BehaviourStateMachine.EventInput.EStateTrigger.OnAttackComplete);
            Engine.Step(3);
            Assert.Equal("Hover", StateOf(boss));
            Hit(boss, 10);
            Assert.Equal("Hover", StateOf(boss));
            Assert.Equal(60f, boss.HealthEntity.CurrentHP);

            // Spikes hurt through the spike receiver at half damage and send the boss to another
            // spot; the spike receiver is off until it gets there.
            GameObject spikeReceiver = boss.transform.Find("SpikeReceiver").gameObject;
            Assert.True(StepUntil(() => spikeReceiver.activeSelf, 240), "the boss never settled");
            // The flier's own jitter of 1 clears its target before it gets within reach of the spot.
            Engine.SetField(boss.UnitPawn, "_targetPositionRandomizedRadius", 1f);
            Transform from = EnemiesKit.Get<Transform>(boss, "_occupiedPosition");
            CombatKit.Swing(CombatKit.Hitbox(spikeReceiver.transform.position, EDamageReceiverLayer.Spike, new DamageTriggerProperties { Damage = 10 }));
            Assert.Equal(55f, boss.HealthEntity.CurrentHP);
            Assert.False(spikeReceiver.activeSelf);
            Transform to = EnemiesKit.Get<Transform>(boss, "_occupiedPosition");
            Assert.InRange(Vector2.Distance(from.position, to.position), 2f, 9f);
            Assert.True(StepUntil(() => spikeReceiver.activeSelf, 240), "the spike receiver never came back");
            Assert.Empty(_errors);
        }

        [Fact]
        public void J21_CloningComesBackAfterTheClonesDieAndTheBossTakesItsClonesWithIt()
        {
            UnitControllerBossInfant clone0 = BossInfantKit.BossPrefab<UnitControllerBossInfant>("InfantClone", true);
            UnitControllerBossInfant clone1 = BossInfantKit.BossPrefab<UnitControllerBossInfantCloneS1>("InfantCloneS1", true);
            UnitControllerBossInfant boss = StartFight("_cloneStage0Prefab", clone0, "_cloneStage1Prefab", clone1,
                "_cloneStage1ChanceDouble", 0f, "_cloneStage0Cooldown", 10f);
            List<UnitController> clones = new List<UnitController>();
            boss.OnCloneSpawned += clones.Add;

            // Ten seconds into the game, cloning is available; the cloning clip makes one clone,
            // which flies to a spot of its own.
            Assert.True(StepUntil(() => Flag(boss, "s0cloningAvailable") == 1f, 600), "cloning never became available");
            boss.gameObject.SendMessage("OnAnimationCallbackCloneStage0");
            Assert.Equal(0f, Flag(boss, "s0cloningAvailable"));
            UnitController clone = Assert.Single(clones);
            Engine.Step(2);
            Transform cloneSpot = EnemiesKit.Get<Transform>(clone, "_occupiedPosition");
            Assert.NotNull(cloneSpot);
            Assert.NotSame(EnemiesKit.Get<Transform>(boss, "_occupiedPosition"), cloneSpot);
            Assert.Equal((Vector2)cloneSpot.position, clone.UnitPawn.MoveTargetPos);

            // While it lives, cloning stays off; once it dies, it comes back after the cooldown.
            CombatKit.Seconds(12f);
            Assert.Equal(0f, Flag(boss, "s0cloningAvailable"));
            clone.HealthEntity.TakeDamage(100f, null, out bool killed);
            Assert.True(killed);
            CombatKit.Seconds(9f);
            Assert.Equal(0f, Flag(boss, "s0cloningAvailable"));
            CombatKit.Seconds(1.5f);
            Assert.Equal(1f, Flag(boss, "s0cloningAvailable"));

            // A double cloning makes two clones, and the stage 1 cloning ends both of them.
            Engine.SetField(boss, "_cloneStage1ChanceDouble", 1f);
            boss.gameObject.SendMessage("OnAnimationCallbackCloneStage0");
            Engine.Step(2);
            boss.gameObject.SendMessage("OnAnimationCallbackCloneStage1");
            Assert.True(clones[1].IsDead && clones[2].IsDead);

            // The stage 1 clone keeps above the player, its x mapped from the player's.
            UnitController follower = clones[3];
            Assert.IsType<UnitControllerBossInfantCloneS1>(follower);
            Engine.Step(2);
            Assert.Equal(new Vector2(25.6f, 5f), follower.UnitPawn.MoveTargetPos);

            // The boss's death takes every clone with it; no statue stays for a clone.
            boss.gameObject.SendMessage("OnAnimationCallbackCloneStage0");
            CombatKit.Seconds(2f);
            Hit(boss, 100);
            Assert.True(follower.IsDead && clones[4].IsDead && clones[5].IsDead);
            CombatKit.Seconds(10.5f);
            Assert.Single(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "InfantStatue(Clone)");
            Assert.Empty(_errors);
        }

        [Fact]
        public void J21_StageOneGroundsTheBossItsTentaclesReachTheWallsAndItsHomingShotFindsThePlayer()
        {
            UnitControllerBossInfant boss = StartFight();
            PlayerController player = SceneController.Instance.Player;
            HealthEntity playerHealth = player.HealthEntity;
            BossInfantKit.AddStage1Attacks(boss);
            ArenaWalls();
            Hit(boss, 60);
            Assert.Equal(1f, Flag(boss, "stage"));

            // The stage clip's event grounds the boss: its body is solid and falls.
            Rigidbody2D body = boss.GetComponent<Rigidbody2D>();
            boss.gameObject.SendMessage("OnAnimationCallbackSetStage1");
            Assert.Equal(1.5f, body.gravityScale);
            Assert.True(boss.GetComponent<BoxCollider2D>().enabled);
            // It lands at (28, 1), the player stands 4 to its left.
            body.bodyType = RigidbodyType2D.Kinematic;
            body.velocity = Vector2.zero;
            body.position = new Vector2(28f, 1f);
            boss.transform.position = new Vector3(28f, 1f, 0f);
            player.PlayerPawn.Teleport(new Vector2(24f, 0f));
            Engine.Step(60);

            // The tentacles clip: both stretch out to the walls, wait, and pull back, leaving spikes
            // on the floor on the way back; one hits the player on its way out and again on its
            // way back.
            float full = playerHealth.CurrentHP;
            boss.gameObject.SendMessage("OnAnimationCallbackSpawnS1WideTentacles");
            Transform right = boss.transform.Find("Tentacles/TentacleRight");
            Transform left = boss.transform.Find("Tentacles/TentacleLeft");
            Assert.True(right.gameObject.activeSelf && left.gameObject.activeSelf);
            Assert.True(StepUntil(() => right.position.x >= 39f && left.position.x <= 17f, 120), "the tentacles never reached the walls");
            Assert.True(StepUntil(() => !right.gameObject.activeSelf && !left.gameObject.activeSelf, 240), "the tentacles never came back");
            Assert.NotEmpty(System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "InfantSpike(Clone)" && t.position.y == 0f));
            Assert.Equal(full - 20f, playerHealth.CurrentHP);

            // The homing clip: the projectile is held above the boss, then turns onto the player.
            Engine.Step(60);
            float before = playerHealth.CurrentHP;
            boss.gameObject.SendMessage("OnAnimationCallbackSpawnHomingProjectile");
            Assert.NotNull(Object.FindObjectOfType<BossInfantHomingProjectile>());
            Assert.True(StepUntil(() => playerHealth.CurrentHP < before, 300), "the homing projectile never hit");
            Assert.Equal(before - 8f, playerHealth.CurrentHP);
            Assert.Empty(_errors);
        }

        /// <summary>The arena's side walls, at x = 17 and 39, which the tentacles' raycasts find.</summary>
        private static void ArenaWalls()
        {
            foreach (float x in new[] { 16.5f, 39.5f })
            {
                GameObject wall = new GameObject("Wall");
                wall.layer = LayerMask.NameToLayer("Ground");
                wall.transform.position = new Vector3(x, 3f, 0f);
                wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 10f);
            }
        }

        [Fact]
        public void J21_ADefeatedArenaIsTakenDownAndAPlayerDeathStopsThePlatformsFalling()
        {
            UnitControllerBossInfant boss = StartFight();
            PlayerController player = SceneController.Instance.Player;

            // The player dies as stage 1 begins: no platform falls, the boss takes no more harm.
            Hit(boss, 60);
            Assert.Equal(1f, Flag(boss, "stage"));
            player.HealthEntity.TakeDamage(1000f, null, out bool killed);
            Assert.True(killed);
            CombatKit.Seconds(1.5f);
            Assert.Empty(_arena.Triggered);
            Assert.True(boss.HealthEntity.IsIgnoringDamage);

            // With the win saved, a newly loaded arena takes itself down: its platforms go, the
            // side damagers stop and walking in spawns nothing.
            SavesHandler.ActiveSave.GlobalFlags.SetFlag(BossInfantKit.DefeatedFlag, true);
            BossInfantKit.Arena arena = BossInfantKit.BuildArena(BossInfantKit.BossPrefab<UnitControllerBossInfant>("BossInfant2", false), null);
            Engine.Step(2);
            Assert.True(arena.Controller == null);
            Assert.False(arena.SideDamager.activeSelf);
            Assert.True(arena.Platforms[0] == null && arena.Platforms[1] == null);
            Assert.NotNull(_arena.Platforms[0]);
            Assert.Empty(_errors);
        }

        /// <summary>A blow of the given damage from an attack box put on the boss's hurt box.</summary>
        private static void Hit(UnitController boss, int damage)
        {
            CombatKit.Swing(CombatKit.Hitbox(boss.transform.Find("HurtBox").position, EnemiesKit.EnemyLayer, new DamageTriggerProperties { Damage = damage }));
        }

        private static bool Playing(MusicPlayHorizontal music, string id)
        {
            ClockStone.AudioObject audio = Audio(music, id);
            return audio != null && audio.IsPlaying();
        }

        private static ClockStone.AudioObject Audio(MusicPlayHorizontal music, string id)
        {
            return System.Array.Find(music.GetComponentsInChildren<ClockStone.AudioObject>(), a => a.audioItem.Name == id);
        }

        private static GameObject Hud(string path)
        {
            return GameObject.Find("ScreenUI").transform.Find(path).gameObject;
        }
    }
}
