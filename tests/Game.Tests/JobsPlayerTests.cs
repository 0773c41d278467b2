using System.Collections.Generic;
using System.Linq;
using MoonscarsUI;
using SaveSystem;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player's jobs from the program's start: movement (J13), attacks and parry (J14),
    /// cloning and the doppelganger (J34), courage and moonhunger (J35). Keys
    /// are the keyboard bindings of the player's actions; the animator's clips are stood in for by
    /// their events, the values they animate and the hit boxes they switch on.
    /// </summary>
    public class JobsPlayerTests : JobsPlayerWorld
    {
        [Fact]
        public void J13_RunJumpDashDropThroughWallJumpAndClimb()
        {
            PlayerController player = EnterWorldOnGround("GroundJumpable");
            PlayerPawn pawn = player.PlayerPawn;
            Vector3 start = player.transform.position;

            // Run: the right arrow runs and faces right at the run clip's speed.
            Engine.Press("right");
            RunClip(player, 6f);
            Engine.Step(10);
            Assert.True(Trigger(player, "isRunning"));
            Assert.Equal(6f, pawn.VelocityRigidbody.x, 3);
            Assert.True(player.transform.position.x > start.x + 0.8f);
            Engine.Release("right");
            RunClip(player, 0f);
            Engine.Step(2);
            Assert.Equal(0f, pawn.VelocityRigidbody.x, 3);

            // Jump: space asks the animator to jump; the clip's force event launches the player.
            Engine.Tap("space");
            Engine.Step(1);
            Assert.True(Trigger(player, "doJump"));
            ClipEvent(player, "OnAnimationCallbackJumpForce");
            Engine.Step(5);
            Assert.True(pawn.InAir);
            Assert.True(player.transform.position.y > start.y + 0.5f);

            // On a moving jumpable platform the drop-through sinks the player too, and it collides again after it.
            Vector3 onMovable = start + new Vector3(30f, 0f, 0f);
            Land(player, onMovable);
            BoxCollider2D movable = Box("Movable", "GroundMovableJumpable", new Vector2(onMovable.x, onMovable.y - 0.2f), new Vector2(2f, 0.4f));
            movable.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Engine.Step(2);
            Engine.Press("down");
            Engine.Step(1);
            Engine.Tap("space");
            Engine.Step(20);
            Engine.Release("down");
            Assert.Equal(onMovable.y - 0.59f, player.transform.position.y, 2);
            Assert.True(pawn.PhysicsColliding);
            Object.Destroy(movable.gameObject);

            // Drop through: down and jump on a jumpable platform sink the player below it.
            Land(player, start);
            Engine.Press("down");
            Engine.Step(1);
            Engine.Tap("space");
            Engine.Step(1);
            Engine.Release("down");
            Assert.Equal(start.y - 0.59f, player.transform.position.y, 2);

            // Dash: shift rolls; the roll clip's event drives the dash curve forward and costs mana.
            Land(player, start);
            int mana = PlayerInventory.Mana;
            Engine.Tap("leftshift");
            Engine.Step(1);
            Assert.True(Trigger(player, "doRoll"));
            Phase(player, EAnimationPhase.Roll, true);
            ClipEvent(player, "OnAnimationCallbackDash");
            Engine.Step(3);
            Assert.True(pawn.VelocityRigidbody.x > 10f);
            Engine.Step(20);
            Phase(player, EAnimationPhase.Roll, false);
            Assert.True(player.transform.position.x > start.x + 2f);
            Assert.Equal(mana - 100, PlayerInventory.Mana);

            // Wall slide and wall jump: falling against a wall slows the fall; jump leaps away.
            Land(player, start);
            Object.Destroy(GameObject.Find("Ground"));
            BoxCollider2D wall = Box("Wall", "Ground", new Vector2(start.x + 0.78f, start.y + 1f), new Vector2(1f, 6f));
            pawn.UnitRigidBody.gravityScale = 1f;
            Engine.Press("right");
            Engine.Step(10);
            Assert.True(Trigger(player, "isSliding"));
            Assert.InRange(pawn.VelocityRigidbody.y, -2f, -0.5f);
            Engine.Release("right");
            Engine.Press("left");
            Engine.Tap("space");
            Engine.Step(2);
            Engine.Release("left");
            Assert.True(Trigger(player, "doWallslideJump"));
            Assert.True(pawn.IsFlipX);
            Assert.True(pawn.VelocityRigidbody.y > 8f);
            Object.Destroy(wall.gameObject);

            // Ladder: up inside a ladder attaches; holding up climbs to its top and gets off.
            Land(player, start);
            Ladder ladder = BuildLadder(start + new Vector3(0f, -0.5f, 1f), 2.5f);
            Engine.Step(2);
            Engine.Press("up");
            Engine.Step(2);
            Assert.True(pawn.IsAttachedToLadder);
            Assert.True(Trigger(player, "isOnLadder"));
            Engine.Step(200);
            Engine.Release("up");
            Assert.False(pawn.IsAttachedToLadder);
            Assert.False(Trigger(player, "isOnLadder"));
            Assert.True(player.transform.position.y > start.y + 1.2f);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J13_StepUpLedgeGrabAndGauntletSlide()
        {
            PlayerController player = EnterWorldOnGround();
            PlayerPawn pawn = player.PlayerPawn;
            Vector3 start = player.transform.position;

            // Step-up: running into a step tile level with the feet lifts the player onto it.
            TilePlayerInteraction step = Tile(TilePlayerInteraction.ETilePlayerInteractionType.StepUpTile, start + new Vector3(0.3f, 0f, 0f), new Vector3(0.5f, 0.16f, 0f));
            Engine.Press("right");
            RunClip(player, 2f);
            Phase(player, EAnimationPhase.Running, true);
            Engine.Step(2);
            Assert.True(Trigger(player, "doStepUpTile"));
            Engine.Step(40);
            Engine.Release("right");
            RunClip(player, 0f);
            Phase(player, EAnimationPhase.Running, false);
            Assert.Equal(start.y + 0.16f, player.transform.position.y, 2);
            Object.Destroy(step.gameObject);

            // Ledge grab: falling past a ledge tile on the side faced snaps to its grab point.
            Object.Destroy(GameObject.Find("Ground"));
            Land(player, start + new Vector3(0f, 3f, 0f));
            Phase(player, EAnimationPhase.JumpFalling, true);
            pawn.UnitRigidBody.velocity = new Vector2(0f, -2f);
            Vector3 grab = start + new Vector3(0.2f, 2.5f, 0f);
            Tile(TilePlayerInteraction.ETilePlayerInteractionType.LedgeGrab, start + new Vector3(0.3f, 2.9f, 0f), grab - (start + new Vector3(0.3f, 2.9f, 0f)));
            Engine.Step(2);
            Phase(player, EAnimationPhase.JumpFalling, false);
            Assert.True(Trigger(player, "doLedgeGrab"));
            Assert.Equal(grab.x, player.transform.position.x, 2);
            Assert.Equal(grab.y, player.transform.position.y, 2);

            // Gauntlet slide: with the gauntlet, falling in a slide area while holding the facing
            // direction and jump hooks on and slides; jump leaps off.
            SavesHandler.ActiveSave.PlayerData.Upgrade_Gauntlet = true;
            Land(player, start + new Vector3(0f, 10f, 0f));
            BuildGauntletArea(player.transform.position);
            pawn.UnitRigidBody.gravityScale = 1f;
            Engine.Step(40);
            Engine.Press("right");
            Engine.Press("space");
            Engine.Step(3);
            Assert.True(Trigger(player, "isGauntletSliding"));
            Assert.Equal(0.3f, pawn.UnitRigidBody.gravityScale, 3);
            Engine.Step(20);
            Assert.True(pawn.VelocityRigidbody.x > 2f);
            Engine.Release("space");
            Engine.Tap("space");
            Engine.Step(2);
            Engine.Release("right");
            Assert.False(Trigger(player, "isGauntletSliding"));
            Assert.True(Trigger(player, "doGauntletSlideJump"));
            Assert.True(pawn.VelocityRigidbody.y > 5f);
            Assert.Empty(Errors);
        }

        /// <summary>A step-up or ledge tile: a small trigger with its target point.</summary>
        private static TilePlayerInteraction Tile(TilePlayerInteraction.ETilePlayerInteractionType type, Vector3 position, Vector3 target)
        {
            GameObject go = new GameObject("Tile" + type);
            go.SetActive(false);
            go.layer = LayerMask.NameToLayer("PlayerTriggerLedges");
            go.transform.position = position;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(0.32f, 0.32f);
            TilePlayerInteraction tile = go.AddComponent<TilePlayerInteraction>();
            Engine.SetField(tile, "_targetPos", Point("Target", go.transform, target).transform);
            Engine.SetField(tile, "_delayedStartPos", Point("DelayedStart", go.transform, Vector3.zero).transform);
            Engine.SetField(tile, "_interactionType", type);
            go.SetActive(true);
            return tile;
        }

        private static GauntletSlideArea BuildGauntletArea(Vector3 center)
        {
            GameObject go = new GameObject("GauntletSlideArea");
            go.SetActive(false);
            go.transform.position = center;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(30f, 30f);
            PlayerTrigger trigger = go.AddComponent<PlayerTrigger>();
            GauntletSlideArea area = go.AddComponent<GauntletSlideArea>();
            Engine.SetField(area, "_trigger", trigger);
            go.SetActive(true);
            return area;
        }

        /// <summary>Back on the spawn spot, still, over the ground.</summary>
        private static void Land(PlayerController player, Vector3 spot)
        {
            player.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            player.PlayerPawn.UnitRigidBody.velocity = Vector2.zero;
            player.transform.position = spot;
            Engine.Step(30);
        }

        [Fact]
        public void J14_LightChargedSpecialAndAirAttacksHitAndParryStaggersTheAttacker()
        {
            PlayerController player = EnterWorldOnGround();
            UnitController enemy = BuildEnemy(player.transform.position + new Vector3(1.2f, 0f, 0f), 100, true);
            Engine.Step(2);

            // Light attack: J asks for the attack; the clip's hit box hits the enemy in front.
            Engine.Tap("j");
            Engine.Step(1);
            Assert.True(Trigger(player, "doAttack1"));
            Swing(player.transform.Find("Attacks/AttackLight").gameObject);
            Assert.Equal(90f, enemy.HealthEntity.CurrentHP);

            // Charged attack: holding J past the charge time turns it into the charged attack.
            Engine.Step(30);
            Engine.Press("j");
            Engine.Step(10);
            Assert.False(Trigger(player, "doAttack1Charged"));
            Engine.Step(20);
            Assert.True(Trigger(player, "doAttack1Charged"));
            Engine.Release("j");
            Swing(player.transform.Find("Attacks/AttackLightCharged").gameObject);
            Assert.Equal(80f, enemy.HealthEntity.CurrentHP);

            // Special (heavy) attack with the clone's weapon: K asks for the weapon's special; the
            // clip's middle event takes its mana as debt and its hit box hits.
            PlayerItemWeapon hammer = (PlayerItemWeapon)AssetDatabaseSO.Instance.ItemList.ItemRegularList.Find(i => i is PlayerItemWeapon w && w.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Hammer);
            PlayerInventory.AssignWeaponClone(hammer);
            Engine.Step(30);
            Engine.Tap("k");
            Assert.True(Trigger(player, "doSpecialHammer"));
            player.gameObject.SendMessage("OnAnimationCallbackSpecialAttackMiddle", Constants.PlayerRelated.EPlayerWeaponType.Hammer);
            Assert.Equal(hammer.Cost, PlayerInventory.ManaDebt);
            Swing(player.transform.Find("Attacks/AttackSpecial").gameObject);
            Assert.Equal(60f, enemy.HealthEntity.CurrentHP);

            // Air attack: J in the air slashes; the clip's impulse event moves the player forward
            // and up, its hit box hits, and a finished slash lets the next press chain a second one.
            Engine.Step(30);
            player.PlayerPawn.UnitRigidBody.position += new Vector2(0f, 0.5f);
            Engine.Step(2);
            Assert.True(player.PlayerPawn.InAir);
            Engine.Tap("j");
            Engine.Step(1);
            ClipEvent(player, "OnAnimationCallbackAirSlash1Impulse");
            Assert.True(player.PlayerPawn.VelocityRigidbody.y > 0f);
            Swing(player.transform.Find("Attacks/AttackAir").gameObject);
            Assert.Equal(50f, enemy.HealthEntity.CurrentHP);
            ClipEvent(player, "OnAnimationEventAirSlashDone");
            Engine.Tap("j");
            Assert.True(Trigger(player, "doAirAttack2"));
            Land(player, player.transform.position - new Vector3(0f, 0.5f, 0f));

            // Parry: the enemy's swing lands no damage, stuns the enemy and the stagger hits it.
            Engine.Step(60);
            Parry(player, enemy);
            Assert.Equal(100f, player.HealthEntity.CurrentHP);
            Assert.True(enemy.UnitPawn.UnitAnimatorController.IsStunned);
            Assert.True(Trigger(player, "doParryCounter"));
            Assert.True(Time.timeScale < 1f);
            Assert.Equal(35f, enemy.HealthEntity.CurrentHP);

            // The stun wears off, and a second parry staggers again.
            Engine.Step(120);
            Assert.False(enemy.UnitPawn.UnitAnimatorController.IsStunned);
            Parry(player, enemy);
            Assert.Equal(20f, enemy.HealthEntity.CurrentHP);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J35_KillsRaiseCourageBonusPickAppliesAndMoonhungerComesWithDeath()
        {
            PlayerController player = EnterWorldOnGround();
            SaveData save = SavesHandler.ActiveSave;
            // Past the tutorial's spell stage, with the cloning machine used and the graves shown.
            save.WorldData.TutorialStage = WorldData.ETutorialStage.WaitForBravery;
            save.WorldData.CloneMachineUsedCount = 1;
            save.PlayerData.TutorialGravesShowed = true;

            // A kill worth a level's courage: level 1, one point to spend, three bonuses offered.
            KillEnemyWorth(player, 8);
            Assert.Equal(1, save.BraveryData.BraveryLevel);
            Assert.Equal(1, save.BraveryData.BraveryPointsLeftToUse);
            int[] offered = (int[])save.BraveryData.BraveryBonusesAvailableToLearn.Clone();
            Assert.Equal(new[] { 0, 1, 2 }, offered.OrderBy(i => i).ToArray());

            // The inventory key opens the pick panel instead; enter takes the first offer.
            Engine.Tap("tab");
            Engine.Step(30);
            Assert.NotNull(Find<BraveryBonusPickPanel>());
            Assert.False(PlayerInputFacade.Instance.GameInputEnabled);
            Engine.Tap("enter");
            Engine.Step(30);
            Assert.Null(Find<BraveryBonusPickPanel>());
            Assert.Equal(new List<int> { offered[0] }, save.BraveryData.BraveryBonusesActive);
            Assert.Equal(0, save.BraveryData.BraveryPointsLeftToUse);
            Assert.True(player.PlayerPawn.MoveSpeedModifierMultiplier > 1f || player.PlayerPawn.AttackSpeedModifierMultiplier > 1f);

            // Level 2 reaches moonhunger's threshold: the moon glows, still white.
            KillEnemyWorth(player, 7);
            Assert.Equal(2, save.BraveryData.BraveryLevel);
            MoonhungerIndicatorHUD moon = Find<MoonhungerIndicatorHUD>();
            Assert.True(moon.transform.Find("RedMoonGlow").gameObject.activeSelf);
            Assert.Equal("moon_normal", moon.GetComponent<Image>().sprite.name);

            // Death at that courage turns moonhunger on: the moon turns red, courage starts over
            // (keeping only a bonus the level-up may have moonblessed) and the new body takes
            // more damage.
            SceneController.Instance.KillPlayer();
            Engine.Step(600);
            Assert.True(save.WorldData.MoonhungerActive);
            Assert.Equal("moon_red", Find<MoonhungerIndicatorHUD>().GetComponent<Image>().sprite.name);
            Assert.Equal(0, save.BraveryData.BraveryPoints);
            Assert.Equal(save.BraveryData.BraveryBonusesActive.Count, save.BraveryData.BraveryLevel);
            Assert.InRange(save.BraveryData.BraveryLevel, 0, 1);
            // The first moonhunger shows its tutorial popup; enter closes it and hands control back.
            Assert.False(PlayerInputFacade.Instance.GameInputEnabled);
            Engine.Tap("enter");
            Engine.Step(30);
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);
            player = SceneController.Instance.Player;
            Assert.Equal(24f, HitTaken(player));

            // Switched off (as the save point does), the hits are plain again.
            save.WorldData.SetMoonhungerActive(false);
            Assert.Equal("moon_normal", Find<MoonhungerIndicatorHUD>().GetComponent<Image>().sprite.name);
            Assert.Equal(20f, HitTaken(player));
            Assert.Empty(Errors);
        }

        [Fact]
        public void J35_MaxedBonusesAreNotOfferedAndOnlyBlessedBonusesOutliveDeath()
        {
            PlayerController player = EnterWorldOnGround();
            SaveData save = SavesHandler.ActiveSave;
            save.WorldData.TutorialStage = WorldData.ETutorialStage.WaitForBravery;
            AssetDatabaseSO.Instance.CloningSystemSettings.BraveryMoonblessingChancePerLevel = new float[8];
            // Four bonuses taken: the first two kinds twice each (their most); the third taken
            // (the second kind) is moonblessed.
            save.BraveryData.BraveryLevel = 4;
            save.BraveryData.BraveryBonusesActive.AddRange(new[] { 0, 0, 1, 1 });
            save.BraveryData.MoonblessedActiveBonuses.Add(2);

            // The next level offers only the kind not yet at its most; the other choices are off.
            KillEnemyWorth(player, 4);
            Assert.Equal(5, save.BraveryData.BraveryLevel);
            Assert.Equal(new[] { 2, -1, -1 }, save.BraveryData.BraveryBonusesAvailableToLearn);
            Engine.Tap("tab");
            Engine.Step(30);
            BraveryBonusPickButton[] buttons = Object.FindObjectsOfType<BraveryBonusPickButton>().OrderBy(b => b.name).ToArray();
            Assert.Equal(new[] { true, false, false }, buttons.Select(b => b.GetComponent<Button>().interactable).ToArray());
            Engine.Tap("enter");
            Engine.Step(30);
            Assert.Equal(new List<int> { 0, 0, 1, 1, 2 }, save.BraveryData.BraveryBonusesActive);

            // Death keeps only the blessed bonus; the new body wears it and no other.
            player.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            SceneController.Instance.KillPlayer();
            Engine.Step(300);
            Assert.Equal(new List<int> { 1 }, save.BraveryData.BraveryBonusesActive);
            Assert.Equal(1, save.BraveryData.BraveryLevel);
            Assert.Empty(save.BraveryData.MoonblessedActiveBonuses);
            PlayerPawn pawn = SceneController.Instance.Player.PlayerPawn;
            Assert.Equal(1.2f, pawn.AttackSpeedModifierMultiplier, 3);
            Assert.Equal(1f, pawn.MoveSpeedModifierMultiplier, 3);
            Assert.Empty(Errors);
        }

        /// <summary>An enemy worth the given courage, killed by a light attack.</summary>
        private static void KillEnemyWorth(PlayerController player, int courage)
        {
            UnitController enemy = BuildEnemy(player.transform.position + new Vector3(1.2f, 0f, 0f), 10, true);
            Engine.SetField(enemy, "_braveryPointsOnDeath", courage);
            Engine.Step(2);
            Engine.Tap("j");
            Engine.Step(1);
            Swing(player.transform.Find("Attacks/AttackLight").gameObject);
            Assert.True(enemy.IsDead);
        }

        /// <summary>The health that an enemy's 20-damage swing takes off the player.</summary>
        private static float HitTaken(PlayerController player)
        {
            player.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            player.PlayerPawn.UnitRigidBody.velocity = Vector2.zero;
            Engine.Step(60);
            float before = player.HealthEntity.CurrentHP;
            UnitController enemy = BuildEnemy(player.transform.position + new Vector3(1.2f, 0f, 0f), 10, true);
            Engine.Step(2);
            Swing(enemy.transform.Find("Attacks/Attack").gameObject);
            Object.Destroy(enemy.gameObject);
            return before - player.HealthEntity.CurrentHP;
        }

        [Fact]
        public void J34_CloningMachineMakesACloneAndTheDoppelgangerFightsAndIsDestroyed()
        {
            PlayerController original = EnterWorldOnGround();
            SaveData save = SavesHandler.ActiveSave;
            save.BraveryData.BraveryLevel = 1;
            BuildCloningMachine(original.transform.position);
            Engine.Step(2);

            // Using the machine takes the body away and, after the machine's wait, a new clone
            // steps out at the hub's clone spawn, courage reset, to choose its special weapon.
            Engine.Tap("e");
            Engine.Step(1);
            Assert.True(original == null);
            Assert.False(PlayerInputFacade.Instance.GameInputEnabled);
            Engine.Step(150);
            PlayerController clone = SceneController.Instance.Player;
            Assert.NotNull(clone);
            Assert.Equal(Host.JobsPlayerContent.HubCloneSpawn.x + 0.18f, clone.transform.position.x, 3);
            Assert.Equal(1, save.WorldData.CloneMachineUsedCount);
            Assert.Equal(0, save.BraveryData.BraveryLevel);
            Assert.Equal((Vector2)Host.JobsPlayerContent.HubCloneSpawn, save.PlayerData.PlayerOriginalData.Position);
            SpecialGenerationPanel specials = Find<SpecialGenerationPanel>();
            Assert.NotNull(specials);
            Engine.Tap("enter");
            Engine.Step(30);
            Assert.Null(Find<SpecialGenerationPanel>());
            Assert.NotNull(PlayerInventory.CloneWeapon);
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);

            // The first sacrifice at a corrupted shrine, confirmed in its popup, sends the body to the
            // hub and leaves a doppelganger at the shrine (built here, as the chunk holds it).
            clone.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            clone.PlayerPawn.UnitRigidBody.velocity = Vector2.zero;
            Engine.SetField(PlaceSavePoint(clone, "savePoint_chasms"), "_startsCorrupted", true);
            HoldUse();
            Engine.Tap("enter");
            Engine.Step(200);
            clone = SceneController.Instance.Player;
            clone.PlayerPawn.UnitRigidBody.gravityScale = 0f;
            clone.PlayerPawn.UnitRigidBody.velocity = Vector2.zero;
            Assert.Equal(1, save.WorldData.DoppelgangerCreationCount);
            Assert.True(save.PlayerData.IsDoppelgangerActive);
            UnitControllerDoppelganger doppel = BuildDoppelganger(clone.transform.position + new Vector3(1.2f, 0f, 0f));
            Engine.Step(5);

            // It fights: its swing hurts the player. Killed, it is absorbed and its record goes.
            float health = clone.HealthEntity.CurrentHP;
            Swing(doppel.transform.Find("Attacks/Attack").gameObject);
            Assert.Equal(health - 20f, clone.HealthEntity.CurrentHP);
            Engine.Step(60);
            Engine.Tap("j");
            Engine.Step(1);
            Swing(clone.transform.Find("Attacks/AttackLight").gameObject);
            Assert.True(doppel.IsDead);
            Assert.False(save.PlayerData.IsDoppelgangerActive);
            Assert.Null(save.PlayerData.PlayerCloneData);
            Engine.Step(60);
            Assert.NotNull(Find<SpecialGenerationPanel>());
            Engine.Tap("enter");
            Engine.Step(30);

            // A scripted event can destroy a doppelganger too.
            save.PlayerData.CreateAndUseNewCloneInstanceData().SavePointGUID = "savePoint_boneyard";
            EventTreeSO tree = ScriptableObject.CreateInstance<EventTreeSO>();
            tree.SetStartingNode(tree.CreateNewNode<Event_Player_DestroyDoppel>(Vector2.zero));
            EventTreeFacade.Instance.RunEventTree(tree);
            Engine.Step(2);
            Assert.False(save.PlayerData.IsDoppelgangerActive);
            Assert.Empty(Errors);
        }

        /// <summary>The machine in the world: a use trigger around it and its animator.</summary>
        private static CloningMachine BuildCloningMachine(Vector3 position)
        {
            GameObject go = new GameObject("CloningMachine");
            go.SetActive(false);
            go.transform.position = position;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 3f);
            PlayerTrigger trigger = go.AddComponent<PlayerTrigger>();
            Animator animator = go.AddComponent<Animator>();
            GameObject hint = Point("InteractableHint", go.transform, Vector3.up);
            CloningMachine machine = go.AddComponent<CloningMachine>();
            Engine.SetField(machine, "_trigger", trigger);
            Engine.SetField(machine, "_animator", animator);
            Engine.SetField(machine, "_interactableHint", hint);
            go.SetActive(true);
            return machine;
        }

        /// <summary>The doppelganger unit with a behaviour graph that waits (no states to run).</summary>
        private static UnitControllerDoppelganger BuildDoppelganger(Vector3 position)
        {
            BehaviourStateMachine.BehaviourSO graph = ScriptableObject.CreateInstance<BehaviourStateMachine.BehaviourSO>();
            return BuildUnit<UnitControllerDoppelganger, HealthEntityDoppelganger>(position, 10, true, doppel =>
            {
                Engine.SetField(doppel, "_behaviourTemplate", graph);
                Engine.SetField(doppel, "_damageReceiveForHeal", 1000);
                Engine.SetField(doppel, "_flagsOverride", new UnitControllerDoppelganger.FlagKeyValuePair[0]);
                Engine.SetField(doppel, "_buffSettings", new UnitControllerDoppelganger.BuffSettings[0]);
                Engine.SetField(doppel, "_spellSettings", new UnitControllerDoppelganger.SpellSettings[0]);
            });
        }
    }
}
