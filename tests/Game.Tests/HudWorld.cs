using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The world entered from the program's start with a new save in the first slot, for the HUD,
    /// camera, streaming, map and achievement jobs: errors logged are kept, and the player floats
    /// where it is put (there is no level under it).
    /// </summary>
    public abstract class HudWorld : MenuWorld
    {
        protected static void Float(PlayerController player)
        {
            Rigidbody2D body = player.GetComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            body.velocity = Vector2.zero;
        }

        /// <summary>Puts the player at a point, as a teleport does, and lets a frame run.</summary>
        protected static void MovePlayer(PlayerController player, Vector2 position, int frames = 2)
        {
            player.PlayerPawn.Teleport(position);
            Engine.Step(frames);
        }

        protected static void Seconds(float seconds)
        {
            Engine.Step((int)System.Math.Ceiling(seconds / Engine.FrameDelta));
        }

        /// <summary>
        /// An object laid out in a level: built switched off so its serialized fields are in place
        /// before it wakes, as a scene's objects are.
        /// </summary>
        protected static GameObject Placed(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            return go;
        }

        protected static BoxCollider2D TriggerBox(GameObject go, Vector2 size)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            return box;
        }
    }
}
