using ScriptedEvents;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J24: the sculptor's arena in the world that the program's start enters. The arena is built
    /// as its scene holds it (SculptorKit); the animator's part is stood in for by the animation
    /// events sent by name and by the heal state's behaviour called as the animator calls it.
    /// </summary>
    public class BossSculptorTests : EnemiesWorld
    {
        private static bool Playing(string audioId)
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

        private static void Hit(Vector2 position, int damage)
        {
            // The player's swing: a trigger on a moving body, so that it reaches static hurt boxes too.
            DamagingTrigger swing = CombatKit.Hitbox(position, EnemiesKit.EnemyLayer, new DamageTriggerProperties { Damage = damage });
            swing.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            CombatKit.Swing(swing);
        }

        [Fact]
        public void J24_SculptorArenaFromEncounterThroughFirstOneAndSpearsToDeathAndOutro()
        {
            PlayerController player = EnterWorld(0f);
            HealthEntity playerHealth = HittablePlayer(player);
            foreach (string loop in new[] { "Sculptor_Stage1", "Sculptor_Stage2", "Sculptor_End" })
            {
                AudioController.GetAudioItem(loop).Loop = ClockStone.AudioItem.LoopMode.LoopSubitem;
            }
            SculptorKit.Arena arena = SculptorKit.Build(
                SculptorKit.EventTree<Event_General_TriggerEntity>("Encounter", "_id", SculptorKit.MusicTrigger),
                SculptorKit.EventTree<Event_General_SetFlag>("FirstOneFalls", "_key", "first_one_fallen", "_useBool", true, "_valueBool", true),
                SculptorKit.EventTree<Event_General_TriggerEntity>("SculptorFalls", "_id", SculptorKit.KneelTrigger));
            UnitControllerNPCSculptor npc = null;
            arena.NpcSpawner.OnUnitSpawned += (spawner, unit) => npc = (UnitControllerNPCSculptor)unit;
            Engine.Step(2);
            Assert.NotNull(npc);
            Assert.True(arena.Door.IsDoorOpen);

            // The player walks up to the sculptor: the encounter runs, the music starts, the door shuts
            // behind, and behind a black screen the sculptor rises away and returns as the boss.
            player.PlayerPawn.Teleport(new Vector2(13f, 0f));
            Engine.Step(3);
            Assert.True(Playing("Sculptor_Stage1"));
            Assert.False(arena.Door.IsDoorOpen);
            CombatKit.Seconds(6f);
            Assert.True(npc == null);
            UnitControllerBossSculptor sculptor = arena.Controller.GetComponentInChildren<UnitControllerBossSculptor>();
            Assert.NotNull(sculptor);
            Assert.Equal("boss_sculptor", sculptor.UnitID);
            Assert.True(sculptor.HealthEntity.IsIgnoringDamage);
            Assert.All(arena.Mirrors, mirror => Assert.Equal(SculptorMirror.EMirrorState.Nominal, mirror.CurrentState));

            // A hit breaks the left mirror; a second later the First One comes to repair it, and the
            // heal state that its animator enters opens its hurt box and heals the mirror.
            Hit(new Vector2(12f, 1f), 40);
            Assert.Equal(SculptorMirror.EMirrorState.Broken, arena.Mirrors[0].CurrentState);
            CombatKit.Seconds(1.2f);
            UnitControllerBossTheFirstOne firstOne = arena.Controller.GetComponentInChildren<UnitControllerBossTheFirstOne>();
            Assert.NotNull(firstOne);
            Assert.Equal(13.5f, firstOne.transform.position.x, 2);
            ScriptableObject.CreateInstance<StateMachineBossTheFirstOneHeal>().OnStateEnter(firstOne.GetComponent<Animator>(), default, 0);
            Engine.Step(2);
            Assert.Equal(SculptorMirror.EMirrorState.Repairing, arena.Mirrors[0].CurrentState);

            // Hitting it drains the First One's shared health: the mirrors go dark, and behind a black
            // screen the music moves on, it is gone and the sculptor can be hurt.
            Hit(new Vector2(13.5f, 1f), 25);
            Assert.True(arena.FirstOneHealth.IsDead);
            Assert.Equal(SculptorMirror.EMirrorState.Inactive, arena.Mirrors[0].CurrentState);
            CombatKit.Seconds(4.5f);
            Assert.True(firstOne == null);
            Assert.True(Playing("Sculptor_Stage2"));
            Assert.Equal(SculptorMirror.EMirrorState.Nominal, arena.Mirrors[0].CurrentState);
            Assert.Equal(SculptorMirror.EMirrorState.Inactive, arena.Mirrors[1].CurrentState);
            Assert.False(sculptor.HealthEntity.IsIgnoringDamage);
            Assert.False(playerHealth.IsIgnoringDamage);

            // Stage 2: the sculptor's clip raises the vertical spears; they fall on the player.
            player.PlayerPawn.Teleport(new Vector2(17f, 0f));
            float health = playerHealth.CurrentHP;
            sculptor.gameObject.SendMessage("OnAnimationCallbackInvokeSpearsVertical");
            Assert.False(arena.SpearsVertical.IsAvailable);
            Assert.False(sculptor.GetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearsVertical));
            CombatKit.Seconds(1.5f);
            Assert.True(playerHealth.CurrentHP < health, "spears missed");
            Assert.True(arena.SpearsVertical.IsAvailable);
            Assert.True(sculptor.GetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearsVertical));

            // Its summoning clip brings an angel out of the mirror that stays for stage 2.
            sculptor.gameObject.SendMessage("OnAnimationCallbackInvokeAngelsSummon");
            CombatKit.Seconds(0.8f);
            UnitController angel = arena.Mirrors[0].GetComponentInChildren<UnitController>();
            Assert.Equal("Angel(Clone)", angel.name);

            // A killing hit leaves it at 1 health, kneeling; the death tree ends it, the boss is
            // announced killed, and after the outro the main menu shows the credits.
            player.PlayerPawn.Teleport(new Vector2(13f, 0f));
            Hit(new Vector2(24f, 1f), 60);
            Assert.Equal(1f, sculptor.HealthEntity.CurrentHP);
            Assert.False(sculptor.IsDead);
            CombatKit.Seconds(2.5f);
            Assert.True(sculptor.IsDead);
            Assert.Equal(SculptorMirror.EMirrorState.Inactive, arena.Mirrors[0].CurrentState);
            Assert.True(angel.IsDead);
            Assert.True(Playing("Sculptor_End"));
            CombatKit.Seconds(5.5f);
            Assert.True(SceneManager.GetSceneByName("CutsceneOutro").isLoaded);
            // The player holds submit to skip the outro.
            Engine.Press("enter");
            Assert.True(StepUntil(() => SceneManager.GetSceneByName("MainMenu").isLoaded, 300));
            Engine.Release("enter");
            Engine.Step(2);
            Assert.True(Object.FindObjectOfType<MoonscarsUI.MainMenu.CreditsView>(true).gameObject.activeInHierarchy);
            Assert.Empty(_errors);
        }

        /// <summary>The arena built and entered: the encounter has run and the boss is there.</summary>
        private static SculptorKit.Arena EnterArena(PlayerController player)
        {
            SculptorKit.Arena arena = SculptorKit.Build(
                SculptorKit.EventTree<Event_General_TriggerEntity>("Encounter", "_id", SculptorKit.MusicTrigger), null,
                SculptorKit.EventTree<Event_General_TriggerEntity>("SculptorFalls", "_id", SculptorKit.KneelTrigger));
            Engine.Step(2);
            player.PlayerPawn.Teleport(new Vector2(13f, 0f));
            CombatKit.Seconds(6f);
            Assert.NotNull(arena.Controller.GetComponentInChildren<UnitControllerBossSculptor>());
            return arena;
        }

        [Fact]
        public void InStageTwoABrokenMirrorStaysBroken()
        {
            PlayerController player = EnterWorld(0f);
            SculptorKit.Arena arena = EnterArena(player);
            Hit(new Vector2(12f, 1f), 40);
            CombatKit.Seconds(1.2f);
            UnitControllerBossTheFirstOne firstOne = arena.Controller.GetComponentInChildren<UnitControllerBossTheFirstOne>();
            ScriptableObject.CreateInstance<StateMachineBossTheFirstOneHeal>().OnStateEnter(firstOne.GetComponent<Animator>(), default, 0);
            Engine.Step();
            Hit(new Vector2(13.5f, 1f), 25);
            CombatKit.Seconds(4.5f);
            Assert.False(arena.Controller.GetComponentInChildren<UnitControllerBossSculptor>().HealthEntity.IsIgnoringDamage);

            // Repairs belong to the first stage: the First One is gone for good.
            Hit(new Vector2(12f, 1f), 40);
            Assert.Equal(SculptorMirror.EMirrorState.Broken, arena.Mirrors[0].CurrentState);
            CombatKit.Seconds(2f);
            Assert.Null(arena.Controller.GetComponentInChildren<UnitControllerBossTheFirstOne>());
            Assert.Equal(SculptorMirror.EMirrorState.Broken, arena.Mirrors[0].CurrentState);
            Assert.Empty(_errors);
        }

        [Fact]
        public void LateralSpearsWaitForThePlayerAndAreNotRaisedAgainWhileOut()
        {
            PlayerController player = EnterWorld(0f);
            HealthEntity playerHealth = HittablePlayer(player);
            SculptorKit.Arena arena = EnterArena(player);
            UnitControllerBossSculptor sculptor = arena.Controller.GetComponentInChildren<UnitControllerBossSculptor>();

            sculptor.gameObject.SendMessage("OnAnimationCallbackInvokeSpearsLateral");
            Assert.False(arena.SpearsLateral.IsAvailable);
            Assert.False(sculptor.GetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearsLateral));
            CombatKit.Seconds(2f);
            Assert.Single(Object.FindObjectsOfType<SculptorArenaSpear>());

            // A clip that still calls for them while they are out raises no second volley.
            sculptor.gameObject.SendMessage("OnAnimationCallbackInvokeSpearsLateral");
            Assert.Single(Object.FindObjectsOfType<SculptorArenaSpear>());

            // The player runs past the trigger: the spear flies out of the wall at the player.
            player.PlayerPawn.Teleport(new Vector2(29f, 0f));
            float health = playerHealth.CurrentHP;
            Engine.Step(2);
            Assert.True(arena.SpearsLateral.IsAvailable);
            CombatKit.Seconds(1f);
            Assert.True(playerHealth.CurrentHP < health);
            Assert.Empty(_errors);
        }
    }
}
