using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J25: the boss Wanda's fight in the world that the program's start enters, its arena built as
    /// its chunk holds it (see WandaArena); the animator's clip events are sent by name.
    /// </summary>
    public class BossWandaTests : EnemiesWorld
    {
        private static T Hud<T>(string path) where T : Component
        {
            return GameObject.Find("ScreenUI").transform.Find(path).GetComponent<T>();
        }

        [Fact]
        public void J25_WandaKneelsTransformsFightsTwoStagesDiesAndStaysDead()
        {
            PlayerController player = EnterWorld(5f);
            HealthEntity health = HittablePlayer(player);
            float fullHealth = health.CurrentHP;
            WandaArena w = WandaArena.Load(11f);
            Engine.Step(3);

            // The chunk loads: the NPC stands there, unhittable until the player has talked to it.
            UnitControllerNPCWanda npc = Find<UnitControllerNPCWanda>();
            Assert.NotNull(npc);
            Assert.True(w.SpawnerNPC.gameObject.activeSelf);
            GameObject npcHurtBox = npc.transform.Find("HurtBox").gameObject;
            Assert.False(npcHurtBox.activeSelf);
            player.PlayerPawn.Teleport(new Vector2(10f, 0f));
            Engine.Step(3);
            Assert.Equal(1f, SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<float>(WandaArena.NpcStageFlag));
            Assert.True(npcHurtBox.activeSelf);

            // The player strikes her: she kneels, the scene before the fight plays, then the arena
            // closes, the camera holds to it and she transforms.
            WandaArena.PlayerStrikes(player);
            Assert.False(npcHurtBox.activeSelf);
            Assert.False(npc.transform.Find("Talk").gameObject.activeSelf);
            Assert.True(WandaArena.AnimatorHolds(npc.GetComponent<Animator>(), "doKneel"));
            Assert.False(npc.HealthEntity.IsDead);
            Engine.Step(20);
            Assert.All(w.Blocking, b => Assert.True(b.gameObject.activeSelf));
            Assert.Contains<CameraZone>(w.Camera, EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones"));
            Assert.True(WandaArena.AnimatorHolds(npc.GetComponent<Animator>(), "doTransform"));

            // The transformation clip ends with its event Die, which the engine delivers to the NPC's
            // health: stage one rises where she stood, with its health bar, the music and the
            // tentacles that come up at the player.
            npc.gameObject.SendMessage("Die", 0);
            Engine.Step(2);
            UnitControllerBossWanda1 wanda1 = Find<UnitControllerBossWanda1>();
            Assert.NotNull(wanda1);
            Assert.Same(w.Arena.transform, wanda1.transform.parent);
            Assert.Equal(new Vector3(11f, 0f, -1f), wanda1.transform.position);
            Assert.Equal("Wanda", Hud<TextMeshProUGUI>("BossHealthbar/Name").text);
            Assert.True(WandaArena.Playing("Wanda_Loop1"));
            Assert.True(w.Tentacles.IsPassiveSpawnActive);

            // Her cast throws an orb at the player, who has stepped back; it bursts on the player.
            player.PlayerPawn.Teleport(new Vector2(6f, 0f));
            Engine.Step(10);
            Assert.True(wanda1.IsFlipX);
            wanda1.gameObject.SendMessage("OnAnimationCallbackSpawnProjectile");
            Assert.True(StepUntil(() => health.CurrentHP < fullHealth, 120), "the orb never hit the player");
            Assert.Equal(fullHealth - 15f, health.CurrentHP);
            Assert.True(StepUntil(() => Find<BossWandaTentacle>() != null, 90), "no tentacle came up");
            BossWandaTentacle tentacle = Find<BossWandaTentacle>();
            Assert.Same(w.Tentacles.transform, tentacle.transform.parent);
            Assert.Equal(player.transform.position.x, tentacle.transform.position.x, 3);
            Engine.Step(20);
            Assert.True(WandaArena.AnimatorHolds(tentacle.GetComponent<Animator>(), "deployed"));
            tentacle.gameObject.SendMessage("OnAnimationCallbackFinished");
            Engine.Step(1);
            Assert.True(tentacle == null);

            // Stage one's transformation clip ends: stage two takes its place, facing the same way,
            // the passive tentacles stop and the music moves on.
            wanda1.gameObject.SendMessage("OnAnimationCallbackTransformDone");
            Engine.Step(2);
            Assert.True(wanda1 == null);
            UnitControllerBossWanda2 wanda2 = Find<UnitControllerBossWanda2>();
            Assert.NotNull(wanda2);
            Assert.Equal(new Vector3(11f, 0f, -1f), wanda2.transform.position);
            Assert.True(wanda2.IsFlipX);
            Assert.False(w.Tentacles.IsPassiveSpawnActive);
            Assert.Equal(new Vector2(3f, 19f), EnemiesKit.Get<Vector2>(wanda2.UnitPawn, "_jumpHorizontalLimits"));
            Engine.Step(30);
            Assert.True(WandaArena.Playing("Wanda_Loop2"));
            Assert.False(WandaArena.Playing("Wanda_Loop1"));
            // Its graph learns which attacks are ready: the slash is, the heads are cooling down.
            Assert.Equal(0f, Flag(wanda2, "_meleeAttackAvailable"));
            Assert.Equal(-1f, Flag(wanda2, "_rangedAttackAvailable"));

            // Two hits call the garden: the clip pins her and the arena grows its tentacles at the
            // player one by one; when they are out she is let go and the clip told to stop.
            player.PlayerPawn.Teleport(new Vector2(10f, 0f));
            WandaArena.PlayerStrikes(player);
            Assert.Equal("Fight", StateOf(wanda2));
            WandaArena.PlayerStrikes(player);
            Assert.Equal("Garden", StateOf(wanda2));
            Assert.Equal(0f, Flag(wanda2, "_gardenAvailable"));
            int before = Object.FindObjectsOfType<BossWandaTentacle>().Length;
            wanda2.gameObject.SendMessage("OnAnimationCallbackDoGarden");
            Assert.Equal(RigidbodyType2D.Kinematic, wanda2.UnitPawn.UnitRigidBody.bodyType);
            Engine.Step(45);
            Assert.Equal(before + 3, Object.FindObjectsOfType<BossWandaTentacle>().Length);
            Assert.Equal(RigidbodyType2D.Dynamic, wanda2.UnitPawn.UnitRigidBody.bodyType);
            Assert.True(WandaArena.AnimatorHolds(wanda2.GetComponent<Animator>(), "stopGarden"));

            // The player beats stage two: the defeat is saved, moonhunger lifts, the arena opens,
            // the camera and the music let go, the closing scene runs and the player is spared
            // for a while.
            MoonhungerOn();
            for (int i = 0; i < 8 && !wanda2.IsDead; i++)
            {
                WandaArena.PlayerStrikes(player);
            }
            Assert.True(wanda2.IsDead);
            Engine.Step(2);
            Assert.True(Flag(WandaArena.DeadFlag));
            Assert.True(Flag(WandaArena.EpilogueFlag));
            Assert.False(SavesHandler.ActiveSave.WorldData.MoonhungerActive);
            Assert.DoesNotContain<CameraZone>(w.Camera, EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones"));
            Assert.True(player.HealthEntity.IsIgnoringDamage);
            Engine.Step(30);
            Assert.True(WandaArena.Playing("Wanda_End"));
            Assert.False(WandaArena.Playing("Wanda_Loop2"));
            Engine.Step(5 * 60);
            Assert.All(w.Blocking, b => Assert.True(b == null));
            Assert.False(player.HealthEntity.IsIgnoringDamage);

            // The chunk loads again later: Wanda is gone for good, her spawner stays off.
            Object.Destroy(w.Arena.gameObject);
            Engine.Step(1);
            WandaArena again = WandaArena.Load(11f);
            Engine.Step(3);
            Assert.False(again.SpawnerNPC.gameObject.activeSelf);
            Assert.Null(Find<UnitControllerNPCWanda>());
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }

        /// <summary>The fight up to stage two: talk, strike, the scene, both transformations.</summary>
        private static UnitControllerBossWanda2 ReachStageTwo(PlayerController player)
        {
            Engine.Step(3);
            player.PlayerPawn.Teleport(new Vector2(10f, 0f));
            Engine.Step(3);
            WandaArena.PlayerStrikes(player);
            Engine.Step(20);
            Find<UnitControllerNPCWanda>().gameObject.SendMessage("Die", 0);
            Engine.Step(2);
            Find<UnitControllerBossWanda1>().gameObject.SendMessage("OnAnimationCallbackTransformDone");
            Engine.Step(2);
            return Find<UnitControllerBossWanda2>();
        }

        /// <summary>
        /// Stage two's heads hold by her until the player comes near, then home in and burst on
        /// the player; a head killed first is defused and hurts no one. Her skin-shedding jump
        /// lands past the player, kept inside the arena's limits, and she turns to face back; the
        /// shed skin goes when its graph says so. When the player dies mid-fight the garden lets
        /// her go, the heads vanish, the camera and music reset and she stops taking damage.
        /// </summary>
        [Fact]
        public void WandaStageTwoHeadsJumpAndPlayerDeath()
        {
            PlayerController player = EnterWorld(5f);
            HealthEntity health = HittablePlayer(player);
            WandaArena w = WandaArena.Load(11f);
            UnitControllerBossWanda2 wanda2 = ReachStageTwo(player);
            Assert.NotNull(wanda2);
            float fullHealth = health.CurrentHP;

            // Heads: the player waits out of reach while they settle by her.
            player.PlayerPawn.Teleport(new Vector2(0f, 0f));
            Engine.Step(2);
            wanda2.gameObject.SendMessage("OnAnimationCallbackSpawnHeads");
            BossWanda2Head[] heads = Object.FindObjectsOfType<BossWanda2Head>().OrderBy(h => h.name).ToArray();
            Assert.Equal(2, heads.Length);
            Engine.Step(240);
            BossWanda2Head left = heads.OrderBy(h => h.transform.position.x).First();
            BossWanda2Head right = heads.OrderBy(h => h.transform.position.x).Last();
            Assert.InRange(left.transform.position.x, 9f, 10f);
            Assert.InRange(right.transform.position.x, 12f, 13f);
            Assert.Equal(fullHealth, health.CurrentHP);
            left.GetComponent<HealthEntity>().TakeDamage(10f, null, out _);
            player.PlayerPawn.Teleport(new Vector2(5f, 0f));
            Assert.True(StepUntil(() => health.CurrentHP < fullHealth, 180), "no head burst on the player; at " + (right == null ? "gone" : right.transform.position.ToString()));
            Assert.Equal(fullHealth - 20f, health.CurrentHP);
            Engine.Step(90);
            Assert.True(left == null && right == null);
            Assert.Empty(EnemiesKit.Get<List<BossWanda2Head>>(wanda2.UnitPawn, "_activeHeads"));

            // The skin-shedding jump: two past the player would leave the arena, so she lands on
            // its left limit, turned back towards the player; the skin stays where she stood.
            player.PlayerPawn.Teleport(new Vector2(4f, 0f));
            Engine.Step(2);
            wanda2.gameObject.SendMessage("OnAnimationCallbackShedSkinJump");
            UnitControllerBossWanda2Skin skin = Find<UnitControllerBossWanda2Skin>();
            Assert.Equal(11f, skin.transform.position.x, 3);
            Assert.True(skin.IsFlipX);
            Assert.True(wanda2.IsFlipX);
            Engine.Step(60);
            Assert.Equal(3f, wanda2.transform.position.x, 2);
            Assert.False(wanda2.IsFlipX);
            Engine.Step(15);
            Assert.True(skin.IsDead);

            // The player dies in the middle of a garden.
            wanda2.gameObject.SendMessage("OnAnimationCallbackSpawnHeads");
            wanda2.gameObject.SendMessage("OnAnimationCallbackDoGarden");
            Engine.Step(2);
            Assert.Equal(RigidbodyType2D.Kinematic, wanda2.UnitPawn.UnitRigidBody.bodyType);
            player.HealthEntity.Die(0);
            Engine.Step(2);
            Assert.Equal(RigidbodyType2D.Dynamic, wanda2.UnitPawn.UnitRigidBody.bodyType);
            Assert.True(WandaArena.AnimatorHolds(wanda2.GetComponent<Animator>(), "stopGarden"));
            Assert.Empty(EnemiesKit.Get<List<BossWanda2Head>>(wanda2.UnitPawn, "_activeHeads"));
            Assert.True(wanda2.HealthEntity.IsIgnoringDamage);
            Assert.DoesNotContain<CameraZone>(w.Camera, EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones"));
            Engine.Step(30);
            Assert.False(WandaArena.Playing("Wanda_Loop2"));
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }

        private static bool Flag(string key)
        {
            return SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(key) == true;
        }
    }
}
