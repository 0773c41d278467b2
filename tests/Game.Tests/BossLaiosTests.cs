using System.Collections.Generic;
using ClockStone;
using SaveSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J23: the boss Laios in the world that the program's start enters, its arena built as the
    /// level holds it (see BossLaiosKit.cs); the parts' clips are stood in for by their animation
    /// events sent by name.
    /// </summary>
    public class BossLaiosTests : EnemiesWorld
    {
        private static string Playing(MusicPlayHorizontal music)
        {
            return EnemiesKit.Get<AudioObject>(music, "_loopObject").audioItem.Name;
        }

        private static bool CameraIn(CameraZone zone)
        {
            return EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones").Contains(zone);
        }

        [Fact]
        public void J23_LaiosFightHammersChangesStageDiesAndClosesTheArena()
        {
            PlayerController player = EnterWorld(0f);
            HealthEntity playerHealth = HittablePlayer(player);
            float fullHealth = playerHealth.CurrentHP;
            LaiosArena a = LaiosArena.Build(10f);
            int defeated = 0;
            System.Action<EventMessage> onDefeated = e => defeated++;
            EventMessenger.Subscribe<EventBossDefeated>(onDefeated);

            // The player walks into the arena: the camera takes the arena's zone and, after the
            // spawn delay with the music's intro, the boss's parts spawn and its first music plays.
            player.PlayerPawn.Teleport(new Vector2(8f, 0f));
            Engine.Step(3);
            Assert.True(CameraIn(a.Camera));
            Assert.Null(Object.FindObjectOfType<LaiosTorso>());
            CombatKit.Seconds(3.2f);
            Assert.NotNull(Object.FindObjectOfType<LaiosTorso>());
            Assert.Equal(2, Object.FindObjectsOfType<LaiosHandBottom>().Length);
            Assert.NotNull(Object.FindObjectOfType<UnitControllerLaiosHead>());
            Assert.Equal("laios_stage1", Playing(a.Music));

            // The top hands' spawn clip ends; after its cooldown, with the player in the hammer
            // zone, they hammer and the clip's event sends a wave each way: the left one runs over
            // the player.
            LaiosHandTop hands = Object.FindObjectOfType<LaiosHandTop>();
            hands.gameObject.SendMessage("OnSpawnAnimationOver");
            CombatKit.Seconds(5.1f);
            Assert.True(hands.IsAttacking);
            hands.gameObject.SendMessage("OnAnimationSpawnWaves");
            Assert.Equal(2, Object.FindObjectsOfType<LaiosHammerWave>().Length);
            CombatKit.Seconds(1.6f);
            Assert.Equal(fullHealth - 25f, playerHealth.CurrentHP);
            Assert.Empty(Object.FindObjectsOfType<LaiosHammerWave>());

            // The hammer clip ends: the finished attack brings down a stalactite wave.
            hands.gameObject.SendMessage("OnAnimationHammerDone");
            Assert.False(hands.IsAttacking);
            Assert.True(a.Stalactites.IsBusy);
            CombatKit.Seconds(0.6f);
            Assert.True(a.Stalactite.IsBusy);

            // Hits on the head wear the boss below 5%: once every part idles the music moves on,
            // the head dies, and stage 2 starts at full health with the palms.
            UnitControllerLaiosHead head = Object.FindObjectOfType<UnitControllerLaiosHead>();
            LaiosArena.Hit(head.transform.position + new Vector3(0f, 0.8f, 0f), 385);
            Assert.Equal(LaiosArena.BossHP - 385f, a.BossHealth.CurrentHP);
            CombatKit.Seconds(0.5f);
            Assert.Equal("laios_stage2", Playing(a.Music));
            CombatKit.Seconds(8f);
            Assert.True(head.HealthEntity.IsDead);
            Assert.Empty(Object.FindObjectsOfType<LaiosHandBottom>());
            Assert.Equal((float)LaiosArena.BossHP, a.BossHealth.CurrentHP);
            UnitControllerLaiosPalm[] palms = Object.FindObjectsOfType<UnitControllerLaiosPalm>();
            Assert.Equal(2, palms.Length);

            // The killing blow on a palm: the boss dies, the kill flag is saved, moonhunger goes
            // off, the music ends, and two seconds later the camera leaves the arena.
            MoonhungerOn();
            LaiosArena.Hit(palms[0].transform.position + new Vector3(0f, 0.8f, 0f), LaiosArena.BossHP);
            Assert.True(a.BossHealth.IsDead);
            Assert.Equal(1, defeated);
            Assert.True(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(LaiosArena.KilledFlag).Value);
            Assert.False(SavesHandler.ActiveSave.WorldData.MoonhungerActive);
            Assert.Equal("laios_end", EnemiesKit.Get<AudioObject>(a.Music, "_transitionObject").audioItem.Name);
            Assert.True(CameraIn(a.Camera));
            CombatKit.Seconds(2.2f);
            Assert.False(CameraIn(a.Camera));
            EventMessenger.Unsubscribe<EventBossDefeated>(onDefeated);
            Assert.Empty(_errors);
        }
    

        /// <summary>The player walks into the arena and the spawn delay runs out: the fight is on.</summary>
        private static void StartFight(PlayerController player)
        {
            player.PlayerPawn.Teleport(new Vector2(8f, 0f));
            CombatKit.Seconds(3.3f);
        }

        [Fact]
        public void J23_HeadSpitsThenWornOutOpensTheHeartUntilTheBossRecovers()
        {
            PlayerController player = EnterWorld(0f);
            HealthEntity playerHealth = HittablePlayer(player);
            float fullHealth = playerHealth.CurrentHP;
            LaiosArena a = LaiosArena.Build(10f, headHP: 100);
            StartFight(player);
            UnitControllerLaiosHead head = Object.FindObjectOfType<UnitControllerLaiosHead>();
            LaiosHandTop hands = Object.FindObjectOfType<LaiosHandTop>();
            LaiosTorso torso = Object.FindObjectOfType<LaiosTorso>();
            hands.gameObject.SendMessage("OnSpawnAnimationOver");

            // The head's spit clip: a spit is held at each hold point, then the first one is shot
            // at the player and hurts it; a player's hit downs the one still held only once shot.
            head.gameObject.SendMessage("OnAnimationSummonSpits");
            BossLaiosSpitProjectile[] spits = Object.FindObjectsOfType<BossLaiosSpitProjectile>();
            Assert.Equal(2, spits.Length);
            CombatKit.Seconds(0.5f);
            Assert.True(Vector2.Distance(spits[0].transform.position, head.transform.position + new Vector3(-1f, 1f, 0f)) < 0.2f);
            head.gameObject.SendMessage("OnAnimationPopSpit");
            CombatKit.Seconds(2f);
            Assert.Equal(fullHealth - 10f, playerHealth.CurrentHP);
            Assert.True(spits[0] == null);
            LaiosArena.Hit(spits[1].transform.position, 5);
            Assert.True(spits[1] != null);
            head.gameObject.SendMessage("OnAnimationPopSpit");
            LaiosArena.Hit(spits[1].transform.position, 5);
            CombatKit.Seconds(0.6f);
            Assert.True(spits[1] == null);

            // The head's health runs out: it is saved at 1 HP and the boss recovers, the head
            // ignoring hits, every hand locked (the player in the hammer zone meets no hammer)
            // and the heart open to hits on the boss's health.
            LaiosArena.Hit(head.transform.position + new Vector3(0f, 0.8f, 0f), 100);
            Assert.Equal(1f, head.HealthEntity.CurrentHP);
            Assert.True(torso.IsRecovering);
            Assert.True(head.HealthEntity.IsIgnoringDamage);
            Assert.True(hands.AttacksLocked);
            Assert.All(Object.FindObjectsOfType<LaiosHandBottom>(), h => Assert.True(h.AttacksLocked));
            CombatKit.Seconds(6f);
            Assert.False(hands.IsAttacking);
            LaiosArena.Hit(torso.transform.position + new Vector3(0f, 3.5f, 0f), 50);
            Assert.Equal(LaiosArena.BossHP - 150f, a.BossHealth.CurrentHP);

            // Eight seconds on, the heart closes, the head comes back healed and gilded and the
            // hands attack again.
            CombatKit.Seconds(2.5f);
            Assert.False(torso.IsRecovering);
            Assert.False(head.HealthEntity.IsIgnoringDamage);
            Assert.Equal(100f, head.HealthEntity.CurrentHP);
            Assert.True(head.HealthEntity.IsGilded);
            Assert.False(hands.AttacksLocked);
            Engine.Step(2);
            Assert.True(hands.IsAttacking);
            LaiosArena.Hit(torso.transform.position + new Vector3(0f, 3.5f, 0f), 50);
            Assert.Equal(LaiosArena.BossHP - 150f, a.BossHealth.CurrentHP);
            Assert.Empty(_errors);
        }

        [Fact]
        public void J23_FirstStageOnlyLaiosDiesBelowFivePercentAndAKilledOneStaysDown()
        {
            PlayerController player = EnterWorld(0f);
            LaiosArena a = LaiosArena.Build(10f, firstStageOnly: true);
            StartFight(player);
            UnitControllerLaiosHead head = Object.FindObjectOfType<UnitControllerLaiosHead>();

            // Below 5% this boss dies in its first stage: its parts go, the arena saves the kill.
            LaiosArena.Hit(head.transform.position + new Vector3(0f, 0.8f, 0f), 390);
            Engine.Step(2);
            Assert.True(a.BossHealth.IsDead);
            Assert.True(head.HealthEntity.IsDead);
            Assert.True(SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(LaiosArena.KilledFlag).Value);
            CombatKit.Seconds(1.2f);
            Assert.Empty(Object.FindObjectsOfType<LaiosHandBottom>());
            Assert.Empty(_errors);

            // The level loaded again with the kill in the save: entering the arena wakes nothing.
            Object.Destroy(a.Arena.gameObject);
            Engine.Step(2);
            player.PlayerPawn.Teleport(new Vector2(0f, 0f));
            Engine.Step(2);
            LaiosArena again = LaiosArena.Build(10f);
            StartFight(player);
            Assert.Null(Object.FindObjectOfType<LaiosTorso>());
            Assert.False(CameraIn(again.Camera));
            Assert.Empty(_errors);
        }

        [Fact]
        public void J23_StageTwoHandUncoversTheHeartThrowsTheHeadAndPalmsBringDownStalactites()
        {
            PlayerController player = EnterWorld(0f);
            HealthEntity playerHealth = HittablePlayer(player);
            float fullHealth = playerHealth.CurrentHP;
            LaiosArena a = LaiosArena.Build(10f);
            StartFight(player);
            UnitControllerLaiosHead head = Object.FindObjectOfType<UnitControllerLaiosHead>();
            LaiosHandTop hands = Object.FindObjectOfType<LaiosHandTop>();
            LaiosTorso torso = Object.FindObjectOfType<LaiosTorso>();
            LaiosArena.Hit(head.transform.position + new Vector3(0f, 0.8f, 0f), 385);
            CombatKit.Seconds(8.5f);
            UnitControllerLaiosPalm[] palms = Object.FindObjectsOfType<UnitControllerLaiosPalm>();
            Assert.Equal(2, palms.Length);
            hands.gameObject.SendMessage("OnSpawnAnimationOver");

            // The stage 2 clip shows the covering hand; worn out, it opens the second heart for
            // two seconds, the hands holding their attacks, then covers it again healed.
            torso.gameObject.SendMessage("OnAnimationCallbackEnableCover");
            Transform cover = torso.transform.Find("CoveringHand");
            Assert.True(cover.gameObject.activeSelf);
            LaiosArena.Hit(cover.position, 60);
            Assert.True(hands.S2HeartUncovered);
            torso.transform.Find("HeartS2").gameObject.SetActive(true);
            LaiosArena.Hit(cover.position, 50);
            Assert.Equal(LaiosArena.BossHP - 50f, a.BossHealth.CurrentHP);
            CombatKit.Seconds(2f);
            Assert.False(hands.S2HeartUncovered);
            HealthEntity coverHealth = cover.GetComponent<HealthEntity>();
            Assert.Equal(60f, coverHealth.CurrentHP);
            Assert.False(coverHealth.IsIgnoringDamage);

            // Ten seconds after their spawn clip the hands throw the head at the player (in the
            // boulder zone): aimed at the aim frame, it hits the player; the head grows back.
            CombatKit.Seconds(8f);
            Assert.True(hands.IsAttacking);
            hands.gameObject.SendMessage("OnAnimationAimHead");
            hands.gameObject.SendMessage("OnAnimationThrowHead");
            Transform headStage2 = hands.transform.Find("HeadStage2");
            Assert.False(headStage2.gameObject.activeSelf);
            Assert.NotNull(Object.FindObjectOfType<BossLaiosBoulderProjectile>());
            CombatKit.Seconds(2.1f);
            Assert.Equal(fullHealth - 30f, playerHealth.CurrentHP);
            Assert.True(headStage2.gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<BossLaiosBoulderProjectile>());
            hands.gameObject.SendMessage("OnAnimationBoulderDone");
            Assert.False(hands.IsAttacking);

            // The player comes to the left palm's zone; its sign clip starts the quake: the
            // stalactites on the left fall one after the other, those on the right stay.
            UnitControllerLaiosPalm left = System.Array.Find(palms, p => p.IsFlipX);
            player.PlayerPawn.Teleport(new Vector2(5f, 0f));
            Engine.Step(3);
            Assert.Equal(1f, Flag(left, "_playerInZone"));
            left.gameObject.SendMessage("OnAnimationStartEarthquake");
            Stalactite[] fallingLeft = EnemiesKit.Get<Stalactite[]>(a.Stalactites, "_stalactitesLeft");
            Stalactite[] right = EnemiesKit.Get<Stalactite[]>(a.Stalactites, "_stalactitesRight");
            CombatKit.Seconds(1.2f);
            Assert.All(fallingLeft, s => Assert.True(s.IsBusy));
            Assert.All(right, s => Assert.False(s.IsBusy));
            Assert.False(a.Stalactites.IsBusy);
            Assert.Empty(_errors);
        }

        [Fact]
        public void J23_HitStalactiteTriggerDropsStalactitesThatHurtAndBreakOrReset()
        {
            PlayerController player = EnterWorld(20f);
            HealthEntity playerHealth = HittablePlayer(player);
            float fullHealth = playerHealth.CurrentHP;
            GameObject ceiling = new GameObject("Ceiling");
            ceiling.SetActive(false);
            Stalactite overPlayer = LaiosArena.StalactiteAt(ceiling, new Vector3(20f, 4f, 0f));
            Stalactite resetting = LaiosArena.StalactiteAt(ceiling, new Vector3(24f, 4f, 0f), resetOnFall: true);
            ceiling.SetActive(true);
            StalactiteTrigger trigger = LaiosArena.Trigger(new Vector2(26f, 1f), overPlayer, resetting);

            // One hit on the trigger: both stalactites shake, drop and land; the one over the
            // player hurts it and breaks, the other goes back up to hang again; the trigger is spent.
            LaiosArena.Hit(new Vector2(26f, 1f), 5);
            Assert.True(trigger.transform.Find("Glow").gameObject.activeSelf);
            CombatKit.Seconds(3f);
            Assert.Equal(fullHealth - 20f, playerHealth.CurrentHP);
            Assert.True(overPlayer == null);
            Assert.True(trigger == null);
            Assert.False(resetting.IsBusy);
            Assert.Equal(new Vector3(24f, 4f, 0f), resetting.transform.position);
            Assert.Empty(_errors);
        }
    }
}
