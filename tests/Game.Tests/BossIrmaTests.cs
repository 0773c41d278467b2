using System.Collections.Generic;
using ClockStone;
using MoonscarsUI;
using SaveSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J22: the red moon boss fight in the world that the program's start enters, its arena built
    /// as the level holds it (see BossIrmaKit). The animator's part is stood in for by the
    /// animation events sent by name.
    /// </summary>
    public class BossIrmaTests : EnemiesWorld
    {
        private static bool Playing(string id)
        {
            foreach (AudioObject audio in Object.FindObjectsOfType<AudioObject>())
            {
                if (audio.audioItem != null && audio.audioItem.Name == id && audio.IsPlaying())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A player's swing of the given damage over the receiver's hurt box.</summary>
        private static void Hit(Component target, int damage)
        {
            Vector2 at = target.GetComponentInChildren<DamageReceiver>().transform.position;
            CombatKit.Swing(CombatKit.Hitbox(at, EnemiesKit.EnemyLayer, new DamageTriggerProperties { Damage = damage }));
        }

        [Fact]
        public void J22_RedIrmaEncounterArmorStagesAndMoonDefeated()
        {
            PlayerController player = EnterWorld(0f);
            HealthEntity playerHealth = HittablePlayer(player);
            IrmaArena a = IrmaArena.Build(6f);
            Vector3 moonStart = a.MoonBackground.transform.localPosition;
            Engine.Step(2);
            Assert.NotNull(Find<UnitControllerNPCBossIrma>());

            // Walking up to her runs her encounter: the music starts and the intro locks the controls.
            player.PlayerPawn.Teleport(new Vector2(5f, 0f));
            Engine.Step(3);
            Assert.True(Playing("Music_Irma1"));
            Assert.False(PlayerInputFacade.Instance.GameInputEnabled);
            Assert.True(StepUntil(() => Find<UnitControllerBossIrma1>() != null, 300), "the boss never spawned");

            // She takes the talking boss's place, her moon comes, the bar shows, controls return.
            UnitControllerBossIrma1 irma = Find<UnitControllerBossIrma1>();
            UnitControllerBossMoon1 moon = Find<UnitControllerBossMoon1>();
            Engine.Step(2);
            Assert.Null(Find<UnitControllerNPCBossIrma>());
            Assert.True(a.NpcSpawner == null);
            Assert.Equal(6f, irma.transform.position.x, 2);
            Assert.Equal("RedIrma", irma.UnitID);
            Assert.NotNull(moon);
            Assert.False(a.MoonBackground.gameObject.activeSelf);
            Assert.Equal(moonStart, a.MoonBackground.transform.localPosition);
            Assert.Equal(Color.red, a.Sky.color);
            Assert.True(a.ArmorTunnel.gameObject.activeSelf);
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);
            Assert.True(Find<BossHealthbarController>().gameObject.activeInHierarchy);

            // The moon's homing shot flies at the player and hurts.
            player.PlayerPawn.Teleport(new Vector2(0f, 0f));
            float fullHealth = playerHealth.CurrentHP;
            moon.gameObject.SendMessage("OnAnimationCallbackSpawnHomingProjectiles");
            Engine.Step(10);
            moon.gameObject.SendMessage("OnAnimationCallbackShootHomingProjectiles");
            Assert.True(StepUntil(() => playerHealth.CurrentHP < fullHealth, 300), "the homing shot never hit");
            Assert.Equal(fullHealth - 12f, playerHealth.CurrentHP);

            // Her armour buff: the moon flies to its armour spot and hits land on the armour.
            irma.gameObject.SendMessage("OnAnimationCallbackDoBuff", UnitControllerBossIrma1.EBuffs.MoonArmor);
            Assert.Equal(a.Moon1Armor.position.x, moon.UnitPawn.MoveTargetPos.x, 2);
            Hit(irma, 10);
            Assert.Equal(100f, irma.HealthEntity.CurrentHP);
            Assert.Equal(20f, a.ArmorHealth.CurrentHP);
            Hit(irma, 25);
            Assert.True(a.ArmorHealth.Invincible);
            Hit(irma, 10);
            Assert.Equal(90f, irma.HealthEntity.CurrentHP);

            // Stage 1 ends: the transition scene, then under the fade the moon of stage 2.
            Hit(irma, 200);
            Assert.False(irma.IsDead);
            Assert.True(player.PlayerPawn.HealthEntityPlayer.IsIgnoringDamage);
            Assert.True(StepUntil(() => Find<UnitControllerBossMoon2>() != null, 600), "stage 2 never came");
            UnitControllerBossMoon2 moon2 = Find<UnitControllerBossMoon2>();
            Engine.Step(2);
            Assert.True(irma == null);
            Assert.True(moon == null);
            Assert.True(a.Platforms.activeSelf);
            Assert.False(player.PlayerPawn.HealthEntityPlayer.IsIgnoringDamage);
            Assert.Equal(1, Find<MusicPlayHorizontal>().CurrentLayer);

            // The moon falls: the death scene marks her dead, the save has the moon defeated, and
            // under the last fade the moon is gone and the arena's camera is let go.
            Hit(moon2, 200);
            Assert.False(moon2.IsDead);
            SpriteRenderer irmaInside = EnemiesKit.Get<SpriteRenderer>(moon2.UnitPawn, "_irmaInside");
            Assert.True(StepUntil(() => !irmaInside.enabled, 120), "the boss never left the moon");
            Assert.False(a.Platforms.activeSelf);
            Assert.True(StepUntil(() => moon2 == null, 600), "the moon never went");
            Assert.Equal(true, SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(IrmaArena.DeadFlag));
            Assert.Equal(WorldData.EMoonStatus.Defeated, SavesHandler.ActiveSave.WorldData.MoonStatus);
            Assert.Equal(Color.white, a.Sky.color);
            Assert.DoesNotContain(a.Camera, EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones"));
            Engine.Step(200);
            Assert.False(player.PlayerPawn.HealthEntityPlayer.IsIgnoringDamage);
            Assert.Empty(_errors);
        }

        /// <summary>The world entered, the arena built and the encounter run until stage 1 is up.</summary>
        private static UnitControllerBossIrma1 StartFight(out IrmaArena arena, out PlayerController player, params UnitControllerBossIrma1.BuffSettings[] moreBuffs)
        {
            player = EnterWorld(0f);
            arena = IrmaArena.Build(6f, moreBuffs);
            Engine.Step(2);
            player.PlayerPawn.Teleport(new Vector2(5f, 0f));
            Assert.True(StepUntil(() => Find<UnitControllerBossIrma1>() != null, 300), "the boss never spawned");
            Engine.Step(2);
            player.PlayerPawn.Teleport(new Vector2(0f, 0f));
            return Find<UnitControllerBossIrma1>();
        }

        private static UnitControllerBossMoon2 ToStageTwo(UnitControllerBossIrma1 irma)
        {
            Hit(irma, 200);
            Assert.True(StepUntil(() => Find<UnitControllerBossMoon2>() != null, 600), "stage 2 never came");
            Engine.Step(2);
            return Find<UnitControllerBossMoon2>();
        }

        [Fact]
        public void J22_ArmorBuffIsOfferedOffCooldownOnlyAndNeverWhileUp()
        {
            UnitControllerBossIrma1 irma = StartFight(out IrmaArena a, out PlayerController player);
            irma.BehaviourInstance.GetFlag("armorCooldown").Value = 5f;
            System.Func<float> offered = () =>
            {
                irma.BehaviourInstance.SendMessageToUnit("updateBuffsSpells");
                return Flag(irma, "anyBuffAvailable");
            };

            // Off cooldown the armour is offered, by its buff number.
            Assert.Equal(1f, offered());
            Assert.Equal((float)UnitControllerBossIrma1.EBuffs.MoonArmor, Flag(irma, "buffIndexToChose"));

            // Once raised it is taken off the offer, and stays off while it is up.
            irma.gameObject.SendMessage("OnAnimationCallbackDoBuff", UnitControllerBossIrma1.EBuffs.MoonArmor);
            Assert.Equal(0f, offered());
            CombatKit.Seconds(6f);
            Assert.Equal(0f, offered());

            // Broken, its cooldown runs from the break.
            Hit(irma, 30);
            Assert.True(a.ArmorHealth.Invincible);
            CombatKit.Seconds(3f);
            Assert.Equal(0f, offered());
            CombatKit.Seconds(3f);
            Assert.Equal(1f, offered());
            Assert.Empty(_errors);
        }

        [Fact]
        public void J22_MoonNeedleAimsThenFliesAtThePlayerAndExplodes()
        {
            UnitControllerBossIrma1 irma = StartFight(out IrmaArena a, out PlayerController player);
            HealthEntity health = HittablePlayer(player);
            float full = health.CurrentHP;
            UnitControllerBossMoon1 moon = Find<UnitControllerBossMoon1>();

            // Shot, it waits on its anticipation, turning after the player, before it flies.
            moon.gameObject.SendMessage("OnAnimationCallbackNeedleStart");
            moon.gameObject.SendMessage("OnAnimationCallbackShootNeedle");
            BossIrmaMoonNeedle needle = Find<BossIrmaMoonNeedle>();
            Rigidbody2D body = needle.GetComponent<Rigidbody2D>();
            Engine.Step(2);
            Assert.Equal(Vector2.zero, body.velocity);
            player.PlayerPawn.Teleport(new Vector2(-1f, 0f));
            Assert.True(StepUntil(() => body.velocity != Vector2.zero, 60), "the needle never flew");
            Vector2 aim = ((Vector2)player.BehaviourRaycastTarget.position - body.position).normalized * 6f;
            Assert.Equal(aim.x, body.velocity.x, 2);
            Assert.Equal(aim.y, body.velocity.y, 2);

            // It hits the player, then bursts when its life is out.
            Assert.True(StepUntil(() => health.CurrentHP < full, 120), "the needle never hit");
            Assert.Equal(full - 8f, health.CurrentHP);
            Assert.True(StepUntil(() => needle == null, 300), "the needle never burst");
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("NeedleExplosion"));
            Assert.Empty(_errors);
        }

        [Fact]
        public void J22_RageBuffLeavesTheOfferWhenCastAndLastsItsDuration()
        {
            UnitModifierMoveSpeed rage = CombatKit.Modifier<UnitModifierMoveSpeed>(
                UnitModifierBase.EModifierFlags.PositiveEffect | UnitModifierBase.EModifierFlags.Timed, 4f, "Multiplier", 1.5f);
            GameObject effect = Engine.CreatePrefab("RageEffect", typeof(BuffEffectController));
            UnitControllerBossIrma1 irma = StartFight(out IrmaArena a, out PlayerController player, new UnitControllerBossIrma1.BuffSettings
            {
                BuffType = UnitControllerBossIrma1.EBuffs.Rage, Modifier = rage, BuffPrefab = effect.GetComponent<BuffEffectController>(),
                FlagCooldown = "rageCooldown", FlagTimestamp = "rageTimestamp", AvailableToUse = true,
            });
            irma.BehaviourInstance.GetFlag("rageCooldown").Value = 10f;
            irma.BehaviourInstance.SendMessageToUnit("updateBuffsSpells");
            Assert.Equal(2f, Flag(irma, "anyBuffAvailable"));

            // The graph casts it (stamping its time): it leaves the offer, the armour alone is left.
            irma.BehaviourInstance.SetFlag("rageTimestamp", Time.time);
            irma.gameObject.SendMessage("OnAnimationCallbackDoBuff", UnitControllerBossIrma1.EBuffs.Rage);
            irma.BehaviourInstance.SendMessageToUnit("updateBuffsSpells");
            Assert.Equal(1f, Flag(irma, "anyBuffAvailable"));
            Assert.Equal((float)UnitControllerBossIrma1.EBuffs.MoonArmor, Flag(irma, "buffIndexToChose"));

            // The buff and its effect on her last the modifier's duration.
            Assert.Contains(irma.UnitPawn.ModifierController.ActiveModifiers, m => m is UnitModifierMoveSpeed);
            Assert.NotNull(irma.GetComponentInChildren<BuffEffectController>());
            CombatKit.Seconds(4.5f);
            Assert.DoesNotContain(irma.UnitPawn.ModifierController.ActiveModifiers, m => m is UnitModifierMoveSpeed);
            Assert.Null(irma.GetComponentInChildren<BuffEffectController>());
            Assert.Empty(_errors);
        }

        [Fact]
        public void J22_BossHealsAfterABurstOfDamageAndFromTheMoonsShot()
        {
            UnitControllerBossIrma1 irma = StartFight(out IrmaArena a, out PlayerController player);
            HealthEntityDoppelganger health = (HealthEntityDoppelganger)irma.HealthEntity;
            health.Setup(30, 2f);
            Engine.SetField(irma, "_healTickValue", 30f);
            Engine.SetField(irma, "_healMaxDuration", 3f);

            // Damage spread out does not call for a heal; a burst past the limit does.
            Hit(irma, 20);
            CombatKit.Seconds(3f);
            Hit(irma, 20);
            Assert.Equal(0f, Flag(irma, "shouldDoHeal"));
            Hit(irma, 15);
            Assert.Equal(1f, Flag(irma, "shouldDoHeal"));
            Assert.Equal(45f, health.CurrentHP);

            // The heal clip: while it runs hits do not call for another; its ticks stop it at full.
            irma.gameObject.SendMessage("OnAnimationCallbackHealStarted");
            Assert.Equal(0f, Flag(irma, "shouldDoHeal"));
            Hit(irma, 35);
            Assert.Equal(0f, Flag(irma, "shouldDoHeal"));
            irma.gameObject.SendMessage("OnAnimationCallbackHealTick");
            irma.gameObject.SendMessage("OnAnimationCallbackHealTick");
            irma.gameObject.SendMessage("OnAnimationCallbackHealTick");
            Assert.Equal(100f, health.CurrentHP);
            Assert.False(health.ShouldIgnoreDamageRetaining);

            // A heal that never reaches full ends at its time cap.
            irma.gameObject.SendMessage("OnAnimationCallbackHealStarted");
            CombatKit.Seconds(3.5f);
            Assert.False(health.ShouldIgnoreDamageRetaining);

            // The moon's healing shot flies back to her and mends her.
            Hit(irma, 25);
            UnitControllerBossMoon1 moon = Find<UnitControllerBossMoon1>();
            moon.gameObject.SendMessage("OnAnimationCallbackSpawnHealingProjectile");
            Engine.Step(5);
            moon.gameObject.SendMessage("OnAnimationCallbackShootHealingProjectile");
            Assert.True(StepUntil(() => Find<BossIrmaMoonHomingProjectile>() == null, 300), "the healing shot never arrived");
            Assert.Equal(100f, health.CurrentHP);
            Assert.Empty(_errors);
        }

        [Fact]
        public void J22_MoonRayReachesTheGroundAndHurtsOnlyWhileOn()
        {
            UnitControllerBossIrma1 irma = StartFight(out IrmaArena a, out PlayerController player);
            // A ray on the moon, pointing up (the stand-in's colliders do not turn), at ground 5 above it.
            GameObject rayGo = EnemiesKit.Child("Ray", a.Moon2Prefab.gameObject, Vector3.zero);
            GameObject damage = EnemiesKit.Child("Damage", rayGo, Vector3.zero);
            BoxCollider2D box = damage.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(0.4f, 1f);
            DamagingTrigger damager = damage.AddComponent<DamagingTrigger>();
            damager.MaskDamageType = EnemiesKit.PlayerLayer;
            EnemiesKit.Fill(damager, "_properties", new DamageTriggerProperties { Damage = 10 });
            damage.SetActive(false);
            BossIrmaMoonRay ray = rayGo.AddComponent<BossIrmaMoonRay>();
            EnemiesKit.Fill(ray, "_lineRenderer", rayGo.AddComponent<LineRenderer>(), "_damageCollider", box, "_gradientOff", new Gradient(), "_gradientOn", new Gradient(),
                "_particles", EnemiesKit.Child("Particles", rayGo, Vector3.zero).AddComponent<ParticleSystem>(),
                "_visualsOrigin", EnemiesKit.Child("Origin", rayGo, Vector3.zero).transform, "_visualsHit", EnemiesKit.Child("Hit", rayGo, Vector3.zero).transform);
            EnemiesKit.Fill(a.Moon2Prefab.GetComponent<UnitPawnBossMoon2>(), "_rays", new[] { ray });
            EnemiesKit.Ground(-20f, 20f, a.Moon1Idle.position.y + 6f);

            UnitControllerBossMoon2 moon2 = ToStageTwo(irma);
            BossIrmaMoonRay live = moon2.GetComponentInChildren<BossIrmaMoonRay>();
            BoxCollider2D liveBox = EnemiesKit.Get<BoxCollider2D>(live, "_damageCollider");
            HealthEntity health = HittablePlayer(player);
            player.PlayerPawn.Teleport(new Vector2(a.Moon1Idle.position.x, a.Moon1Idle.position.y + 2f));
            Engine.Step(3);
            float gap = 5f - (moon2.transform.position.y - a.Moon1Idle.position.y);
            Assert.Equal(gap, liveBox.size.y, 1);
            Assert.Equal(gap * 0.5f, liveBox.offset.y, 1);
            float full = health.CurrentHP;
            Assert.False(liveBox.gameObject.activeSelf);

            // On, the ray burns the player in it; off, it is harmless.
            moon2.gameObject.SendMessage("OnAnimationCallbackRaysOn");
            Engine.Step(3);
            Assert.Equal(full - 10f, health.CurrentHP);
            moon2.gameObject.SendMessage("OnAnimationCallbackRaysOff");
            Assert.False(liveBox.gameObject.activeSelf);

            // A moon brought down stops its rays.
            moon2.gameObject.SendMessage("OnAnimationCallbackRaysOn");
            Hit(moon2, 200);
            Assert.False(liveBox.gameObject.activeSelf);
            Assert.Empty(_errors);
        }

        [Fact]
        public void J22_MoonBrakerSummonsTheShadowAndEndsWhenItFalls()
        {
            UnitControllerBossMoon2 moon2 = ToStageTwo(StartFight(out IrmaArena a, out PlayerController player));
            DamageReceiver moonReceiver = moon2.GetComponentInChildren<DamageReceiver>();

            // Up to the breaker count nothing happens; past it the breaker starts.
            moon2.BehaviourInstance.GetFlag("_attacksCount").Value = 10f;
            moon2.BehaviourInstance.SendMessageToUnit("updateAttacksAvailability");
            Assert.Equal(0f, Flag(moon2, "_brakerActive"));
            moon2.BehaviourInstance.GetFlag("_attacksCount").Value = 11f;
            moon2.BehaviourInstance.SendMessageToUnit("updateAttacksAvailability");
            Assert.Equal(0f, Flag(moon2, "_attacksCount"));
            Assert.Equal(1f, Flag(moon2, "_brakerActive"));
            Assert.False(moonReceiver.gameObject.activeSelf);

            // Under the fade the shadow comes and the platforms go.
            Assert.True(StepUntil(() => Object.FindObjectsOfType<UnitControllerBossIrma1>().Length == 1, 120), "no shadow");
            UnitControllerBossIrma1 shadow = Find<UnitControllerBossIrma1>();
            Assert.False(a.Platforms.activeSelf);

            // The shadow falls: the platforms come back at the fade's peak, the moon is open again after it.
            Hit(shadow, 200);
            Assert.True(shadow.IsDead);
            Assert.True(StepUntil(() => a.Platforms.activeSelf, 200), "the platforms never came back");
            Assert.Equal(1f, Flag(moon2, "_brakerActive"));
            Assert.True(StepUntil(() => Flag(moon2, "_brakerActive") == 0f, 200), "the breaker never ended");
            Assert.True(moonReceiver.gameObject.activeSelf);
            Assert.Empty(_errors);
        }

        [Fact]
        public void J22_PlayerDeathLeavesTheBossUnbeatableAndLetsTheCameraGo()
        {
            UnitControllerBossIrma1 irma = StartFight(out IrmaArena a, out PlayerController player);
            HittablePlayer(player).Die();
            Engine.Step(2);
            Assert.DoesNotContain(a.Camera, EnemiesKit.Get<List<CameraZone>>(CameraController.Instance, "_zones"));

            // Neither the boss nor her armour can be brought down, so the fight cannot go on.
            irma.gameObject.SendMessage("OnAnimationCallbackDoBuff", UnitControllerBossIrma1.EBuffs.MoonArmor);
            Assert.Equal(30f, a.ArmorHealth.CurrentHP);
            Hit(irma, 200);
            Assert.Equal(100f, irma.HealthEntity.CurrentHP);
            CombatKit.Seconds(1f);
            Assert.False(irma.IsDead);
            Assert.Null(Find<UnitControllerBossMoon2>());
            Assert.Empty(_errors);
        }

        [Fact]
        public void J22_RetrofixDefeatsTheMoonOnlyWhenTheBossIsMarkedDead()
        {
            EnterWorld(0f);
            SaveData save = SavesHandler.ActiveSave;
            save.WorldData.CloneMachineUsedCount = 1;
            save.PlayerData.TutorialGravesShowed = true;
            save.WorldData.SetMoonStatus(WorldData.EMoonStatus.BloodMoon);
            Assert.True(save.WorldData.MoonhungerActive);

            // Without the boss's death flag the save is left alone.
            GameObject fix = new GameObject("Retrofix", typeof(BossRedIrmaRetrofix));
            Engine.Step(2);
            Assert.True(fix == null);
            Assert.Equal(WorldData.EMoonStatus.BloodMoon, save.WorldData.MoonStatus);

            // With it, a blood moon save is put right: moon defeated and moonhunger off.
            save.GlobalFlags.SetFlag(IrmaArena.DeadFlag, true);
            new GameObject("Retrofix", typeof(BossRedIrmaRetrofix));
            Engine.Step(2);
            Assert.Equal(WorldData.EMoonStatus.Defeated, save.WorldData.MoonStatus);
            Assert.False(save.WorldData.MoonhungerActive);
            Assert.Empty(_errors);
        }
    }
}
