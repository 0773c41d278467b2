using System.Collections.Generic;
using BehaviourStateMachine;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J18 and J19: enemies in the world that the program's start enters. Each enemy is built as a
    /// level holds it (mostly a spawner with a unit prefab whose behaviour graph is made in code)
    /// and runs on the frames; the animator's part is stood in for by the kit's run clip and by
    /// the animation events and state triggers sent by name.
    /// </summary>
    public class JobsEnemiesTests : EnemiesWorld
    {
        /// <summary>
        /// A melee enemy's graph: patrol until the player is seen, run to the player, attack in
        /// reach (counting attacks in a flag), run again once the attack's clip is over, and
        /// patrol again when the player is far.
        /// </summary>
        private static BehaviourSO MeleeBehaviour()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State patrol = graph.State("Patrol", notCombat: true);
            graph.Update<StateActionPatrol>(patrol, "_roamRadius", 1f, "_roamInterval", 0.5f, "_interval", 0.1f);
            State chase = graph.State("Chase");
            graph.Update<StateActionRunToPlayer>(chase, "_interval", 0.2f);
            State attack = graph.State("Attack");
            graph.Enter<StateActionStopMovement>(attack);
            graph.Enter<StateActionSetFlag>(attack, "_key", "attacks", "_setType", StateActionSetFlag.EFlagSetType.AddDelta, "_valueFixed", 1f, "_interval", 0f);
            graph.Update<StateActionAttack>(attack, "_interval", 2f);

            Transition seen = graph.Link(patrol, chase);
            graph.When<QueryPlayerInRange>(seen, "_distance", 8f);
            graph.And<QueryPlayerLineOfSight>(seen, "_distance", 8f);
            graph.When<QueryPlayerInRange>(graph.Link(chase, attack), "_distance", 1.5f);
            graph.When<QueryPlayerInRange>(graph.Link(chase, patrol), "_distance", 10f, "_negate", true);
            graph.Link(attack, chase, requireCompleted: true);
            return graph.Behaviour;
        }

        [Fact]
        public void J18_EnemyPatrolsChasesAttacksAndGivesUp()
        {
            PlayerController player = EnterWorld(0f);
            BehaviourSO template = MeleeBehaviour();
            UnitController prefab = EnemiesKit.EnemyPrefab<UnitController, UnitPawn>("Ghoul", template);
            prefab.gameObject.AddComponent<RunClip>();
            UnitSpawner spawner = EnemiesKit.Spawner(prefab, new Vector2(30f, 0f));
            UnitController unit = null;
            spawner.OnUnitSpawned += (s, spawned) => unit = spawned;

            // Far from the player it patrols around where it was placed, out of combat.
            Engine.Step(120);
            Assert.NotNull(unit);
            Assert.NotSame(template, unit.BehaviourInstance);
            Assert.Equal("Patrol", StateOf(unit));
            Assert.InRange(unit.transform.position.x, 28.9f, 31.1f);
            Assert.Equal(0, UnitsHandler.Instance.EngagedUnits);

            // The player comes into sight: the unit engages and runs at the player.
            player.PlayerPawn.Teleport(new Vector2(24f, 0f));
            Engine.Step(3);
            Assert.Equal("Chase", StateOf(unit));
            Assert.Equal(1, UnitsHandler.Instance.EngagedUnits);
            Assert.Equal(24f, unit.UnitPawn.MoveTargetPos.x, 2);

            // In reach it stops, faces the player and attacks.
            Assert.True(StepUntil(() => StateOf(unit) == "Attack", 180), "never attacked; at x " + unit.transform.position.x);
            Engine.Step(2);
            Assert.InRange(unit.transform.position.x, 24f, 25.5f);
            Assert.True(unit.IsFlipX);
            Assert.IsType<UnitCommandAttack>(unit.ActiveCommand);
            Assert.Equal(Vector2.zero, unit.UnitPawn.MoveTargetPos);
            Assert.Equal(1f, Flag(unit, "attacks"));

            // The attack clip ends: the state is done, the unit is still in reach and attacks again.
            EnemiesKit.AnimatorSends(unit, EventInput.EStateTrigger.OnAttackComplete);
            Engine.Step(3);
            Assert.Equal("Attack", StateOf(unit));
            Assert.Equal(2f, Flag(unit, "attacks"));

            // The player is gone far away: after this attack the unit gives up and patrols again.
            player.PlayerPawn.Teleport(new Vector2(5f, 0f));
            EnemiesKit.AnimatorSends(unit, EventInput.EStateTrigger.OnAttackComplete);
            Engine.Step(3);
            Assert.Equal("Patrol", StateOf(unit));
            Assert.Equal(0, UnitsHandler.Instance.EngagedUnits);
            Assert.Empty(_errors);
        }

        /// <summary>
        /// A hopper's graph: it faces the player and hops at it while the ground goes on that way
        /// (each hop waits for the jump clip's end), and flees once its health is half gone.
        /// </summary>
        private static BehaviourSO HopperBehaviour()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State guard = graph.State("Guard", notCombat: true);
            graph.Update<StateActionFacePlayer>(guard, "_interval", 0.1f);
            State hop = graph.State("Hop");
            graph.Enter<StateActionSetFlag>(hop, "_key", "hops", "_setType", StateActionSetFlag.EFlagSetType.AddDelta, "_valueFixed", 1f, "_interval", 0f);
            graph.Update<StateActionJump>(hop, "_interval", 1f);
            State flee = graph.State("Flee");
            graph.Update<StateActionRunToPlayer>(flee, "_otherWay", true);

            graph.When<QuerySelfHealthInRange>(graph.Link(guard, flee), "_healthRange", new Vector2(0f, 0.5f));
            Transition go = graph.Link(guard, hop);
            graph.When<QueryFacingPlayer>(go);
            graph.And<QueryDistanceToLedge>(go, "_checkDirection", QueryDistanceToLedge.EDirection.TowardsPlayer, "_checkDistance", 1f,
                "_checkType", UnitPawn.EMovementAvailabilityCheckType.WallAndFalls);
            graph.Link(hop, guard, requireCompleted: true);
            return graph.Behaviour;
        }

        [Fact]
        public void J18_HopperHopsOnlyTowardsGroundAndFleesWhenHurt()
        {
            PlayerController player = EnterWorld(76f);
            UnitController prefab = EnemiesKit.EnemyPrefab<UnitController, UnitPawn>("Hopper", HopperBehaviour());
            UnitController unit = null;
            EnemiesKit.Spawner(prefab, new Vector2(79.5f, 0f)).OnUnitSpawned += (s, spawned) => unit = spawned;

            // It turns to the player on its left, where the ground goes on, and hops; the next hop
            // comes once the jump clip has ended.
            Engine.Step(10);
            Assert.True(unit.IsFlipX);
            Assert.Equal("Hop", StateOf(unit));
            Assert.IsType<UnitCommandJump>(unit.ActiveCommand);
            EnemiesKit.AnimatorSends(unit, EventInput.EStateTrigger.OnJumpComplete);
            Engine.Step(3);
            Assert.Equal(2f, Flag(unit, "hops"));

            // With the player past the ledge on its right, it only watches.
            player.PlayerPawn.Teleport(new Vector2(84f, 0f));
            EnemiesKit.AnimatorSends(unit, EventInput.EStateTrigger.OnJumpComplete);
            Engine.Step(30);
            Assert.Equal("Guard", StateOf(unit));
            Assert.False(unit.IsFlipX);
            Assert.Equal(2f, Flag(unit, "hops"));

            // Hurt below half its health, it runs away from the player.
            unit.HealthEntity.TakeDamage(24f, null, out bool killed);
            Engine.Step(3);
            Assert.Equal("Flee", StateOf(unit));
            Assert.Equal(78.5f, unit.UnitPawn.MoveTargetPos.x, 2);
            Assert.Empty(_errors);
        }

        /// <summary>A ranged enemy's graph: in sight of the player it faces and attacks every second.</summary>
        private static BehaviourSO ThrowerBehaviour()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State idle = graph.State("Idle", notCombat: true);
            State attack = graph.State("Attack");
            graph.Update<StateActionFacePlayer>(attack, "_interval", 0.2f);
            graph.Update<StateActionAttack>(attack, "_interval", 1f);
            graph.When<QueryPlayerLineOfSight>(graph.Link(idle, attack), "_distance", 10f);
            return graph.Behaviour;
        }

        [Fact]
        public void J19_GrenadierThrowsAGrenadeThatExplodesOnThePlayer()
        {
            PlayerController player = EnterWorld(14f);
            HealthEntity health = HittablePlayer(player);
            float fullHealth = health.CurrentHP;
            DamagingTrigger explosion = EnemiesKit.DamagerPrefab("GrenadeExplosion", 1f, 15, EnemiesKit.PlayerLayer);
            UnitController prefab = EnemiesKit.EnemyPrefab<UnitController, UnitPawnEnemy8Grenadier>("Grenadier", ThrowerBehaviour());
            // The throwing hand is ahead of the body, on the side the unit faces.
            GameObject hand = EnemiesKit.Child("ThrowStart", prefab.transform.Find("Attacks").gameObject, new Vector3(0.6f, 1.6f, 0f));
            EnemiesKit.Fill(prefab.GetComponent<UnitPawn>(), "_grenadePrefab", EnemiesKit.GrenadePrefab(explosion.transform), "_grenadeThrowStartPos", hand.transform);
            UnitController unit = null;
            EnemiesKit.Spawner(prefab, new Vector2(20f, 0f)).OnUnitSpawned += (s, spawned) => unit = spawned;

            // In sight, the grenadier turns to the player and starts its attack.
            Engine.Step(10);
            Assert.IsType<UnitCommandAttack>(unit.ActiveCommand);
            Assert.True(unit.IsFlipX);

            // The attack clip reaches its throw: a grenade flies in an arc and lands at the
            // player, whose health falls by the explosion's damage.
            unit.gameObject.SendMessage("OnAnimationCallbackThrowGrenade");
            Enemy8Grenade grenade = Object.FindObjectOfType<Enemy8Grenade>();
            Assert.NotNull(grenade);
            Assert.True(grenade.GetComponent<Rigidbody2D>().velocity.x < 0f);
            Assert.True(StepUntil(() => grenade == null, 240), "the grenade never exploded; at " + grenade.transform.position);
            DamagingTrigger blast = System.Array.Find(Object.FindObjectsOfType<DamagingTrigger>(), d => d.name.StartsWith("GrenadeExplosion"));
            Assert.NotNull(blast);
            Assert.InRange(blast.transform.position.x, 13f, 15f);
            Engine.Step(2);
            Assert.Equal(fullHealth - 15f, health.CurrentHP);
            Assert.Empty(_errors);
        }

        [Fact]
        public void J19_SpearMageVolleyAndFlameWaveHitThePlayer()
        {
            PlayerController player = EnterWorld(14f);
            HealthEntity health = HittablePlayer(player);

            // The spearman aims along a ray at the player (it stops on the ground at the
            // player's feet) and throws its spear there.
            Enemy9Spear spear = EnemiesKit.ProjectilePrefab("Spear", 7, out Rigidbody2D spearBody, out DamagingTrigger spearDamager).AddComponent<Enemy9Spear>();
            EnemiesKit.Fill(spear, "_rb", spearBody, "_damager", spearDamager);
            UnitControllerAirborne spearman = Object.Instantiate(Caster<UnitControllerAirborne, UnitPawnEnemy9Spearman>("Spearman", "_spearSpawnPosition",
                "_spearPrefab", spear, "_rayPrefab", EnemiesKit.AimRayPrefab()), new Vector3(20f, 3f, 0f), Quaternion.identity);
            Engine.Step(2);
            spearman.gameObject.SendMessage("OnAnimationCallbackAim");
            spearman.gameObject.SendMessage("OnAnimationCallbackShootSpear");
            Engine.Step(60);
            Assert.Equal(health.MaxHP - 7f, health.CurrentHP);

            // The mage fans three rays and sends a projectile along each; the one on the player
            // hits, the others die on the ground or at the end of their life.
            GameObject bolt = EnemiesKit.ProjectilePrefab("MageBolt", 5, out Rigidbody2D boltBody, out DamagingTrigger boltDamager);
            BoxCollider2D solid = bolt.AddComponent<BoxCollider2D>();
            solid.size = new Vector2(0.2f, 0.2f);
            solid.enabled = false;
            Enemy14MageProjectile boltProjectile = bolt.AddComponent<Enemy14MageProjectile>();
            EnemiesKit.Fill(boltProjectile, "_rb", boltBody, "_damager", boltDamager, "_collisionCollider", solid, "_onHitSoundIDs", new string[0], "_lifeTime", 5f);
            UnitControllerAirborne mage = Object.Instantiate(Caster<UnitControllerAirborne, UnitPawnEnemy14Mage>("Mage", "_projectileSpawnPosition",
                "_projectilePrefab", boltProjectile, "_rayPrefab", EnemiesKit.AimRayPrefab()), new Vector3(20f, 3f, 0f), Quaternion.identity);
            Engine.Step(2);
            mage.gameObject.SendMessage("OnAnimationCallbackDrawRays");
            mage.gameObject.SendMessage("OnAnimationCallbackShootProjectiles");
            Assert.Equal(3, Object.FindObjectsOfType<Enemy14MageProjectile>().Length);
            Engine.Step(360);
            Assert.Empty(Object.FindObjectsOfType<Enemy14MageProjectile>());
            Assert.Equal(health.MaxHP - 12f, health.CurrentHP);

            // The spiker's flame wave runs along the ground the way it faces, through the player.
            Enemy3Flame flame = EnemiesKit.ProjectilePrefab("Flame", 9, out _, out _).AddComponent<Enemy3Flame>();
            UnitController spiker = Object.Instantiate(Caster<UnitController, UnitPawnEnemy3Spiker>("Spiker", "_spawnPosWave",
                "_flamePrefab", flame, "_flameSpeed", 6f, "_flameLifetime", 2f), new Vector3(22f, 0f, 0f), Quaternion.identity);
            Engine.Step(2);
            spiker.UnitPawn.SetFlipLeft(true);
            spiker.gameObject.SendMessage("Enemy3SpawnFlame");
            Engine.Step(150);
            Assert.Null(Object.FindObjectOfType<Enemy3Flame>());
            Assert.Equal(health.MaxHP - 21f, health.CurrentHP);
            Assert.Empty(_errors);
        }

        [Fact]
        public void J19_MinesArmBeforeThePlayerCanSetThemOffAndTimeOut()
        {
            PlayerController player = EnterWorld(10f);
            HealthEntity health = HittablePlayer(player);
            float fullHealth = health.CurrentHP;
            DamagingTrigger explosion = EnemiesKit.DamagerPrefab("MineExplosion", 0.8f, 20, EnemiesKit.PlayerLayer);
            UnitController prefab = EnemiesKit.EnemyPrefab<UnitController, UnitPawnEnemy13Minelayer>("Minelayer", null);
            GameObject layPoint = EnemiesKit.Child("LayPoint", prefab.transform.Find("Attacks").gameObject, new Vector3(0.5f, 0f, 0f));
            EnemiesKit.Fill(prefab.GetComponent<UnitPawn>(), "_mineLayingPosition", layPoint.transform, "_minePrefab", EnemiesKit.MinePrefab(explosion.gameObject));
            UnitController unit = null;
            EnemiesKit.Spawner(prefab, new Vector2(20f, 0f)).OnUnitSpawned += (s, spawned) => unit = spawned;
            Engine.Step(2);

            // The laying clip's event puts a mine on the ground ahead of the unit.
            unit.gameObject.SendMessage("OnAnimationCallbackLayMine");
            GroundMine mine = Object.FindObjectOfType<GroundMine>();
            Assert.Equal(new Vector3(20.5f, 0f, -1.1f), mine.transform.position);

            // Unarmed for half a second, the player walks over it safely; armed, it goes off when
            // the player steps on it.
            player.PlayerPawn.Teleport(new Vector2(20.5f, 0f));
            Engine.Step(20);
            Assert.True(mine != null);
            player.PlayerPawn.Teleport(new Vector2(10f, 0f));
            Engine.Step(20);
            player.PlayerPawn.Teleport(new Vector2(20.5f, 0f));
            Engine.Step(3);
            Assert.True(mine == null);
            Assert.Equal(fullHealth - 20f, health.CurrentHP);

            // Left alone, the next mine blows up by itself 7.5 seconds after it was laid; the
            // ground under a unit that stands off a ledge holds no mine.
            player.PlayerPawn.Teleport(new Vector2(10f, 0f));
            unit.gameObject.SendMessage("OnAnimationCallbackLayMine");
            mine = Object.FindObjectOfType<GroundMine>();
            Engine.Step(440);
            Assert.True(mine != null);
            Engine.Step(20);
            Assert.True(mine == null);
            unit.transform.position = new Vector3(90f, 0f, 0f);
            unit.gameObject.SendMessage("OnAnimationCallbackLayMine");
            Assert.Null(Object.FindObjectOfType<GroundMine>());
            Assert.Equal(fullHealth - 20f, health.CurrentHP);
            Assert.Empty(_errors);
        }

        /// <summary>
        /// The priest's graph: it casts at its target (the nearest injured ally that the priest
        /// picks), and flies over a grave that its controller finds near the player to cast there.
        /// </summary>
        private static BehaviourSO PriestBehaviour()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State heal = graph.State("Heal");
            graph.Update<StateActionAttack>(heal, "_interval", 1f);
            State revive = graph.State("Revive");
            graph.Update<StateActionRunToPosition>(revive, "_useFlags", true, "_flagX", "_graveFlyPosX", "_flagY", "_graveFlyPosY");
            graph.When<QueryCheckFlag>(graph.Link(heal, revive), "_key", "_graveAvailable", "_condition", QueryCheckFlag.ECondition.Equals, "_value", 1f);
            graph.When<QueryCheckFlag>(graph.Link(revive, heal), "_key", "_graveAvailable", "_condition", QueryCheckFlag.ECondition.Equals, "_value", 0f);
            foreach (string key in new[] { "_spawnPosX", "_spawnPosY", "_spawnTooFar", "_shouldCheckBlocked", "_graveAvailable", "_graveFlyPosX", "_graveFlyPosY" })
            {
                graph.Behaviour.SetFlag(key, 0f);
            }
            return graph.Behaviour;
        }

        [Fact]
        public void J19_PriestHealsTheInjuredAllyAndRevivesTheDeadFromTheirGrave()
        {
            PlayerController player = EnterWorld(17f);
            UnitController risen = EnemiesKit.EnemyPrefab<UnitController, UnitPawn>("RisenGhoul", null);
            UnitController ghoulPrefab = EnemiesKit.EnemyPrefab<UnitController, UnitPawn>("Ghoul", null);
            EnemiesKit.AddGrave(ghoulPrefab, risen);
            UnitControllerEnemy12_Priest priestPrefab = EnemiesKit.EnemyPrefab<UnitControllerEnemy12_Priest, UnitPawnAirborne>("Priest", PriestBehaviour());
            EnemiesKit.FillPriest(priestPrefab);
            EnemiesKit.Fill(priestPrefab, "_graveSearchDistance", 5f, "_graveSearchPlayerMinDistance", 8f);
            List<UnitController> units = new List<UnitController>();
            foreach (Vector2 at in new[] { new Vector2(18f, 0f), new Vector2(24f, 0f) })
            {
                EnemiesKit.Spawner(ghoulPrefab, at).OnUnitSpawned += (s, unit) => units.Add(unit);
            }
            UnitControllerEnemy12_Priest priest = null;
            EnemiesKit.Spawner(priestPrefab, new Vector2(21f, 3f)).OnUnitSpawned += (s, unit) => priest = (UnitControllerEnemy12_Priest)unit;
            Engine.Step(2);

            // The hurt ghoul becomes the priest's target; the heal clip's event sends a ray that
            // heals it a moment later.
            units[1].HealthEntity.TakeDamage(15f, null, out bool killed);
            Engine.Step(40);
            Assert.Same(units[1], priest.BehaviourInstance.PlayerTargetUnit);
            priest.gameObject.SendMessage("OnAnimationCallbackHealTarget");
            Assert.NotNull(Object.FindObjectOfType<UnitHealingRay>());
            Engine.Step(30);
            Assert.Equal(35f, units[1].HealthEntity.CurrentHP);

            // The other ghoul dies; a second later its grave is up, but the priest revives only
            // once the player is at least the minimum distance away, and then flies over it.
            units[0].HealthEntity.Die();
            Engine.Step(100);
            Assert.Single(UnitsHandler.Instance.ActiveSpawnerGraves);
            Assert.Equal("Heal", StateOf(priest));
            player.PlayerPawn.Teleport(new Vector2(0f, 0f));
            Engine.Step(40);
            Assert.Equal("Revive", StateOf(priest));
            Engine.Step(180);
            Assert.True(Vector2.Distance(priest.transform.position, new Vector2(18f, 1f)) < 1.5f, "priest at " + priest.transform.position);

            // The revive clip's event: the ray reaches the grave and a risen ghoul stands there.
            priest.gameObject.SendMessage("OnAnimationCallbackRevive");
            Engine.Step(90);
            Assert.Empty(UnitsHandler.Instance.ActiveSpawnerGraves);
            UnitController raised = System.Array.Find(UnitsHandler.Instance.ActiveUnits, u => u.name.StartsWith("RisenGhoul"));
            Assert.NotNull(raised);
            Assert.Equal(18f, raised.transform.position.x, 2);
            Assert.True(units[0] == null);
            Assert.Equal("Heal", StateOf(priest));
            Assert.Empty(_errors);
        }

        private static UnitController[] ActiveBoys()
        {
            return System.Array.FindAll(UnitsHandler.Instance.ActiveUnits, u => u is UnitControllerEnemy24_BoyUnstable);
        }

        [Fact]
        public void J19_SummonedUnstableBoysAreCappedAtThreeAndBurnOut()
        {
            EnterWorld(10f);
            UnitControllerEnemy24_BoyUnstable prefab = EnemiesKit.EnemyPrefab<UnitControllerEnemy24_BoyUnstable, UnitPawnAirborne>("BoyUnstable", FlyerBehaviour());
            EnemiesKit.Fill(prefab, "_autoKillTimer", 2f, "_flyBounds", new Vector2(30f, 30f));

            // Summoned one a frame: the fourth summon makes the oldest one die.
            List<UnitController> boys = new List<UnitController>();
            for (int i = 0; i < 4; i++)
            {
                boys.Add(Object.Instantiate(prefab, new Vector3(20f + i, 2f, 0f), Quaternion.identity));
                Engine.Step();
            }
            Assert.Equal(new[] { true, false, false, false }, boys.ConvertAll(b => b.IsDead).ToArray());
            Assert.Equal(boys.GetRange(1, 3), ActiveBoys());

            // Each burns out by itself two seconds after it was summoned.
            Engine.Step(120);
            Assert.True(boys.TrueForAll(b => b.IsDead));
            Assert.Empty(ActiveBoys());
            Assert.Empty(_errors);
        }

        [Fact]
        public void J19_CocoonHatchesWhileThePlayerLingersAndTakesTheUnitBackWhenThePlayerLeaves()
        {
            PlayerController player = EnterWorld(0f);
            UnitController ghoul = EnemiesKit.EnemyPrefab<UnitController, UnitPawn>("Ghoul", null);
            Cocoon cocoon = Object.Instantiate(EnemiesKit.CocoonPrefab(ghoul, 5f, 1f), new Vector3(20f, 0f, 0f), Quaternion.identity);
            UnitController hatched = null;
            cocoon.OnUnitSpawned += (c, unit) => hatched = unit;

            // The player comes near: a second later (at the cocoon's next check) a hostile unit
            // hatches in front of the shell.
            Engine.Step(30);
            player.PlayerPawn.Teleport(new Vector2(16f, 0f));
            Engine.Step(30);
            Assert.Null(hatched);
            Assert.True(StepUntil(() => hatched != null, 60));
            Assert.False(hatched.IsFriendly);
            Assert.Same(cocoon, hatched.ParentCocoon);
            Assert.Equal(new Vector3(20f, 0f, -1f), hatched.transform.position);
            Assert.Contains(hatched, UnitsHandler.Instance.ActiveUnits);

            // Too far from the player, the unit goes back into the shell, and hatches again when
            // the player returns.
            player.PlayerPawn.Teleport(new Vector2(-5f, 0f));
            Engine.Step(30);
            Assert.True(hatched == null);
            player.PlayerPawn.Teleport(new Vector2(16f, 0f));
            Assert.True(StepUntil(() => hatched != null, 90));

            // Killed, it leaves the cocoon spent until a rest reactivates it.
            hatched.HealthEntity.Die();
            Assert.Contains(cocoon, UnitsHandler.Instance.CocoonsDead);
            Engine.Step(620);
            Assert.False(cocoon.gameObject.activeSelf);
            UnitsHandler.Instance.ReactivateSpawnersDead();
            Assert.True(cocoon.gameObject.activeSelf);
            Assert.Empty(UnitsHandler.Instance.CocoonsDead);
            Assert.Empty(_errors);
        }

        /// <summary>
        /// A flyer's graph: idle for the time its flag gives, then fly at the player once in
        /// range; a stun (the animator's stun-start trigger, from any state) stops the flight
        /// until the stun-end trigger. The flags are the airborne unit's own, as its asset holds them.
        /// </summary>
        private static BehaviourSO FlyerBehaviour()
        {
            EnemiesKit.Graph graph = new EnemiesKit.Graph();
            State idle = graph.State("Idle", notCombat: true);
            graph.Update<StateActionWait>(idle, "_useFlagForDuration", true, "_flagKey", "idleTime");
            State hunt = graph.State("Hunt");
            graph.Enter<StateActionSetFlyToPlayer>(hunt, "_enable", true);
            State stunned = graph.State("Stunned");
            graph.Enter<StateActionSetFlyToPlayer>(stunned, "_enable", false);
            graph.Update<StateActionWaitForStateTrigger>(stunned, "_trigger", EventInput.EStateTrigger.OnStunEnd);

            graph.When<QueryPlayerInRange>(graph.Link(idle, hunt, requireCompleted: true), "_distance", 10f);
            graph.Link(stunned, hunt, requireCompleted: true);
            graph.OnTrigger(EventInput.EStateTrigger.OnStunStart, stunned);
            foreach (string key in new[] { "_spawnPosX", "_spawnPosY", "_spawnTooFar", "_shouldCheckBlocked" })
            {
                graph.Behaviour.SetFlag(key, 0f);
            }
            graph.Behaviour.SetFlag("idleTime", 0.5f);
            return graph.Behaviour;
        }

        [Fact]
        public void J18_FlyersKeepTheirOwnGraphFlyAtThePlayerAndObeyStunEvents()
        {
            PlayerController player = EnterWorld(14f);
            BehaviourSO template = FlyerBehaviour();
            UnitControllerAirborne prefab = EnemiesKit.EnemyPrefab<UnitControllerAirborne, UnitPawnAirborne>("Mosquito", template);
            EnemiesKit.Fill(prefab, "_flyBounds", new Vector2(30f, 30f));
            EnemiesKit.Fill(prefab.GetComponent<UnitPawnAirborne>(), "_flightMaxSpeed", 4f, "_targetPositionRandomizedRadius", 0.2f);
            List<UnitController> units = new List<UnitController>();
            foreach (float x in new[] { 20f, 40f })
            {
                EnemiesKit.Spawner(prefab, new Vector2(x, 3f)).OnUnitSpawned += (s, unit) => units.Add(unit);
            }

            // Each flyer runs its own copy: the near one waits out its idle time and hunts, the far
            // one idles; each knows its own spawn point, the template is untouched.
            Engine.Step(3);
            Assert.Equal("Idle", StateOf(units[0]));
            Engine.Step(60);
            UnitPawnAirborne near = (UnitPawnAirborne)units[0].UnitPawn;
            Assert.Equal("Hunt", StateOf(units[0]));
            Assert.Equal("Idle", StateOf(units[1]));
            Assert.True(near.IsSetToFlyToPlayer);
            Assert.Equal(new[] { 20f, 40f }, new[] { Flag(units[0], "_spawnPosX"), Flag(units[1], "_spawnPosX") });
            Assert.Equal(0f, template.GetFlag("_spawnPosX").Value);
            Assert.Null(template.CurrentState);

            // It flies over to the player.
            Engine.Step(180);
            Assert.True(Vector2.Distance(near.transform.position, player.transform.position) < 1.5f, "flyer at " + near.transform.position);

            // Stunned from the hunt, it stops flying at the player until the stun ends.
            EnemiesKit.AnimatorSends(units[0], EventInput.EStateTrigger.OnStunStart);
            Engine.Step(30);
            Assert.Equal("Stunned", StateOf(units[0]));
            Assert.False(near.IsSetToFlyToPlayer);
            EnemiesKit.AnimatorSends(units[0], EventInput.EStateTrigger.OnStunEnd);
            Engine.Step(3);
            Assert.Equal("Hunt", StateOf(units[0]));
            Assert.True(near.IsSetToFlyToPlayer);
            Assert.Empty(_errors);
        }
    }
}
