using System.Collections.Generic;
using System.Linq;
using Host;
using MoonscarsUI;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J15 to J17: hits and deaths of units, the player's death and grave, and modifiers, in the
    /// world entered from the program's start.
    /// </summary>
    public class CombatTests : MenuWorld
    {
        private readonly List<string> _errors = new List<string>();

        public CombatTests()
        {
            Application.logMessageReceived += (message, stackTrace, type) =>
            {
                if (type == LogType.Exception || type == LogType.Error)
                {
                    _errors.Add(message + "\n" + stackTrace);
                }
            };
        }

        /// <summary>A new game in the first slot, run until the player and the HUD are there.</summary>
        private static PlayerController EnterWorld()
        {
            StartInMainMenu("enter", "enter");
            Engine.Tap("enter");
            for (int frame = 0; frame < 60 && Find<PlayerController>() == null; frame++)
            {
                Engine.Step();
            }
            Engine.Step(2);
            PlayerController player = Find<PlayerController>();
            Assert.NotNull(player);
            return player;
        }

        /// <summary>
        /// The player standing on ground at its spawn: nothing stops a fall in the stand-in, so the
        /// body is held still.
        /// </summary>
        private static PlayerController EnterWorldOnGround()
        {
            PlayerController player = EnterWorld();
            CombatKit.GroundUnder(player.transform.position);
            player.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            player.PlayerPawn.UnitRigidBody.velocity = Vector2.zero;
            Engine.Step(2);
            return player;
        }

        private const UnitModifierBase.EModifierFlags Debuff = UnitModifierBase.EModifierFlags.NegativeEffect;
        private const UnitModifierBase.EModifierFlags Buff = UnitModifierBase.EModifierFlags.PositiveEffect;
        /// <summary>Runs out after its duration; applying it again restarts the timer.</summary>
        private const UnitModifierBase.EModifierFlags Timed = UnitModifierBase.EModifierFlags.Timed | UnitModifierBase.EModifierFlags.NonStackable;

        /// <summary>A level's enemy spawned beside the player, as its spawner does on load.</summary>
        private static UnitController SpawnEnemy(PlayerController player, string id, int maxHP, params object[] controllerFields)
        {
            Vector2 at = (Vector2)player.transform.position + new Vector2(6f, 0f);
            CombatKit.Spawner(CombatKit.EnemyPrefab("Ghoul", maxHP, controllerFields), at, id);
            Engine.Step(2);
            return Object.FindObjectsOfType<UnitController>().Single(u => !(u is PlayerController));
        }

        private static Vector2 HurtBoxOf(UnitController unit)
        {
            return unit.transform.Find("HurtBox").position;
        }

        [Fact]
        public void J15_HitLowersHealthAndKillDropsCurrencyAndIsSaved()
        {
            PlayerController player = EnterWorld();
            UnitController enemy = SpawnEnemy(player, "ghoul_1", 50, "_dropGoldChance", 1f, "_dropGoldRange", new Vector2Int(4, 4));
            int gold = PlayerInventory.GoldCurrent;

            // Always a crit (x2), a push to the right and enough stacks for a ministun.
            DamagingTrigger claw = CombatKit.Hitbox(HurtBoxOf(enemy), CombatKit.EnemyLayer, new DamageTriggerProperties
            {
                Damage = 15, CritChance = 1f, CritMultiplier = 2f, PushForce = new Vector2(4f, 0f), PushPhysicsDuration = 0.3f,
                MiniStunStacks = 5, TriggerHurtAnimation = true,
            });
            float x = enemy.transform.position.x;
            CombatKit.Swing(claw);

            Assert.Equal(20f, enemy.HealthEntity.CurrentHP);
            DamageText number = Object.FindObjectOfType<DamageText>();
            Assert.Equal("30", number.GetComponentInChildren<TextMeshPro>().text);
            Assert.Equal(Color.yellow, number.GetComponentInChildren<TextMeshPro>().color);
            Assert.True(enemy.transform.position.x > x + 0.01f);
            UnitModifierStun ministun = AssetDatabaseSO.Instance.GenericSettings.MinistunSettings.MinistunModifier;
            Assert.Contains(ministun, enemy.UnitPawn.ModifierController.ActiveModifiers);
            CombatKit.Seconds(CombatContent.MinistunDuration + 0.05f);
            Assert.DoesNotContain(ministun, enemy.UnitPawn.ModifierController.ActiveModifiers);

            // The second swing, where the push sent it, kills: the death is saved and the currency
            // streams to the player.
            claw.transform.position = HurtBoxOf(enemy);
            CombatKit.Swing(claw);
            Assert.True(enemy.IsDead);
            Assert.True(enemy.HealthEntity.IsDead);
            Assert.True(SavesHandler.ActiveSave.GetIsUnitDead(enemy.gameObject.scene, "ghoul_1", out bool forever));
            Assert.False(forever);
            Engine.Step(30);
            Assert.Equal(gold + 4, PlayerInventory.GoldCurrent);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));

            // A dead unit takes no more hits, and its body goes after ten seconds.
            claw.transform.position = HurtBoxOf(enemy);
            CombatKit.Swing(claw);
            Assert.Equal(-10f, enemy.HealthEntity.CurrentHP);
            CombatKit.Seconds(10f);
            Assert.True(enemy == null);

            // A unit gone at once after its death, as when the player leaves the area, still pays.
            enemy = SpawnEnemy(player, "ghoul_2", 30, "_dropGoldChance", 1f, "_dropGoldRange", new Vector2Int(4, 4));
            gold = PlayerInventory.GoldCurrent;
            claw.transform.position = HurtBoxOf(enemy);
            CombatKit.Swing(claw);
            Object.Destroy(enemy.gameObject);
            Engine.Step(30);
            Assert.Equal(gold + 4, PlayerInventory.GoldCurrent);
        }

        [Fact]
        public void J17_ModifiersFromZonesSpringsAndHitsTickAndExpire()
        {
            PlayerController player = EnterWorldOnGround();
            HealthEntity health = player.HealthEntity;
            UnitModifierController modifiers = player.PlayerPawn.ModifierController;
            Vector2 hurtBox = player.transform.Find("HurtBox").position;
            PlayerInventory.ModifyMana(-PlayerInventory.Mana);
            int mana = PlayerInventory.Mana;

            // A poisoned pool that feeds mana: 20 damage a second, one mana every quarter second.
            UnitModifierPoison poison = CombatKit.Modifier<UnitModifierPoison>(Debuff, -1f, "DPS", 20f);
            UnitModifierChangeMana ichor = CombatKit.Modifier<UnitModifierChangeMana>(Buff, -1f, "TickInterval", 0.25f, "ManaDeltaPerTick", 1);
            UnitModifierZone pool = CombatKit.Zone(player.transform.position, poison, ichor);
            CombatKit.Seconds(1f);
            Assert.InRange(health.CurrentHP, 78f, 82f);
            Assert.InRange(PlayerInventory.Mana, mana + 3, mana + 5);
            pool.enabled = false;
            Assert.DoesNotContain(poison, modifiers.ActiveModifiers);
            float hp = health.CurrentHP;
            CombatKit.Seconds(0.5f);
            Assert.Equal(hp, health.CurrentHP);
            // Back on, it poisons the player who stayed in it.
            pool.enabled = true;
            Assert.Contains(poison, modifiers.ActiveModifiers);
            pool.enabled = false;

            // A spring heals 5 at once, then 10 a second for a second.
            UnitModifierHeal regeneration = CombatKit.Modifier<UnitModifierHeal>(Buff | Timed, 1f, "HealPerSecond", 10f);
            CombatKit.Spring(hurtBox, CombatContent.PlayerLayer, 5, regeneration);
            CombatKit.Seconds(1.5f);
            Assert.InRange(health.CurrentHP, hp + 14f, hp + 16f);
            Assert.DoesNotContain(regeneration, modifiers.ActiveModifiers);

            // A leech's bite heals it by half the damage and slows the player for a second.
            UnitController leech = SpawnEnemy(player, "leech_1", 50);
            leech.HealthEntity.SetHP(20);
            leech.UnitPawn.ModifierController.RegisterModifierSelf(CombatKit.Modifier<UnitModifierVampirism>(Buff, -1f, "VampirismMultiplier", 0.5f));
            UnitModifierMoveSpeed slow = CombatKit.Modifier<UnitModifierMoveSpeed>(Debuff | Timed, 1f, "Multiplier", 0.5f);
            hp = health.CurrentHP;
            CombatKit.Swing(CombatKit.Hitbox(leech.UnitPawn.DamagingTriggerGroup, hurtBox, CombatContent.PlayerLayer, new DamageTriggerProperties { Damage = 10 }, slow));
            Assert.Equal(hp - 10f, health.CurrentHP);
            Assert.Equal(25f, leech.HealthEntity.CurrentHP);
            Assert.Equal(0.5f, player.UnitPawn.MoveSpeedModifierMultiplier);
            CombatKit.Seconds(1.1f);
            Assert.Equal(1f, player.UnitPawn.MoveSpeedModifierMultiplier);

            // A slowing mire switched off and on again slows for a full second from then.
            UnitModifierZone mire = CombatKit.Zone(player.transform.position, slow);
            CombatKit.Seconds(0.5f);
            mire.enabled = false;
            mire.enabled = true;
            CombatKit.Seconds(0.7f);
            Assert.Equal(0.5f, player.UnitPawn.MoveSpeedModifierMultiplier);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }

        /// <summary>The player walks to a place (walking itself is the movement job's).</summary>
        private static void Teleport(PlayerController player, Vector2 position)
        {
            player.transform.position = new Vector3(position.x, position.y, player.transform.position.z);
            player.PlayerPawn.UnitRigidBody.velocity = Vector2.zero;
        }

        [Fact]
        public void J16_DeathLeavesCurrencyInGraveAndHoldingUseThereReturnsIt()
        {
            PlayerController player = EnterWorldOnGround();
            Vector3 spawn = GameObject.Find("PlayerDefaultSpawn").transform.position;
            PlayerInventory.AddGoldCurrentInstance(40);
            int deaths = SavesHandler.ActiveSave.WorldData.DeathCountOriginal;

            // Standing on firm ground away from the spawn long enough for it to count as a safe
            // grave spot, then a killing blow.
            Vector2 deathPlace = (Vector2)spawn + new Vector2(10f, 0f);
            Teleport(player, deathPlace);
            CombatKit.Seconds(2.5f);
            DamagingTrigger blade = CombatKit.Hitbox(player.transform.Find("HurtBox").position, CombatContent.PlayerLayer, new DamageTriggerProperties { Damage = 500 });
            Vector3 respawnedAt = Vector3.zero;
            SceneController.Instance.OnPlayerSpawned += p => respawnedAt = p.transform.position;
            CombatKit.Swing(blade);
            Assert.True(player.IsDead);

            // After the fade the player is back at the spawn with full health and no currency; the
            // currency lies in a grave where the player died, and the death is on disk.
            CombatKit.Seconds(3f);
            Assert.True(player == null);
            PlayerController respawned = SceneController.Instance.Player;
            Assert.Equal(new Vector3(spawn.x, spawn.y, -1f), respawnedAt);
            Assert.Equal(respawned.HealthEntity.MaxHP, respawned.HealthEntity.CurrentHP);
            Assert.Equal(0, PlayerInventory.GoldCurrent);
            PlayerGrave grave = Object.FindObjectOfType<PlayerGrave>();
            Assert.Equal(deathPlace, (Vector2)grave.transform.position);
            Assert.Equal(40, grave.GraveData.BonePowder);
            SaveSystem.SaveData onDisk = SavesHandler.Load(SavesHandler.SaveName);
            Assert.Equal(deaths + 1, onDisk.WorldData.DeathCountOriginal);
            Assert.Single(onDisk.WorldData.PlayerGraves);

            // A first death brings the graves tutorial's popup, which the player confirms.
            CombatKit.Seconds(4f);
            Assert.True(GenericPopupWindow.IsAnyActive);
            Engine.Tap("enter");
            CombatKit.Seconds(0.5f);
            Assert.False(GenericPopupWindow.IsAnyActive);

            // At the grave, a tap of use does nothing; holding it for a second takes the currency.
            respawned.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            Teleport(respawned, deathPlace);
            Engine.Step(2);
            Engine.Tap("e");
            CombatKit.Seconds(1.5f);
            Assert.Equal(0, PlayerInventory.GoldCurrent);
            Engine.Press("e");
            CombatKit.Seconds(1.2f);
            Engine.Release("e");
            Engine.Step(2);
            Assert.Equal(40, PlayerInventory.GoldCurrent);
            Assert.True(grave == null);
            Assert.Empty(SavesHandler.ActiveSave.WorldData.PlayerGraves);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }
    
        /// <summary>
        /// A killing blow to the player where it stands, then the death routine up to the
        /// respawn; the new player is held still like the first.
        /// </summary>
        private static PlayerController KillAndRespawn(PlayerController player)
        {
            DamagingTrigger blade = CombatKit.Hitbox(player.transform.Find("HurtBox").position, CombatContent.PlayerLayer, new DamageTriggerProperties { Damage = 500 });
            CombatKit.Swing(blade);
            Assert.True(player.IsDead);
            CombatKit.Seconds(3f);
            PlayerController respawned = SceneController.Instance.Player;
            respawned.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            respawned.PlayerPawn.UnitRigidBody.velocity = Vector2.zero;
            Object.Destroy(blade.gameObject);
            return respawned;
        }

        [Fact]
        public void GravesKeepTheNewestTwoAndANoPenaltyDeathLeavesNone()
        {
            PlayerController player = EnterWorldOnGround();
            for (int death = 1; death <= 3; death++)
            {
                PlayerInventory.AddGoldCurrentInstance(10 * death);
                player = KillAndRespawn(player);
            }
            Assert.Equal(new[] { 20, 30 }, SavesHandler.ActiveSave.WorldData.PlayerGraves.Select(g => g.BonePowder));
            Assert.Equal(new[] { 20, 30 }, Object.FindObjectsOfType<PlayerGrave>().Select(g => g.GraveData.BonePowder).OrderBy(b => b));

            // With a no-penalty charm the currency stays with the player and no grave is made.
            player.PlayerPawn.ModifierController.RegisterModifierSelf(CombatKit.Modifier<UnitModifierDeathNoPenalties>(Buff, -1f));
            PlayerInventory.AddGoldCurrentInstance(15);
            int deaths = SavesHandler.ActiveSave.WorldData.DeathCountOriginal;
            player = KillAndRespawn(player);
            Assert.Equal(15, PlayerInventory.GoldCurrent);
            Assert.Equal(2, SavesHandler.ActiveSave.WorldData.PlayerGraves.Count);
            Assert.Equal(deaths + 1, SavesHandler.ActiveSave.WorldData.DeathCountOriginal);

            // The next start continuing the save finds its graves where they were left.
            Restart();
            StartInMainMenu("enter");
            Engine.Tap("enter");
            CombatKit.Seconds(1f);
            Assert.NotNull(Find<PlayerController>());
            Assert.Equal(new[] { 20, 30 }, Object.FindObjectsOfType<PlayerGrave>().Select(g => g.GraveData.BonePowder).OrderBy(b => b));
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }

        [Fact]
        public void BuildupsMakeLaterHitsHurtMoreUntilTheirTimersRunOut()
        {
            PlayerController player = EnterWorldOnGround();
            UnitController enemy = SpawnEnemy(player, "ghoul_2", 200);

            // A weapon whose hits leave a buildup; while it lasts, each buildup hit makes the unit
            // take double damage for a second.
            UnitModifierDamageInput vulnerable = CombatKit.Modifier<UnitModifierDamageInput>(Debuff | Timed, 1f, "InputDamageModifierNonSpell", 2f);
            UnitModifierBuildup buildup = CombatKit.Modifier<UnitModifierBuildup>(Debuff | Timed, 3f, "_modifiersOnGotHitNonSpell", new UnitModifierBase[] { vulnerable });
            DamagingTrigger sword = CombatKit.Hitbox(HurtBoxOf(enemy), CombatKit.EnemyLayer, new DamageTriggerProperties { Damage = 10, ShouldTriggerBuildup = true }, buildup);
            HealthEntity health = enemy.HealthEntity;

            float[] expected = { 190f, 180f, 160f };
            foreach (float hp in expected)
            {
                CombatKit.Swing(sword);
                Assert.Equal(hp, health.CurrentHP);
            }

            // A second later the vulnerability is gone; once the buildup too has run out, a hit
            // without it leaves no vulnerability behind.
            CombatKit.Seconds(1.1f);
            Assert.DoesNotContain(vulnerable, enemy.UnitPawn.ModifierController.ActiveModifiers);
            CombatKit.Swing(sword);
            Assert.Equal(150f, health.CurrentHP);
            CombatKit.Seconds(3.1f);
            Assert.DoesNotContain(buildup, enemy.UnitPawn.ModifierController.ActiveModifiers);
            DamagingTrigger fist = CombatKit.Hitbox(HurtBoxOf(enemy), CombatKit.EnemyLayer, new DamageTriggerProperties { Damage = 10, ShouldTriggerBuildup = true });
            CombatKit.Swing(fist);
            CombatKit.Swing(fist);
            Assert.Equal(130f, health.CurrentHP);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }
    
        [Fact]
        public void CurrencyPiecesFlyToANearPlayerAfterADelayAndFarOnesVanish()
        {
            PlayerController player = EnterWorldOnGround();
            int gold = PlayerInventory.GoldCurrent;
            Vector3 target = player.BehaviourRaycastTarget.position;

            // Thrown out as a cocoon throws them: one lands beside the player, one far off.
            CurrencyOrb near = Object.Instantiate(AssetDatabaseSO.Instance.CurrencyOrb, target + new Vector3(0.5f, 0f, 0f), Quaternion.identity);
            CurrencyOrb far = Object.Instantiate(AssetDatabaseSO.Instance.CurrencyOrb, target + new Vector3(5f, 0f, 0f), Quaternion.identity);
            near.GetComponent<Rigidbody2D>().gravityScale = 0f;
            far.GetComponent<Rigidbody2D>().gravityScale = 0f;
            CombatKit.Seconds(0.8f);
            Assert.Equal(gold, PlayerInventory.GoldCurrent);
            CombatKit.Seconds(0.5f);
            Assert.Equal(gold + 1, PlayerInventory.GoldCurrent);
            Assert.True(near == null);
            Assert.True(far != null);
            CombatKit.Seconds(9f);
            Assert.True(far == null);
            Assert.Equal(gold + 1, PlayerInventory.GoldCurrent);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }
    
        [Fact]
        public void PlayerHitsCarryOnHitModifiersAndAKillGrantsAfterKillBuffs()
        {
            PlayerController player = EnterWorldOnGround();
            UnitController enemy = SpawnEnemy(player, "ghoul_3", 60);

            // Charms: hits poison for a second; a kill doubles the damage dealt for five seconds.
            UnitModifierPoison poison = CombatKit.Modifier<UnitModifierPoison>(Debuff | Timed, 1f, "DPS", 10f);
            UnitModifierDamageOutput frenzy = CombatKit.Modifier<UnitModifierDamageOutput>(Buff | Timed, 5f, "OutputDamageModifier", 2f);
            UnitModifierController charms = player.PlayerPawn.ModifierController;
            charms.RegisterModifierSelf(CombatKit.Modifier<UnitModifierOnHitApplyModifiers>(Buff, -1f, "_modifiersToApply", new UnitModifierBase[] { poison }));
            charms.RegisterModifierSelf(CombatKit.Modifier<UnitModifierAfterKillDamageIncreaser>(Buff, -1f, "_chance", 1f, "_modifiers", new UnitModifierBase[] { frenzy }));

            // The player's charged attack, as its animation switches it on, where the enemy stands.
            DamagingTriggerPlayer attack = player.GetComponentInChildren<DamagingTriggerPlayer>(true);
            attack.MaskDamageType = CombatKit.EnemyLayer;
            attack.OverrideDamage(30);
            attack.transform.position = HurtBoxOf(enemy);
            CombatKit.Swing(attack);
            Assert.Contains(poison, enemy.UnitPawn.ModifierController.ActiveModifiers);
            CombatKit.Seconds(1.1f);
            Assert.DoesNotContain(poison, enemy.UnitPawn.ModifierController.ActiveModifiers);
            Assert.InRange(enemy.HealthEntity.CurrentHP, 19.5f, 20.5f);

            Assert.DoesNotContain(frenzy, charms.ActiveModifiers);
            attack.transform.position = HurtBoxOf(enemy);
            CombatKit.Swing(attack);
            Assert.True(enemy.IsDead);
            Assert.Contains(frenzy, charms.ActiveModifiers);
            Assert.Equal(2f, player.PlayerPawn.DamagingTriggerGroupdPlayer.OutputDamageModifier);
            CombatKit.Seconds(5.1f);
            Assert.Equal(1f, player.PlayerPawn.DamagingTriggerGroupdPlayer.OutputDamageModifier);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors.Distinct()));
        }
    }
}
