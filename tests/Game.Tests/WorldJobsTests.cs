/*
 * Drives world objects through a stepped engine loop and checks what the player sees: doors,
 * levers, flesh walls, platforms, spikes, stalactites, destructibles, cogwheels, area and layered
 * music, pad rumble, the console kill-count activity, the developer menu, the log catcher and
 * temporary level helpers. Most tests enter the world or the main menu, build objects with Obj,
 * wire their fields with Set and only then switch them on, so their startup code sees the full
 * wiring. Time moves only through Engine.Step, Seconds and Engine.Tap, so each timing check is the
 * sum of the waits before it. State carried between steps lives in the save: a flag one object
 * writes is read back when the same id is reused or an object is enabled again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J41 to J47: the world's doors, levers, platforms and hazards, its music, gamepad rumble, the
    /// console kill-count activity and the developer menu, each driven as the player meets it.
    /// </summary>
    public class WorldJobsTests : WorldJobsKit
    {
        // ---- J41 ----

        private static Door BuildDoor(string name, Vector3 position, string receiverId, string flag, params PlayerItemBaseSO[] keys)
        {
            // The root carries the Door; its Sliding child is what the asserts read for the open
            // position, and Solid, 3 units to the side, holds the collider expected to be disabled
            // once the door is open.
            GameObject root = Obj(name, position);
            Transform sliding = Obj("Sliding", Vector3.zero, root.transform).transform;
            GameObject solid = Obj("Solid", new Vector3(3f, 0f, 0f), root.transform);
            Collider2D collider = Box<BoxCollider2D>(solid, new Vector2(0.5f, 2f), false);
            // Both spike children start active here; the reload case in the key-door test turns
            // SpikesLeft on explicitly and expects a door opened from the save to switch it off.
            GameObject spikesLeft = Obj("SpikesLeft", Vector3.zero, root.transform);
            GameObject spikesRight = Obj("SpikesRight", Vector3.zero, root.transform);
            PlayerTrigger trigger = UseTrigger(root.transform, Vector3.zero);
            // A null receiverId gives a door opened only through its own use trigger; an id adds a
            // TriggerReceiver so a lever or other trigger can open it, as the gate does.
            TriggerReceiver receiver = receiverId != null ? Receiver(root.transform, receiverId) : null;
            // BuildDoor never activates the door: callers add any further fields first (the vault
            // adds _useFailedText) and call SetActive(true) themselves, so startup reads every
            // field and the save flag passed in.
            return Set(root.AddComponent<Door>(),
                "_trigger", trigger, "_triggerReceiver", receiver, "_requiredKeys", keys, "_globalFlagUsed", flag,
                "_collider", collider, "_doorSliding", sliding, "_spikesLeft", spikesLeft, "_spikesRight", spikesRight,
                "_openSpeed", 2f);
        }

        private static LeverSimple BuildLever(Vector3 position, string flag, params TriggerReceiver[] receivers)
        {
            // The lever has two ways in: a player use trigger for presses of "e", and a breakable
            // hit box so an attack from Hit can also pull it.
            GameObject root = Obj("Lever", position);
            Transform handle = Obj("Handle", Vector3.zero, root.transform).transform;
            GameObject hitBoxGo = Obj("HitBox", Vector3.zero, root.transform);
            Box<BoxCollider2D>(hitBoxGo, new Vector2(1f, 1f), true);
            DamageReceiver hitBox = Breakable(hitBoxGo);
            // AllAvailable makes a pull succeed only when its receivers accept triggers, which the
            // J41 gate exercises; the lift test switches this to AnyAvailable. The pull curve runs
            // from -30 to 30 over 0.5 s, the fail curve only from -30 to -20 over 0.3 s.
            return Set(root.AddComponent<LeverSimple>(),
                "_useFlag", flag, "_triggerReceivers", receivers, "_checkReceiversAvailable", LeverSimple.EReceiverCheckType.AllAvailable,
                "_playerTrigger", UseTrigger(root.transform, Vector3.zero), "_leverTransform", handle, "_damageReceiver", hitBox,
                "_leverPullingAnimation", AnimationCurve.Linear(0f, -30f, 1f, 30f), "_activationTimestamp", 0.5f, "_pullAnimationDuration", 0.5f,
                "_leverFailAnimation", AnimationCurve.Linear(0f, -30f, 1f, -20f), "_failAnimationDuration", 0.3f,
                "_soundSuccess", "Lever_Pull", "_soundFail", "Lever_Stuck");
        }

        /// <summary>
        /// The door, the lever with its gate and the flesh wall stand 20 units apart along x, so
        /// the player, moved between them, is at one of them at a time.
        /// </summary>
        [Fact]
        public void J41_UseOpensDoorLeverOpensGateUpgradeOpensFleshWall()
        {
            PlayerController player = EnterWorld();
            // Every object here is placed 0.8 above a player position and MovePlayer later
            // subtracts the same 0.8, so the player keeps the same offset to each trigger as at
            // the first door.
            Vector3 here = player.transform.position + new Vector3(0f, 0.8f, 0f);

            // A door beside the player: use slides it open, clears the way and keeps it in the save.
            Door door = BuildDoor("Door", here, null, "door_hall");
            door.gameObject.SetActive(true);
            // A few frames let the door's startup and trigger contacts settle before the first
            // press.
            Engine.Step(3);
            Assert.False(door.IsDoorOpen);
            Engine.Tap("e");
            // A second covers the slide at _openSpeed 2; the asserts then read the sliding part's
            // resting local position, the disabled solid collider and the flag written to the
            // save.
            Seconds(1f);
            Assert.True(door.IsDoorOpen);
            Assert.Equal(new Vector3(0f, 0.64f, 0f), door.transform.Find("Sliding").localPosition);
            Assert.False(door.transform.Find("Solid").GetComponent<Collider2D>().enabled);
            Assert.True(Flag("door_hall"));

            // A lever elsewhere opens a gate through its receiver, once; a second pull fails. A
            // pull while the gate does not accept fails and leaves the lever free to pull again.
            Vector3 leverPlace = here + new Vector3(20f, 0f, 0f);
            Door gate = BuildDoor("Gate", leverPlace + new Vector3(6f, 0f, 0f), "gate_1", "gate_1");
            TriggerReceiver gateReceiver = gate.GetComponentInChildren<TriggerReceiver>(true);
            LeverSimple lever = BuildLever(leverPlace, "lever_1", gateReceiver);
            gate.gameObject.SetActive(true);
            lever.gameObject.SetActive(true);
            MovePlayer(player, leverPlace - new Vector3(0f, 0.8f, 0f));
            // With the gate refusing triggers, the AllAvailable lever's pull fails: the gate stays
            // shut and no lever flag is written.
            gateReceiver.SetAcceptingTriggers(false);
            Engine.Tap("e");
            Seconds(1.5f);
            Assert.False(gate.IsDoorOpen);
            // Flag returns null for a flag never written, so Null here means the failed pull left
            // nothing in the save, while True below means it was set.
            Assert.Null(Flag("lever_1"));
            gateReceiver.SetAcceptingTriggers(true);
            // Accepting again, the same lever pulls; 1.5 s covers the 0.5 s pull animation and the
            // gate's slide.
            Engine.Tap("e");
            Seconds(1.5f);
            Assert.True(gate.IsDoorOpen);
            Assert.True(Flag("lever_1"));
            // A third press finds the lever already used, so the gate simply stays open.
            Engine.Tap("e");
            Seconds(1.5f);
            Assert.True(gate.IsDoorOpen);

            // A flesh wall opens only once the upgrade is had; its open animation ends it for good.
            Vector3 wallPlace = here + new Vector3(40f, 0f, 0f);
            GameObject wall = Obj("FleshWall", wallPlace);
            SpriteRenderer renderer = wall.AddComponent<SpriteRenderer>();
            // Two spritesheet controllers share the wall: the looping idle one starts enabled, the
            // open one is disabled until the wall opens, and its two frames at 0.1 s give a 0.2 s
            // animation that the later 0.5 s wait outlasts.
            SpritesheetController idle = Set(wall.AddComponent<SpritesheetController>(), "_spriteArray", new[] { Blank("idle0"), Blank("idle1") }, "_loop", true);
            SpritesheetController open = Set(wall.AddComponent<SpritesheetController>(), "_spriteArray", new[] { Blank("open0"), Blank("open1") }, "_interval", 0.1f);
            open.enabled = false;
            Collider2D wallSolid = Box<BoxCollider2D>(Obj("Solid", new Vector3(3f, 0f, 0f), wall.transform), new Vector2(0.5f, 2f), false);
            PlayerTrigger wallUse = UseTrigger(wall.transform, Vector3.zero);
            GameObject hint = Obj("Hint", Vector3.zero, wall.transform);
            hint.SetActive(false);
            // A separate open sprite lets the test check by reference that the renderer ends on
            // it.
            Sprite openSprite = Blank("open");
            FleshWall fleshWall = Set(wall.AddComponent<FleshWall>(), "_spriteRenderer", renderer, "_spritesheetControllerIdle", idle,
                "_spritesheetControllerOpen", open, "_spriteOpen", openSprite, "_physicsCollider", wallSolid, "_playerTrigger", wallUse,
                "_useFlag", "fleshwall_1", "_hintInteractable", hint.AddComponent<HintInteractable>(), "_soundLoopID", "FleshWall_Loop", "_soundOpenID", "FleshWall_Open");
            wall.SetActive(true);
            MovePlayer(player, wallPlace - new Vector3(0f, 0.8f, 0f));
            // Before the ability is unlocked the wall's use trigger is off, so standing at it does
            // nothing.
            Assert.False(wallUse.gameObject.activeSelf);

            // Unlocking through the active save's player data turns the trigger on at once, with
            // no frame step, as the next assert shows.
            SaveSystem.SavesHandler.ActiveSave.PlayerData.UnlockAbilityFleshWall();
            Assert.True(wallUse.gameObject.activeSelf);
            Engine.Step(3);
            Engine.Tap("e");
            Seconds(0.5f);
            Assert.True(Flag("fleshwall_1"));
            Assert.Same(openSprite, renderer.sprite);
            // Unity's overloaded == reports destroyed objects as null, so these checks use it
            // rather than Assert.Null, which would see a live reference: the solid collider and
            // the wall component are both gone after the open animation.
            Assert.True(wallSolid == null);
            Assert.True(fleshWall == null);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J41_KeyDoorRefusesWithoutKeyOpensForGoodWithItAndLoadsOpenFromSave()
        {
            PlayerController player = EnterWorld();
            // A story item made at run time serves as the key; passing it to BuildDoor puts it in
            // _requiredKeys.
            PlayerItemBaseSO key = ScriptableObject.CreateInstance<PlayerItemBaseSO>();
            key.name = "VaultKey";
            key.Category = PlayerItemBaseSO.EPlayerItemCategory.StoryItem;
            Door vault = BuildDoor("Vault", player.transform.position + new Vector3(0f, 0.8f, 0f), null, "door_vault", key);
            TMPro.TextMeshPro failText = Obj("FailText", Vector3.zero, vault.transform).AddComponent<TMPro.TextMeshPro>();
            failText.gameObject.SetActive(false);
            // The fail text is set before the door is switched on, since BuildDoor does not wire
            // it.
            Engine.SetField(vault, "_useFailedText", failText);
            vault.gameObject.SetActive(true);
            Engine.Step(3);

            // Without the key the door stays shut and says so for a moment.
            Engine.Tap("e");
            // Two frames are enough for the refusal to show the fail text; within 1.2 s it is
            // hidden again.
            Engine.Step(2);
            Assert.False(vault.IsDoorOpen);
            Assert.True(failText.gameObject.activeSelf);
            Seconds(1.2f);
            Assert.False(failText.gameObject.activeSelf);

            // With it the door opens and its use trigger goes: it cannot be closed again.
            PlayerInventory.AddItemToInventory(key);
            Engine.Tap("e");
            Seconds(1f);
            Assert.True(vault.IsDoorOpen);
            PlayerTrigger use = vault.GetComponentInChildren<PlayerTrigger>(true);
            // With its use trigger child inactive, no later press can reach the door.
            Assert.False(use.gameObject.activeSelf);

            // The same door in a scene loaded later starts open at once, its spikes down.
            Door again = BuildDoor("VaultReloaded", player.transform.position + new Vector3(10f, 0.8f, 0f), null, "door_vault", key);
            // SpikesLeft is forced on first, so the later assert shows the door turning it off
            // when it loads open.
            again.transform.Find("SpikesLeft").gameObject.SetActive(true);
            again.gameObject.SetActive(true);
            Assert.True(again.IsDoorOpen);
            Assert.Equal(new Vector3(0f, 0.64f, 0f), again.transform.Find("Sliding").localPosition);
            Assert.False(again.transform.Find("Solid").GetComponent<Collider2D>().enabled);
            Assert.False(again.transform.Find("SpikesLeft").gameObject.activeSelf);
            Assert.Empty(Errors);
        }

        // ---- J42 ----

        /// <summary>A hit box that attacks of the first unit layer reach, with no effects of its own.</summary>
        private static DamageReceiver Breakable(GameObject go)
        {
            // Empty effect and blood arrays with no damage text keep a hit from spawning anything,
            // so only the owning component reacts.
            DamageReceiver receiver = Set(go.AddComponent<DamageReceiver>(), "_onHitEffects", new Transform[0],
                "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0], "_showDamageText", false);
            // This is also Hit's default layer, so a plain Hit reaches every receiver made by
            // Breakable.
            receiver.MaskDamageType = (EDamageReceiverLayer)1;
            return receiver;
        }

        /// <summary>An attack's damaging trigger switched on at a place for a few frames, facing left or right.</summary>
        private static void Hit(Vector3 position, bool facingLeft, EDamageReceiverLayer layer = (EDamageReceiverLayer)1)
        {
            GameObject hit = Obj("Hit", position);
            // A negative x scale mirrors the attack to face left; the lever test relies on this to
            // strike from one side or the other.
            hit.transform.localScale = new Vector3(facingLeft ? -1f : 1f, 1f, 1f);
            // The kinematic body puts a Rigidbody2D on the attack, which Unity's 2D physics needs
            // on one side of a contact for trigger events with the bodiless boxes built here.
            hit.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Box<BoxCollider2D>(hit, new Vector2(1f, 1f), true);
            DamagingTrigger trigger = hit.AddComponent<DamagingTrigger>();
            trigger.MaskDamageType = layer;
            Set(trigger, "_properties", new DamageTriggerProperties { Damage = 5 });
            hit.SetActive(true);
            // Three steps keep the attack alive long enough for contacts to register; Destroy only
            // takes effect at the end of the frame, so one more step clears it before the caller
            // checks results.
            Engine.Step(3);
            Object.Destroy(hit);
            Engine.Step();
        }


        private static AnimationCurve Flat(float value)
        {
            // Equal keys at times 0 and 100 make a constant curve over that span, used for speed
            // curves and sound maps that should not vary.
            return AnimationCurve.Linear(0f, value, 100f, value);
        }

        private static SpritesheetController Sheet(Transform parent, string name)
        {
            GameObject go = Obj(name, Vector3.zero, parent);
            // The sheet's object starts inactive so it only animates once its owner switches it
            // on; each sheet has two blank frames 0.1 s apart.
            go.SetActive(false);
            go.AddComponent<SpriteRenderer>();
            return Set(go.AddComponent<SpritesheetController>(), "_spriteArray", new[] { Blank(name + "0"), Blank(name + "1") }, "_interval", 0.1f);
        }

        private static Stalactite BuildStalactite(Vector3 place, string receiverId, bool resetOnFall)
        {
            GameObject go = Obj("Stalactite", place);
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            // The body is not simulated while the stalactite hangs; the fall test expects it to
            // stay exactly in place through its shake.
            body.simulated = false;
            Box<BoxCollider2D>(go, new Vector2(0.4f, 1f), false);
            SimpleShaker shaker = Obj("Sprite", Vector3.zero, go.transform).AddComponent<SimpleShaker>();
            // The shaker and damager start off; triggering the receiver is expected to switch both
            // on.
            shaker.enabled = false;
            GameObject damager = Obj("Damager", Vector3.zero, go.transform);
            damager.SetActive(false);
            // The receiver id is how TriggerReceiver.GetTrigger finds this stalactite; resetOnFall
            // false has it destroyed after landing, true returns it to its place.
            Stalactite stalactite = Set(go.AddComponent<Stalactite>(), "_triggerReceiver", Receiver(go.transform, receiverId),
                "_damager", damager.AddComponent<DamagingTrigger>(), "_rigidbody", body, "_shaker", shaker, "_resetOnFall", resetOnFall,
                "_fxOnImpact", Engine.CreatePrefab("ImpactFx"), "_detachSoundID", "Stalactite_Detach", "_impactSoundID", "Stalactite_Impact");
            // Unlike BuildDoor, this builder switches the stalactite on itself, after all its
            // fields are set.
            go.SetActive(true);
            return stalactite;
        }

        [Fact]
        public void J42_PlatformsMoveAndVanishSpikesRiseStalactiteFallsDestructibleBreaks()
        {
            PlayerController player = EnterWorld();
            Vector3 start = player.transform.position;

            // A moving platform rides from its first waypoint to the next after its wait, with its loop sound.
            GameObject moving = Obj("MovingPlatform", start + new Vector3(-30f, 0f, 0f));
            GameObject platformBody = Obj("Body", Vector3.zero, moving.transform);
            Rigidbody2D platformRb = platformBody.AddComponent<Rigidbody2D>();
            platformRb.bodyType = RigidbodyType2D.Kinematic;
            Box<BoxCollider2D>(platformBody, new Vector2(2f, 0.4f), false);
            Transform[] waypoints = { Obj("Wp0", Vector3.zero, moving.transform).transform, Obj("Wp1", new Vector3(4f, 0f, 0f), moving.transform).transform };
            // Automatic mode runs between the waypoints on its own; constant curves of 1 and a max
            // speed of 2 make the travel time plain: 4 units take 2 s.
            Set(moving.AddComponent<MovingPlatform>(), "_movingType", MovingPlatform.EMovingType.Automatic, "_rb", platformRb, "_waypoints", waypoints,
                "_waitAtWaypointDuration", 0.5f, "_maxSpeed", 2f, "_accelerationCurve", Flat(1f), "_deccelerationCurve", Flat(1f),
                "_ledgesToCheck", new TilePlayerInteraction[0], "_soundLoop", "Platform_Loop", "_soundLoopSpeedToPitch", Flat(1f), "_soundLoopSpeedToVolume", Flat(1f));
            // The platform's loop sound item is set to loop its subitem, so it is still playing
            // after a second.
            AudioController.GetAudioItem("Platform_Loop").Loop = ClockStone.AudioItem.LoopMode.LoopSubitem;
            moving.SetActive(true);
            Seconds(1f);
            Assert.True(Playing("Platform_Loop"));
            // At one second the platform is mid-way, at least 0.2 units clear of both waypoints.
            Assert.InRange(platformRb.position.x, waypoints[0].position.x + 0.2f, waypoints[1].position.x - 0.2f);
            // Two seconds for the four units, then it waits half a second before heading back.
            Seconds(1.25f);
            Assert.True(Vector2.Distance(platformRb.position, waypoints[1].position) < 0.01f, "platform at " + platformRb.position);

            // A timed platform under the player crumbles after its delay and comes back after its respawn time.
            GameObject timed = Obj("PlatformTimed", start + new Vector3(30f, -0.1f, 0f));
            GameObject solid = Obj("Solid", Vector3.zero, timed.transform);
            Box<BoxCollider2D>(solid, new Vector2(2f, 0.4f), false);
            // The step indicator on the solid box is how the platform learns the player stands on
            // it.
            SteppedOnIndicator stepped = solid.AddComponent<SteppedOnIndicator>();
            GameObject particles = Obj("Particles", Vector3.zero, timed.transform);
            particles.AddComponent<ParticleSystem>();
            particles.SetActive(false);
            SpritesheetController disappear = Sheet(timed.transform, "Disappear");
            Set(timed.AddComponent<PlatformTimed>(), "_destroyTime", 0.5f, "_respawnTime", 1.5f, "_stepIndicator", stepped, "_objectsToDisable", new[] { solid },
                "_particlesToEnableWhileWaiting", particles.GetComponent<ParticleSystem>(), "_appearBody", Sheet(timed.transform, "Appear"),
                "_appearFX", Sheet(timed.transform, "AppearFx"), "_disappearBody", disappear);
            timed.SetActive(true);
            // Landing on the platform starts its wait, during which the particles show.
            MovePlayer(player, start + new Vector3(30f, 0f, 0f));
            Assert.True(particles.activeSelf);
            // 0.6 s passes the 0.5 s destroy time: the solid is off and the disappear sheet runs.
            Seconds(0.6f);
            Assert.False(solid.activeSelf);
            Assert.True(disappear.gameObject.activeSelf);
            // 0.6 + 1.6 = 2.2 s passes the 0.5 s destroy time plus the 1.5 s respawn, so the solid
            // is back.
            Seconds(1.6f);
            Assert.True(solid.activeSelf);

            // Hidden spikes rise while the player stands in their area and sink after it leaves.
            GameObject spikes = Obj("SpikesHidden", start + new Vector3(60f, 0.8f, 0f));
            GameObject areaGo = Obj("Area", Vector3.zero, spikes.transform);
            Box<BoxCollider2D>(areaGo, new Vector2(2f, 2f), true);
            GameObject damager = Obj("Damager", Vector3.zero, spikes.transform);
            damager.SetActive(false);
            // Hidden sits 1 unit below Deployed, and the sprite starts at the hidden place.
            Transform hidden = Obj("Hidden", new Vector3(0f, -1f, 0f), spikes.transform).transform;
            Transform deployed = Obj("Deployed", Vector3.zero, spikes.transform).transform;
            SpriteRenderer spikeSprite = Obj("Sprite", new Vector3(0f, -1f, 0f), spikes.transform).AddComponent<SpriteRenderer>();
            Set(spikes.AddComponent<SpikesHidden>(), "_triggerUnit", areaGo.AddComponent<UnitTrigger>(), "_damager", damager, "_positionHidden", hidden,
                "_positionDeployed", deployed, "_spikeSprite", spikeSprite, "_deployDuration", 0.2f, "_hideDelay", 0.3f, "_hideDuration", 0.2f);
            spikes.SetActive(true);
            MovePlayer(player, start + new Vector3(60f, 0f, 0f));
            // 0.4 s outlasts the 0.2 s deploy: the damager is armed and the sprite is at the
            // deployed local zero.
            Seconds(0.4f);
            Assert.True(damager.activeSelf);
            Assert.Equal(Vector3.zero, spikeSprite.transform.localPosition);
            MovePlayer(player, start);
            // After leaving, the 0.3 s delay plus 0.2 s hide make 0.5 s, inside the 0.6 s wait.
            Seconds(0.6f);
            Assert.False(damager.activeSelf);
            Assert.Equal(hidden.localPosition, spikeSprite.transform.localPosition);

            // A stalactite shakes when its receiver is triggered, drops, and breaks on the ground.
            Vector3 stalactitePlace = start + new Vector3(-60f, 4f, 0f);
            // Ground 3 units below gives the falling stalactite something to land on.
            GameObject ground = Obj("Ground", stalactitePlace + new Vector3(0f, -3f, 0f));
            Box<BoxCollider2D>(ground, new Vector2(4f, 1f), false);
            ground.SetActive(true);
            Stalactite stalactite = BuildStalactite(stalactitePlace, "stalactite_1", false);
            GameObject stalactiteGo = stalactite.gameObject;
            SimpleShaker shaker = stalactiteGo.GetComponentInChildren<SimpleShaker>(true);
            GameObject stalactiteDamager = stalactiteGo.transform.Find("Damager").gameObject;
            // The receiver is triggered a frame after activation, fetched through the static
            // lookup by the id given to BuildStalactite.
            Engine.Step();
            TriggerReceiver.GetTrigger("stalactite_1").TriggerSimple();
            Assert.True(shaker.enabled);
            Assert.True(stalactiteDamager.activeSelf);
            Seconds(0.4f);
            // Still shaking at 0.4 s, the stalactite has not moved from where it hangs.
            Assert.Equal(stalactitePlace, stalactiteGo.transform.position);
            Seconds(2f);
            // Within the next 2 s it falls the 3 units, lands and, with resetOnFall false, is
            // destroyed.
            Assert.True(stalactiteGo == null);

            // A one-time destructible breaks on any hit and stays broken in the save.
            GameObject crate = Obj("Crate", start + new Vector3(90f, 0f, 0f));
            // The crate's receiver uses the shared layer, so the default Hit at the crate's place
            // breaks it and writes crate_1.
            DamageReceiver crateReceiver = Breakable(crate);
            Box<BoxCollider2D>(crate, new Vector2(1f, 1f), true);
            Set(crate.AddComponent<DestructableOneTime>(), "_damageReceiver", crateReceiver, "_useFlag", "crate_1", "_destroySoundID", "Crate_Break");
            crate.SetActive(true);
            Hit(start + new Vector3(90f, 0f, 0f), false);
            Assert.True(crate == null);
            Assert.True(Flag("crate_1"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void J42_HitCeilingDropsItsStalactitesOneByOneAndHitVaseBreaksIntoDebris()
        {
            EnterWorld();
            Vector3 place = new Vector3(-300f, 4f, 0f);
            GameObject ground = Obj("Ground", place + new Vector3(0f, -3f, 0f));
            Box<BoxCollider2D>(ground, new Vector2(10f, 1f), false);
            ground.SetActive(true);
            // Only the middle stalactite resets after its fall; the outer two break, which the
            // later asserts tell apart by index.
            List<Stalactite> stalactites = new List<Stalactite>
            {
                BuildStalactite(place + new Vector3(-1f, 0f, 0f), "drip_a", false),
                BuildStalactite(place, "drip_b", true),
                BuildStalactite(place + new Vector3(1f, 0f, 0f), "drip_c", false),
            };

            // The first hit on the cracked ceiling lights it and drops its stalactites, one each interval.
            GameObject ceiling = Obj("Ceiling", place + new Vector3(0f, 2f, 0f));
            Box<BoxCollider2D>(ceiling, new Vector2(1f, 1f), true);
            GameObject glow = Obj("Glow", Vector3.zero, ceiling.transform);
            glow.SetActive(false);
            // The trigger gets its own copy of the list, so the test's list keeps all three
            // entries at fixed indexes whatever the trigger does with its copy.
            Set(ceiling.AddComponent<StalactiteTrigger>(), "_triggerInterval", 0.25f, "_stalactites", new List<Stalactite>(stalactites),
                "_damageReceiver", Breakable(ceiling), "_glow", glow);
            ceiling.SetActive(true);
            // The glow lights at once, but no stalactite is busy yet, since the first drop waits
            // one interval.
            Hit(ceiling.transform.position, false);
            Assert.True(glow.activeSelf);
            Assert.DoesNotContain(stalactites, s => s.IsBusy);
            Seconds(0.3f);
            // At 0.3 s one 0.25 s interval has passed: exactly one stalactite is busy.
            Assert.Single(stalactites, s => s.IsBusy);
            Seconds(0.5f);
            // By 0.8 s the drops at 0.25, 0.5 and 0.75 s have all happened; any that already
            // landed and broke are destroyed, so busy and destroyed ones are counted together to
            // reach 3.
            Assert.Equal(3, stalactites.FindAll(s => s != null && s.IsBusy).Count + stalactites.FindAll(s => s == null).Count);
            // With all its stalactites dropped, the ceiling itself is expected to be destroyed.
            Assert.True(ceiling == null);

            // Those that break on landing are gone; the one that resets hangs where it was, ready again.
            Seconds(2.5f);
            // After another 2.5 s the two breaking stalactites are gone, while the resetting one
            // hangs idle at its first place.
            Assert.True(stalactites[0] == null && stalactites[2] == null);
            Assert.False(stalactites[1].IsBusy);
            Assert.Equal(place, stalactites[1].transform.position);

            // A vase breaks on any hit into its debris, beside it in the level.
            GameObject room = Obj("Room", place + new Vector3(20f, -2f, 0f));
            room.SetActive(true);
            GameObject vase = Obj("Vase", Vector3.zero, room.transform);
            // The room is already active, so the vase is kept off while its components are added;
            // AddComponent on an active object would run their startup before Set wires them.
            vase.SetActive(false);
            Box<BoxCollider2D>(vase, new Vector2(0.6f, 0.8f), true);
            Breakable(vase);
            Transform debris = Engine.CreatePrefab("VaseDebris").transform;
            Set(vase.AddComponent<DestructableVase>(), "_spawnOnDestroy", debris, "_destroySoundID", "Vase_Break");
            vase.SetActive(true);
            Hit(vase.transform.position, true);
            Assert.True(vase == null);
            // The debris clone is found as a child of the room by its clone name and must stand at
            // the room's position, which is also the vase's, its local position being zero.
            Transform pieces = room.transform.Find("VaseDebris(Clone)");
            Assert.NotNull(pieces);
            Assert.Equal(room.transform.position, pieces.position);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J42_CogwheelsCrushInTheirWindowAndPauseSmoothlyOnTriggerKeepingTheState()
        {
            EnterWorld();
            GameObject group = Obj("Cogwheels", new Vector3(-100f, 0f, 0f));
            GameObject wheelGo = Obj("Wheel", Vector3.zero, group.transform);
            Rigidbody2D wheelRb = wheelGo.AddComponent<Rigidbody2D>();
            wheelRb.bodyType = RigidbodyType2D.Kinematic;
            // At full speed the wheel turns at 90 per second; the windows below treat AngleClamped
            // as an angle that wraps at 360.
            Cogwheel wheel = Set(wheelGo.AddComponent<Cogwheel>(), "_rigidBody2D", wheelRb, "_rotationSpeed", 90f);
            GameObject crusher = Obj("Crusher", Vector3.zero, group.transform);
            crusher.SetActive(false);
            // Two windows: 80 to 100, and 350 to 10, whose start is above its end, so it crosses
            // 0.
            CogwheelGroup.CrushDamagers damagers = new CogwheelGroup.CrushDamagers
            {
                Damager = crusher, LinkedCogwheel = wheel, TargetStates = new[] { CogwheelGroup.ECogsState.Normal },
                AngleRangesActive = new[] { new Vector2(80f, 100f), new Vector2(350f, 10f) },
            };
            TriggerReceiver receiver = Receiver(group.transform, "cogs_1");
            CogwheelGroup cogs = Set(group.AddComponent<CogwheelGroup>(), "_cogwheels", new[] { wheel }, "_crushDamagers", new[] { damagers },
                "_triggerReceiver", receiver, "_speedChangeSpeed", 2f, "_triggerBehaviour", CogwheelGroup.ETriggerBehaviour.PauseResume, "_globalFlagUsed", "cogs_1");
            group.SetActive(true);

            // The crusher is out only while the wheel's angle is in one of its windows, the one across 0 too.
            bool seenIn = false;
            bool seenOut = false;
            bool seenWrapped = false;
            // 300 frames sample the rotation often enough to land in each region; a 5-unit margin
            // inside every window edge keeps frame timing from flipping a check, and angles in the
            // margins are not checked.
            for (int frame = 0; frame < 300; frame++)
            {
                Engine.Step();
                float angle = wheel.AngleClamped;
                if (angle > 85f && angle < 95f)
                {
                    Assert.True(crusher.activeSelf, "out at " + angle);
                    seenIn = true;
                }
                else if (angle > 120f && angle < 340f)
                {
                    Assert.False(crusher.activeSelf, "in at " + angle);
                    seenOut = true;
                }
                else if (angle > 355f || angle < 5f)
                {
                    Assert.True(crusher.activeSelf, "out at " + angle);
                    seenWrapped = true;
                }
            }
            // All three regions must have been sampled, or the loop proved nothing.
            Assert.True(seenIn && seenOut && seenWrapped);

            // A trigger slows the wheels to a stop, refusing triggers meanwhile, and saves the state.
            receiver.TriggerSimple();
            Engine.Step();
            Assert.False(receiver.IsAcceptingTriggers);
            Assert.InRange(wheel.SpeedMultiplier, 0.01f, 0.99f);
            Seconds(0.7f);
            Assert.Equal(0f, wheel.SpeedMultiplier);
            Assert.True(receiver.IsAcceptingTriggers);
            // The integer flag holds the state: 0 once stopped, 1 after resuming below.
            Assert.Equal(0, IntFlag("cogs_1"));
            float stoppedAt = wheel.AngleClamped;
            Seconds(0.5f);
            // Two decimal places: a stopped wheel must hold its angle through 0.5 s, and the
            // crusher stays in.
            Assert.Equal(stoppedAt, wheel.AngleClamped, 2);
            Assert.False(crusher.activeSelf);

            // Reloaded, the group starts stopped from the save; a trigger resumes it.
            group.SetActive(false);
            group.SetActive(true);
            Assert.Equal(0f, wheel.SpeedMultiplier);
            receiver.TriggerSimple();
            Seconds(0.7f);
            Assert.Equal(1f, wheel.SpeedMultiplier);
            Assert.Equal(1, IntFlag("cogs_1"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void J42_LeverHitFromItsSideMovesManualPlatformOneWaypointKeptInSave()
        {
            EnterWorld();
            Vector3 place = new Vector3(-200f, 0f, 0f);
            // The lift's two waypoints are 3 units apart vertically; at max speed 2 the leg takes
            // 1.5 s.
            GameObject moving = Obj("Lift", place + new Vector3(5f, 0f, 0f));
            GameObject body = Obj("Body", Vector3.zero, moving.transform);
            Rigidbody2D bodyRb = body.AddComponent<Rigidbody2D>();
            bodyRb.bodyType = RigidbodyType2D.Kinematic;
            Transform[] waypoints = { Obj("Bottom", Vector3.zero, moving.transform).transform, Obj("Top", new Vector3(0f, 3f, 0f), moving.transform).transform };
            TriggerReceiver liftReceiver = Receiver(moving.transform, "lift_1");
            // ManualWaypoint moves one waypoint per trigger of the lift's receiver, and the
            // reached waypoint is kept under lift_1.
            Set(moving.AddComponent<MovingPlatform>(), "_movingType", MovingPlatform.EMovingType.ManualWaypoint, "_rb", bodyRb, "_waypoints", waypoints,
                "_triggerReceiver", liftReceiver, "_maxSpeed", 2f, "_accelerationCurve", Flat(1f), "_deccelerationCurve", Flat(1f), "_globalFlagUsed", "lift_1",
                "_ledgesToCheck", new TilePlayerInteraction[0], "_soundCombined", "Lift_Loop", "_soundEnd", "Lift_End", "_soundLoopSpeedToPitch", Flat(1f));
            // The lever gets no flag and its only receiver is the lift's.
            LeverSimple lever = BuildLever(place, null, liftReceiver);
            // AnyAvailable replaces the builder's AllAvailable, set after building and before the
            // lever is switched on.
            Engine.SetField(lever, "_checkReceiversAvailable", LeverSimple.EReceiverCheckType.AnyAvailable);
            Looping("Lift_Loop");
            moving.SetActive(true);
            lever.gameObject.SetActive(true);
            Engine.Step();

            // A hit from the side the lever leans to does nothing; from the other side it pulls it.
            Hit(place, false);
            Seconds(0.6f);
            Assert.Equal((Vector2)waypoints[0].position, bodyRb.position);
            // Facing left pulls: the success sound plays at once, and 0.6 s later the lift is
            // moving, its receiver closed and its flag already 1.
            Hit(place, true);
            Assert.NotNull(Sound("Lever_Pull"));
            Seconds(0.6f);
            Assert.False(liftReceiver.IsAcceptingTriggers);
            Assert.Equal(1, IntFlag("lift_1"));

            // While the lift moves the lever finds no free receiver and only fails.
            Hit(place, true);
            Assert.NotNull(Sound("Lever_Stuck"));
            // 0.6 + 1.2 = 1.8 s after the pull covers the 1.5 s leg: the receiver reopens, the end
            // sound plays and the loop sound has stopped.
            Seconds(1.2f);
            Assert.True(Vector2.Distance(bodyRb.position, waypoints[1].position) < 0.01f, "lift at " + bodyRb.position);
            Assert.True(liftReceiver.IsAcceptingTriggers);
            Assert.NotNull(Sound("Lift_End"));
            Assert.Null(Sound("Lift_Loop"));

            // Loaded again, the lift stands at the waypoint it went to.
            moving.SetActive(false);
            moving.SetActive(true);
            Assert.Equal((Vector2)waypoints[1].position, bodyRb.position);
            Assert.Empty(Errors);
        }

        // ---- J43 ----

        private static LayerVolumeChangeSettings Layer()
        {
            // Each layer uses the same timings: 0.5 s wait and 0.5 s rise to fade in, 1 s wait and
            // 1 s fall to fade out.
            return new LayerVolumeChangeSettings { DelayBeforeFadeIn = 0.5f, DelayBeforeFadeOut = 1f, FadeInDuration = 0.5f, FadeOutDuration = 1f };
        }

        [Fact]
        public void J43_AreaMusicFollowsPlayerLoopsFollowListenerLayersFadeIn()
        {
            PlayerController player = EnterWorld();
            Vector3 start = player.transform.position;
            Looping("Music_Caves", "Amb_Caves", "Amb_Waterfall");

            // A loop sound plays while the camera's listener is in its range and stops once it is out.
            Transform listener = CameraController.Instance.AudioListener.transform;
            // The waterfall is placed from the camera's audio listener, not the player: 2 units is
            // inside its _distanceFromListener of 6, and 20 is outside.
            GameObject waterfall = Obj("Waterfall", listener.position + new Vector3(2f, 0f, 0f));
            Set(waterfall.AddComponent<SoundPlayLoop>(), "_soundID", "Amb_Waterfall", "_distanceFromListener", 6f);
            waterfall.SetActive(true);
            Seconds(1f);
            // On failure the message lists the logged errors.
            Assert.True(Playing("Amb_Waterfall"), string.Join("\n", Errors));
            waterfall.transform.position = listener.position + new Vector3(20f, 0f, 0f);
            Seconds(1f);
            Assert.False(Playing("Amb_Waterfall"));

            // Entering a music area plays its music and ambience; leaving stops both.
            GameObject area = Obj("MusicArea", start + new Vector3(30f, 0.8f, 0f));
            // The area's own player trigger decides presence, so moving the player in and out is
            // enough, with no key press.
            Set(area.AddComponent<MusicPlayArea>(), "_soundID", "Music_Caves", "_ambienceSoundID", "Amb_Caves", "_playerTrigger", UseTrigger(area.transform, Vector3.zero));
            area.SetActive(true);
            MovePlayer(player, start + new Vector3(30f, 0f, 0f));
            Assert.True(Playing("Music_Caves"));
            Assert.True(Playing("Amb_Caves"));
            MovePlayer(player, start);
            Assert.False(Playing("Music_Caves"));
            Assert.False(Playing("Amb_Caves"));

            // Birds call now and then around the listener while the player is in their area.
            GameObject birds = Obj("Birds", start + new Vector3(60f, 0.8f, 0f));
            // Delays between calls are drawn from 0.2 to 0.3 s, so a call has started within 0.4
            // s.
            Set(birds.AddComponent<SoundPlayAmbDistance>(), "_soundIDs", new[] { "Amb_Bird1", "Amb_Bird2" }, "_randomDelay", new Vector2(0.2f, 0.3f),
                "_playerTrigger", UseTrigger(birds.transform, Vector3.zero));
            birds.SetActive(true);
            MovePlayer(player, start + new Vector3(60f, 0f, 0f));
            Seconds(0.4f);
            ClockStone.AudioObject bird = Sound("Amb_Bird1") ?? Sound("Amb_Bird2");
            Assert.NotNull(bird);
            // The call is parented to the listener rather than to the birds' object.
            Assert.Same(listener, bird.transform.parent);
            MovePlayer(player, start);
            Seconds(1.5f);
            Assert.Null(Sound("Amb_Bird1") ?? Sound("Amb_Bird2"));

            // An animation event plays a sound where the player is.
            player.gameObject.SendMessage("PlaySoundThisTransform", "Player_Footstep");
            Assert.Same(player.transform, Sound("Player_Footstep").transform.parent);

            // The castle's layered music starts every layer and fades the peaceful one in.
            GameObject music = Obj("CastleMusic", start);
            // All three sources start silent, so any volume seen later comes from the controller.
            AudioSource[] sources = { music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>() };
            foreach (AudioSource source in sources)
            {
                source.volume = 0f;
            }
            Set(music.AddComponent<LayeredMusicController>(), "_audioSources", sources, "_layerSettings", new[]
            {
                Layer(), Layer(), Layer(),
            });
            music.SetActive(true);
            // Partway at 0.25 s and full by 0.75 s is the first layer's timing; the second source
            // is expected to stay silent.
            Seconds(0.25f);
            Assert.InRange(sources[0].volume, 0.1f, 0.9f);
            Seconds(0.5f);
            Assert.Equal(1f, sources[0].volume);
            Assert.Equal(0f, sources[1].volume);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J43_MenuSliderPlaysItsUiSoundThroughTheAudioControllerKeptFromTheStart()
        {
            // Options: master volume one step down; the slider's sound plays from the UI sound table.
            StartInMainMenu("down", "enter", "left");
            Assert.Equal("MainMenu", ActiveScene);
            Assert.True(SingletonMonoBehaviour<AudioController>.DoesInstanceExist());
            Assert.True(Playing("UI_CategorySwitch"));
        }

        [Fact]
        public void J43_BossMusicMovesBySectionsAndLayeredMusicFadesLayersOnCall()
        {
            // No world is entered here: the music components are built and driven directly.
            Looping("Boss_Loop1", "Boss_Loop2", "Boss_Drums", "Boss_End", "Cave_Base", "Cave_Flutes");

            // An arena starts its music, moves to the next section, adds a layer, then ends.
            GameObject arena = Obj("ArenaMusic", Vector3.zero);
            // The first transition carries a sting, a next loop delayed 0.5 s, a 0.3 s fadeout of
            // the previous loop and the drums as an extra layer; the second has no sting and leads
            // to Boss_End.
            MusicPlayHorizontal music = Set(arena.AddComponent<MusicPlayHorizontal>(), "_firstLayerID", "Boss_Loop1", "_additionalLayersFadeTime", 0.5f, "_transitions", new[]
            {
                new MusicPlayHorizontal.TransitionProperties
                {
                    TransitionID = "Boss_Sting", NextLoopID = "Boss_Loop2", NextLoopStartDelayTime = 0.5f, PreviousLoopFadeoutDuration = 0.3f,
                    AdditionalLayers = new[] { "Boss_Drums" },
                },
                new MusicPlayHorizontal.TransitionProperties { NextLoopID = "Boss_End", PreviousLoopFadeoutDuration = 0.3f, AdditionalLayers = new string[0] },
            });
            arena.SetActive(true);
            music.StartMusic();
            Assert.NotNull(Sound("Boss_Loop1"));
            music.TransitionToNext();
            // One step later the sting plays while the next loop still waits out its 0.5 s delay.
            Engine.Step();
            Assert.NotNull(Sound("Boss_Sting"));
            Assert.Null(Sound("Boss_Loop2"));
            // By 0.6 s the old loop's 0.3 s fade is done and the next loop has started, with the
            // drums playing at volume 0.
            Seconds(0.6f);
            Assert.Null(Sound("Boss_Loop1"));
            Assert.NotNull(Sound("Boss_Loop2"));
            ClockStone.AudioObject drums = Sound("Boss_Drums");
            Assert.Equal(0f, drums.primaryAudioSource.volume);
            // The drums rise over the 0.5 s _additionalLayersFadeTime, checked to three places
            // after 0.6 s.
            music.ApplyAdditionalLayer();
            Seconds(0.6f);
            Assert.Equal(1f, drums.primaryAudioSource.volume, 3);
            // Ending fades out the loop and its layer and starts the end piece within 0.6 s.
            music.EndMusic();
            Seconds(0.6f);
            Assert.Null(Sound("Boss_Loop2"));
            Assert.Null(Sound("Boss_Drums"));
            Assert.NotNull(Sound("Boss_End"));

            // Layered music starts every layer in step, only the default ones heard; a call fades one in or out.
            GameObject cave = Obj("CaveMusic", Vector3.zero);
            // Index 0 is the only default layer; fade times come from the arrays at the same
            // index: 0.2 s for the base, 0.4 s for the flutes.
            MusicPlayLayered layered = Set(cave.AddComponent<MusicPlayLayered>(), "_layers", new[] { "Cave_Base", "Cave_Flutes" },
                "_fadeInTime", new[] { 0.2f, 0.4f }, "_fadeOutTime", new[] { 0.2f, 0.4f }, "_layersDefaultToStart", new[] { 0 });
            cave.SetActive(true);
            // Right on activation the base is at full and the flutes play at 0.
            Assert.Equal(1f, Sound("Cave_Base").primaryAudioSource.volume);
            ClockStone.AudioObject flutes = Sound("Cave_Flutes");
            Assert.Equal(0f, flutes.primaryAudioSource.volume);
            // EnableLayer and DisableLayer take the layer index through SendMessage; 0.5 s covers
            // the flutes' 0.4 s fades.
            cave.SendMessage("EnableLayer", 1);
            Seconds(0.5f);
            Assert.Equal(1f, flutes.primaryAudioSource.volume, 3);
            cave.SendMessage("DisableLayer", 1);
            Seconds(0.5f);
            // A disabled layer keeps playing at volume 0, so it stays in step with the others for
            // a later fade in.
            Assert.True(flutes.IsPlaying());
            Assert.Equal(0f, flutes.primaryAudioSource.volume, 3);
            Assert.Empty(Errors);
        }

        // ---- J45 ----

        /// <summary>An Xbox pad whose rumble the test reads back, as a device test would.</summary>
        public class RumblePad : UnityEngine.InputSystem.XInput.XInputController
        {
            /// <summary>
            /// Low and High hold the last speeds sent to the motors, for the asserts to read.
            /// </summary>
            public float Low;
            public float High;

            public override void SetMotorSpeeds(float lowFrequency, float highFrequency)
            {
                // The base call still runs, so the device gets the command as usual before the
                // values are recorded.
                base.SetMotorSpeeds(lowFrequency, highFrequency);
                Low = lowFrequency;
                High = highFrequency;
            }
        }

        [Fact]
        public void J45_AnimationEventAndHurtRumblePadByCurveAndStrengthThenStop()
        {
            PlayerController player = EnterWorld();
            RumblePad pad = InputSystem.AddDevice<RumblePad>();
            // Two curves replace the asset's predefined list, and RunVibration's argument picks
            // one by index: curve 0's left motor falls linearly from 1 to 0 with its right flat at
            // 0.2; curve 1 is flat 0.8 on the left and mirrored.
            Engine.SetField(AssetDatabaseSO.Instance.GamepadVibrations, "_vibrationsPredefined", new List<GamepadVibrationSO.VibrationCurve>
            {
                new GamepadVibrationSO.VibrationCurve { Duration = 0.5f, CurveL = AnimationCurve.Linear(0f, 1f, 1f, 0f), CurveR = Flat(0.2f) },
                new GamepadVibrationSO.VibrationCurve { Duration = 0.5f, CurveL = Flat(0.8f), Mirrored = true },
            });
            GameObject slam = Obj("SlamAnimation", Vector3.zero);
            slam.AddComponent<VibrationsPlayer>();
            slam.SetActive(true);

            // A keyboard player's pad stays still; once the player uses the pad, it rumbles.
            slam.SendMessage("RunVibration", 0);
            Engine.Step();
            Assert.Equal(0f, pad.Low);
            // A stick tap makes the pad the active device for the rumbles that follow.
            Engine.Tap("gamepad/rightstick/right");
            Engine.Step(2);

            // The options' strength scales the rumble; the right motor follows its own curve.
            GamepadVibrationController.Instance.Strength = 0.5f;
            slam.SendMessage("RunVibration", 0);
            Engine.Step();
            Assert.InRange(pad.Low, 0.45f, 0.5f);
            Assert.Equal(0.1f, pad.High, 3);
            // Half way through the 0.5 s curve the left is near 0.5 × 0.5 = 0.25, inside 0.1 to
            // 0.4.
            Seconds(0.25f);
            Assert.InRange(pad.Low, 0.1f, 0.4f);

            // Two rumbles at once add up, capped at full before the strength.
            slam.SendMessage("RunVibration", 1);
            Engine.Step();
            Assert.Equal(0.5f, pad.Low, 3);
            Assert.Equal(0.5f, pad.High, 3);
            // 0.6 s later both 0.5 s curves are over and both motors are at 0.
            Seconds(0.6f);
            Assert.Equal(0f, pad.Low);
            Assert.Equal(0f, pad.High);

            // A hit on the player kicks the pad with the hurt rumble.
            GamepadVibrationController.Instance.Strength = 1f;
            DamageReceiverPlayer hurtBox = player.GetComponentInChildren<DamageReceiverPlayer>();
            float health = player.HealthEntity.CurrentHP;
            // Hitting with the hurt box's own mask layer makes the player's receiver take the hit.
            Hit(hurtBox.transform.position, false, hurtBox.MaskDamageType);
            Assert.True(player.HealthEntity.CurrentHP < health);
            // The hurt rumble drives both motors equally and is over within 0.4 s.
            Assert.True(pad.Low > 0f && pad.Low == pad.High);
            Seconds(0.4f);
            Assert.Equal(0f, pad.Low);

            // Locking the player's controls (a menu opening) cuts a running rumble.
            slam.SendMessage("RunVibration", 1);
            Engine.Step();
            Assert.True(pad.Low > 0f);
            // Locking controls is expected to stop the pad within two frames.
            PlayerInputFacade.Instance.RetainLockControls();
            Engine.Step(2);
            Assert.Equal(0f, pad.Low);
            Assert.Empty(Errors);
        }

        // ---- J46 ----

        /// <summary>A level's enemy, the nth, spawned beside the player and struck down.</summary>
        private static void Kill(PlayerController player, int n)
        {
            // Each n places the enemy 3 units further out: n = 0 at 6 units right of the player, n
            // = 4 at 18, so enemies from different calls do not overlap.
            Vector2 at = (Vector2)player.transform.position + new Vector2(6f + 3f * n, 0f);
            CombatKit.Spawner(CombatKit.EnemyPrefab("Ghoul", 10), at, "ghoul_" + n);
            Engine.Step(2);
            // A 50-damage hitbox on the enemy layer against a 10 HP ghoul kills it in one swing.
            CombatKit.Swing(CombatKit.Hitbox(at, CombatKit.EnemyLayer, new DamageTriggerProperties { Damage = 50 }));
        }

        [Fact]
        public void J46_ActivityCountsKillsOnTheHudAndEndsOnTargetOrSavePoint()
        {
            PlayerController player = EnterWorld();
            PlayStationActivityManager activity = PlayStationActivityManager.Instance;
            // A target of 3 keeps the run short; the label reads kills over target.
            Engine.SetField(activity, "_targetKillCount", 3);
            bool? result = null;
            // result stays null until the activity stops: true on reaching the target, false when
            // it ends another way.
            activity.OnStop += success => result = success;

            // The console starts the activity while the game runs: the HUD counter shows.
            PlayStationActivityManager.RunActivityFromAnywhere();
            Engine.Step();
            // The panel is found by type in the scene, and its text child is the counter.
            MoonscarsUI.PS4ActivityPanel panel = Object.FindObjectOfType<MoonscarsUI.PS4ActivityPanel>();
            Assert.NotNull(panel);
            TMPro.TextMeshProUGUI label = panel.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            Assert.Equal("0/3", label.text);

            // Each hostile death counts (UnitController reports it); the third ends it as a success.
            Kill(player, 0);
            Kill(player, 1);
            // Kills show on the following step, hence a step before reading 2/3.
            Engine.Step();
            Assert.Equal("2/3", label.text);
            Assert.Equal(2, activity.CurrentKillCount);
            Kill(player, 2);
            Engine.Step();
            // The third kill reaches the target: OnStop reports success and the panel hides.
            Assert.True(result);
            Assert.False(panel.gameObject.activeSelf);

            // A new run fails when a save point is used; kills outside a run do not count.
            PlayStationActivityManager.RunActivityFromAnywhere();
            Engine.Step();
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("0/3", label.text);
            Kill(player, 3);
            // Kill 3 counts in the new run; using a save point then stops it with failure and
            // hides the panel.
            ItemsWorld.PlaceSavePoint(player, Host.ItemsContent.HubSavePoint);
            ItemsWorld.HoldUse();
            Assert.False(result);
            Assert.False(panel.gameObject.activeSelf);
            // Kill 4 comes with no run active, so the count stays 0.
            Kill(player, 4);
            Assert.Equal(0, activity.CurrentKillCount);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J46_ActivityStartedFromTheMenuPlaysItInItsOwnSlot()
        {
            // The console starts the activity from the main menu: the game loads in its own save slot first.
            StartInMainMenu();
            PlayStationActivityManager.RunActivityFromAnywhere();
            bool started = false;
            // Loading from the menu takes many frames; up to 600 steps are given for the panel to
            // appear.
            for (int frame = 0; frame < 600 && !started; frame++)
            {
                Engine.Step();
                started = Object.FindObjectOfType<MoonscarsUI.PS4ActivityPanel>() != null;
            }
            Assert.True(started);
            // Once started, the root scene is active, the save name is the activity's own slot,
            // that save exists, a player exists and the waiting helper object is gone.
            Assert.Equal("RootScene", ActiveScene);
            Assert.Equal("Slot1_Rel", SaveSystem.SavesHandler.SaveName);
            Assert.True(SaveSystem.SavesHandler.CheckSaveExists("Slot1_Rel"));
            Assert.NotNull(SceneController.Instance.Player);
            Assert.Null(GameObject.Find("GameSession waiter"));
            Assert.Empty(Errors);
        }

        // ---- J47 ----

        private static List<string> Lines(Transform list)
        {
            // Reads the text of each child line in hierarchy order, so index 0 is the oldest line
            // still shown.
            List<string> lines = new List<string>();
            foreach (Transform line in list)
            {
                lines.Add(line.GetComponent<Text>().text);
            }
            return lines;
        }

        [Fact]
        public void J47_MenuKeyOpensDeveloperMenuButtonsRunAndLogShowsMessages()
        {
            PlayerController player = EnterWorld();
            // One prefab with 100 HP gives both units; the enemy is instanced first.
            UnitController prefab = EnemiesKit.EnemyPrefab<UnitController, UnitPawn, HealthEntity, DamageReceiver, UnitAnimatorController>("Ghoul", null, 100);
            UnitController enemy = Object.Instantiate(prefab, player.transform.position + new Vector3(5f, 0f, 0f), Quaternion.identity);
            // The friendly flag is set on the prefab after the enemy is made, so only the second
            // instance is friendly.
            Set(prefab, "_isFriendly", true);
            UnitController friend = Object.Instantiate(prefab, player.transform.position + new Vector3(-5f, 0f, 0f), Quaternion.identity);
            // calls counts God mode presses: odd counts answer on, even ones off, so the first
            // press shows on.
            int calls = 0;
            // Refill and Teleport answer null; only God mode's answer is checked on its button.
            DeveloperMenuData.Instance.AddButton("Refill", () => null);
            DeveloperMenuData.Instance.AddButton("God mode", () => "God mode: " + (++calls % 2 == 1 ? "on" : "off"));
            DeveloperMenuData.Instance.AddButton("Teleport", () => null);

            // The menu key opens it over the game, with a button for each action, the menu's own
            // two first, and the middle one selected.
            Engine.Tap("f1");
            Engine.Step(3);
            MoonscarsUI.DeveloperMenuButton[] buttons = Object.FindObjectsOfType<MoonscarsUI.DeveloperMenuButton>();
            // The buttons are compared in the menu's order: its two damage buttons, then the three
            // added ones in the order added.
            Assert.Equal(new[] { "Damage enemies", "Damage friendlies", "Refill", "God mode", "Teleport" }, System.Array.ConvertAll(buttons, b => b.Label));
            Assert.False(PlayerInputFacade.Instance.GameInputEnabled);
            // Selection lands on the ButtonExpanded child of the third of five buttons.
            Assert.Same(buttons[2].GetComponentInChildren<MoonscarsUI.ButtonExpanded>().gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            // They stand in a column: down reaches the next one.
            Engine.Tap("down");
            Engine.Step(2);
            Assert.Same(buttons[3].GetComponentInChildren<MoonscarsUI.ButtonExpanded>().gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);

            // Submitting runs the action and shows its answer on the button.
            Engine.Tap("enter");
            Engine.Step(2);
            Assert.Equal(1, calls);
            Assert.Equal("God mode: on", buttons[3].Label);

            // Up at the top: the enemies' button takes 50 from each enemy and spares the friendly
            // units and the player, then the friendlies' button takes 50 from each of those; both keep their labels.
            for (int i = 0; i < 3; i++)
            {
                Engine.Tap("up");
                Engine.Step(2);
            }
            Assert.Same(buttons[0].GetComponentInChildren<MoonscarsUI.ButtonExpanded>().gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            Engine.Tap("enter");
            Engine.Step(2);
            // Both units had 100 HP: the enemies' button leaves the enemy at 50 and the friend and
            // the player at 100.
            Assert.Equal(50f, enemy.HealthEntity.CurrentHP);
            Assert.Equal(100f, friend.HealthEntity.CurrentHP);
            Assert.Equal(100f, player.HealthEntity.CurrentHP);
            // Down moves to the friendlies' button; after it the friend is at 50 and the enemy is
            // still at 50.
            Engine.Tap("down");
            Engine.Step(2);
            Engine.Tap("enter");
            Engine.Step(2);
            Assert.Equal(50f, friend.HealthEntity.CurrentHP);
            Assert.Equal(50f, enemy.HealthEntity.CurrentHP);
            Assert.Equal(new[] { "Damage enemies", "Damage friendlies" }, new[] { buttons[0].Label, buttons[1].Label });

            // The key again closes it, removes its buttons and gives the controls back.
            Engine.Tap("f1");
            Engine.Step(2);
            // Closing destroys the buttons, so none are left to find.
            Assert.Empty(Object.FindObjectsOfType<MoonscarsUI.DeveloperMenuButton>());
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);

            // The log catcher lists each message with its kind, keeping the newest forty.
            GameObject log = Obj("DebugLog", Vector3.zero);
            // Each message becomes a child line of this list, built from the Text prefab.
            RectTransform list = (RectTransform)new GameObject("List", typeof(RectTransform)).transform;
            list.SetParent(log.transform, false);
            GameObject linePrefab = Engine.CreatePrefab("Line", typeof(RectTransform), typeof(UnityEngine.UI.Text));
            Scrollbar scroll = new GameObject("Scroll", typeof(RectTransform), typeof(Scrollbar)).GetComponent<Scrollbar>();
            // The scroll bar starts at 1, and a new message is expected to move it to 0.
            scroll.value = 1f;
            Set(log.AddComponent<DebugCatcher>(), "_parent", list, "_prefab", linePrefab.GetComponent<UnityEngine.UI.Text>(), "_scrollBar", scroll);
            log.SetActive(true);
            // Only the first line of a multi-line message is shown, prefixed with its kind in a
            // coloured tag.
            Debug.LogWarning("Door stuck\nsecond line");
            Assert.Equal("<color=orange>Warning</color>: Door stuck", Lines(list)[0]);
            Assert.Equal(0f, scroll.value);
            for (int i = 0; i < 45; i++)
            {
                Debug.Log("line " + i);
            }
            Engine.Step();
            Assert.Equal(40, Lines(list).Count);
            Assert.Equal("<color=white>Log</color>: line 44", Lines(list)[39]);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J47_TemporaryLevelHelpersAnswerThePlayer()
        {
            PlayerController player = EnterWorld();
            Vector3 start = player.transform.position;

            // A walled-off room's tiles hide while the player is inside.
            GameObject room = Obj("HiddenRoom", start + new Vector3(30f, 0.8f, 0f));
            // A trigger box with a PlayerTrigger marks the room; while the player is inside, the
            // tilemap renderer is disabled.
            Box<BoxCollider2D>(room, new Vector2(2f, 2f), true);
            room.AddComponent<PlayerTrigger>();
            UnityEngine.Tilemaps.TilemapRenderer tiles = Obj("Tiles", Vector3.zero, room.transform).AddComponent<UnityEngine.Tilemaps.TilemapRenderer>();
            Set(room.AddComponent<TEMP_HideCollisionArea>(), "_renderers", new[] { tiles });
            room.SetActive(true);
            MovePlayer(player, start + new Vector3(30f, 0f, 0f));
            Assert.False(tiles.enabled);

            // A bridge swings down when the player arrives with its key, and only then.
            PlayerItemBaseSO key = ScriptableObject.CreateInstance<PlayerItemBaseSO>();
            GameObject bridge = Obj("Bridge", start + new Vector3(60f, 0.8f, 0f));
            Transform pivot = Obj("Pivot", Vector3.zero, bridge.transform).transform;
            // The pivot starts at 90 on z; lowering the bridge brings it back to identity.
            pivot.localRotation = Quaternion.Euler(0f, 0f, 90f);
            Set(bridge.AddComponent<TEMP_ExteriorBridge>(), "_trigger", UseTrigger(bridge.transform, Vector3.zero), "_requiredKey", key,
                "_rotationPoint", pivot, "_animDuration", 0.5f);
            bridge.SetActive(true);
            // Without the key the player's arrival does nothing, which the check after 0.6 s shows
            // by a dot product near 1 with the starting rotation.
            MovePlayer(player, start + new Vector3(60f, 0f, 0f));
            // Leaving the hidden room brought its tiles back.
            Assert.True(tiles.enabled);
            Seconds(0.6f);
            Assert.True(Quaternion.Dot(Quaternion.Euler(0f, 0f, 90f), pivot.localRotation) > 0.9999f);
            // The player leaves, takes the key and comes back, so the bridge sees a fresh arrival
            // with the key.
            MovePlayer(player, start);
            PlayerInventory.AddItemToInventory(key);
            MovePlayer(player, start + new Vector3(60f, 0f, 0f));
            Seconds(0.6f);
            // After the 0.5 s animation the pivot is exactly identity.
            Assert.Equal(Quaternion.identity, pivot.localRotation);

            // A test switch arms its damager on use.
            GameObject trap = Obj("SelfDamage", start + new Vector3(90f, 0.8f, 0f));
            Box<BoxCollider2D>(trap, new Vector2(2f, 2f), true);
            trap.AddComponent<PlayerTrigger>();
            GameObject damager = Obj("Damager", Vector3.zero, trap.transform);
            damager.SetActive(false);
            // The damager starts off; a use press inside the trap's trigger is expected to switch
            // it on.
            Set(trap.AddComponent<TEMP_TriggerSelfDamage>(), "_damagingTrigger", damager);
            trap.SetActive(true);
            MovePlayer(player, start + new Vector3(90f, 0f, 0f));
            Engine.Tap("e");
            Engine.Step(2);
            Assert.True(damager.activeSelf);
            Assert.Empty(Errors);
        }
    }
}
