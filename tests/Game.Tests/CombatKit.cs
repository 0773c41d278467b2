using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Builders for the combat tests: an enemy unit laid out as the game's unit prefabs are, a
    /// level's spawner for it, a damaging trigger as an attack or hazard holds it, and modifier
    /// assets as the editor makes them.
    /// </summary>
    internal static class CombatKit
    {
        /// <summary>The receiver layers that the game sets in data: the player's and the enemies'.</summary>
        public const EDamageReceiverLayer PlayerLayer = (EDamageReceiverLayer)1;
        public const EDamageReceiverLayer EnemyLayer = (EDamageReceiverLayer)2;

        /// <summary>Sets serialized fields given as name, value pairs.</summary>
        public static T Fill<T>(T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                Engine.SetField(target, (string)fields[i], fields[i + 1]);
            }
            return target;
        }

        /// <summary>
        /// The enemy kit's unit prefab with no behaviour graph, a body of mass 2, the given health
        /// and the controller's fields set.
        /// </summary>
        public static UnitController EnemyPrefab(string name, int maxHP, params object[] controllerFields)
        {
            UnitController controller = EnemiesKit.EnemyPrefab<UnitController, UnitPawn, HealthEntity, DamageReceiver, UnitAnimatorController>(name, null, maxHP);
            controller.GetComponent<Rigidbody2D>().mass = 2f;
            return Fill(controller, controllerFields);
        }

        /// <summary>
        /// A level's spawner that makes the unit at its position under the given ID; it spawns in
        /// its Start, on the next frame.
        /// </summary>
        public static UnitSpawner Spawner(UnitController prefab, Vector2 position, string unitID)
        {
            GameObject go = new GameObject("UnitSpawner");
            go.transform.position = position;
            UnitSpawner spawner = go.AddComponent<UnitSpawner>();
            Fill(spawner, "_unitPrefab", prefab, "_unitID", unitID);
            return spawner;
        }

        /// <summary>
        /// A damaging trigger, switched off, as an attack's hitbox waits for its animation: a box
        /// at the position that hits the receivers of the given layer.
        /// </summary>
        public static DamagingTrigger Hitbox(Vector2 position, EDamageReceiverLayer layer, DamageTriggerProperties properties, params UnitModifierBase[] modifiers)
        {
            return Hitbox(null, position, layer, properties, modifiers);
        }

        /// <summary>A unit's attack hitbox: the group of the unit that swings it.</summary>
        public static DamagingTrigger Hitbox(DamagingTriggerGroup group, Vector2 position, EDamageReceiverLayer layer, DamageTriggerProperties properties, params UnitModifierBase[] modifiers)
        {
            GameObject go = new GameObject("Hitbox");
            go.transform.position = position;
            go.SetActive(false);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 2f);
            DamagingTrigger trigger = go.AddComponent<DamagingTrigger>();
            trigger.MaskDamageType = layer;
            Fill(trigger, "_properties", properties, "_modifiersToApply", new List<UnitModifierBase>(modifiers), "_damagingGroup", group);
            return trigger;
        }

        /// <summary>
        /// A zone that gives the units and the player inside it its modifiers, as long as it is
        /// on.
        /// </summary>
        public static UnitModifierZone Zone(Vector2 position, params UnitModifierBase[] modifiers)
        {
            GameObject go = new GameObject("ModifierZone");
            go.transform.position = position;
            go.SetActive(false);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(4f, 4f);
            go.AddComponent<PlayerTrigger>();
            UnitModifierZone zone = go.AddComponent<UnitModifierZone>();
            Fill(zone, "_modifiers", modifiers);
            go.SetActive(true);
            return zone;
        }

        /// <summary>A healing spring: heals on touch and gives its modifiers.</summary>
        public static HealingTrigger Spring(Vector2 position, EDamageReceiverLayer layer, int heal, params UnitModifierBase[] modifiers)
        {
            GameObject go = new GameObject("HealingSpring");
            go.transform.position = position;
            go.SetActive(false);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 2f);
            HealingTrigger spring = go.AddComponent<HealingTrigger>();
            spring.MaskDamageType = layer;
            Fill(spring, "_properties", new HealingTriggerProperties { HealAmount = heal }, "_modifiersToApply", new List<UnitModifierBase>(modifiers));
            go.SetActive(true);
            return spring;
        }

        /// <summary>Level ground whose top is at the given feet, wide and thick.</summary>
        public static GameObject GroundUnder(Vector2 feet)
        {
            GameObject ground = new GameObject("Ground");
            ground.layer = LayerMask.NameToLayer("Ground");
            ground.transform.position = new Vector3(feet.x, feet.y - 1f, 0f);
            BoxCollider2D box = ground.AddComponent<BoxCollider2D>();
            box.size = new Vector2(40f, 2f);
            return ground;
        }

        /// <summary>
        /// The attack's animation switches the hitbox on for a few frames, then off until the
        /// next swing.
        /// </summary>
        public static void Swing(DamagingTrigger hitbox)
        {
            hitbox.gameObject.SetActive(true);
            Engine.Step(3);
            hitbox.gameObject.SetActive(false);
            Engine.Step(3);
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Seconds(float seconds)
        {
            Engine.Step((int)System.Math.Ceiling(seconds / Engine.FrameDelta));
        }

        /// <summary>A modifier asset with its flags and duration, plus its own fields.</summary>
        public static T Modifier<T>(UnitModifierBase.EModifierFlags flags, float duration, params object[] fields) where T : UnitModifierBase
        {
            T modifier = ScriptableObject.CreateInstance<T>();
            modifier.name = typeof(T).Name;
            modifier.Flags = flags;
            modifier.Duration = duration;
            return Fill(modifier, fields);
        }
    }
}
