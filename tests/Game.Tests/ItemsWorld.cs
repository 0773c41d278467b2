using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The world entered from the program's start with a new save in the first slot, for the items
    /// and progression jobs: the player held in place (there is no level under it), and builders for
    /// the things a chunk scene would hold beside it.
    /// </summary>
    public abstract class ItemsWorld : MenuWorld
    {
        /// <summary>
        /// A use-trigger the size of the player where it stands, as a pickup or save point is laid
        /// out in a level, with the component that listens to it: its serialized fields are set
        /// before it wakes, as a scene's are.
        /// </summary>
        protected static T PlaceAtPlayer<T>(PlayerController player, string name, params (string field, object value)[] fields) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = player.transform.position + new Vector3(0f, 0.8f, 0f);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 2f);
            PlayerTrigger trigger = go.AddComponent<PlayerTrigger>();
            Engine.SetField(trigger, "_holdTime", 0.5f);
            T component = go.AddComponent<T>();
            if (component is BonusPickup)
            {
                // The bonus pickup names its trigger in the scene rather than looking it up.
                Engine.SetField(component, "_trigger", trigger);
            }
            foreach ((string field, object value) in fields)
            {
                Engine.SetField(component, field, value);
            }
            go.SetActive(true);
            Engine.Step(3);
            return component;
        }

        /// <summary>
        /// A save point where the player stands: its sprite, its idle animation, its locked
        /// text and its grave spawn position, as the save point prefab holds them.
        /// </summary>
        protected internal static SavePoint PlaceSavePoint(PlayerController player, string guid)
        {
            GameObject art = new GameObject("SavePointArt");
            SpriteRenderer sprite = art.AddComponent<SpriteRenderer>();
            SpritesheetController sheet = art.AddComponent<SpritesheetController>();
            Engine.SetField(sheet, "_spriteArray", new Sprite[] { new Sprite() });
            Engine.SetField(sheet, "_loop", true);
            sheet.enabled = false;
            GameObject locked = new GameObject("LockedText");
            locked.SetActive(false);
            GameObject graveSpawn = new GameObject("ForceGraveSpawnPos");
            graveSpawn.transform.position = player.transform.position;
            return PlaceAtPlayer<SavePoint>(player, "SavePoint",
                ("_savePointGUID", guid), ("_startsCorrupted", false), ("_spriteRenderer", sprite),
                ("_spritesheetController", sheet), ("_lockedText", locked), ("_spriteRegular", new Sprite()),
                ("_forceGraveSpawnPos", graveSpawn.transform));
        }

        /// <summary>Holds the use key long enough for a hold-to-use trigger, then lets go.</summary>
        protected internal static void HoldUse(float seconds = 1f)
        {
            Engine.Press("e");
            Engine.Step((int)System.Math.Ceiling(seconds * 60f) + 2);
            Engine.Release("e");
            Engine.Step(2);
        }

        /// <summary>Holds submit long enough for a hold button (a second), then lets go.</summary>
        protected static void HoldSubmit()
        {
            Engine.Press("enter");
            Engine.Step(80);
            Engine.Release("enter");
            Engine.Step(30);
        }
    }
}
