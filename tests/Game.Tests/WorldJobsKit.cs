using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The world entered from the program's start (new save in the first slot) for the jobs of the
    /// world's furniture, sound, vibration, console activity and developer tools, with builders for
    /// what a chunk scene holds: objects laid out inactive, their serialized fields set, then
    /// switched on, as a scene loads them.
    /// </summary>
    public abstract class WorldJobsKit : MenuWorld
    {
        /// <summary>Moves the held player somewhere else and lets the physics notice.</summary>
        protected static void MovePlayer(PlayerController player, Vector3 position)
        {
            Rigidbody2D body = player.GetComponent<Rigidbody2D>();
            body.position = position;
            player.transform.position = position;
            body.velocity = Vector2.zero;
            Engine.Step(3);
        }

        /// <summary>An inactive object, as a scene holds it before it loads.</summary>
        protected static GameObject Obj(string name, Vector3 position, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                go.transform.localPosition = position;
            }
            else
            {
                go.SetActive(false);
                go.transform.position = position;
            }
            return go;
        }

        protected static T Box<T>(GameObject go, Vector2 size, bool isTrigger) where T : Collider2D
        {
            T collider = go.AddComponent<T>();
            collider.isTrigger = isTrigger;
            if (collider is BoxCollider2D box)
            {
                box.size = size;
            }
            return collider;
        }

        /// <summary>A player use-trigger two units wide and tall, centred at the local position.</summary>
        protected static PlayerTrigger UseTrigger(Transform parent, Vector3 localPosition)
        {
            GameObject go = Obj("UseTrigger", localPosition, parent);
            Box<BoxCollider2D>(go, new Vector2(2f, 2f), true);
            PlayerTrigger trigger = go.AddComponent<PlayerTrigger>();
            Engine.SetField(trigger, "_holdTime", 0.5f);
            return trigger;
        }

        protected static TriggerReceiver Receiver(Transform parent, string id)
        {
            TriggerReceiver receiver = Obj("Receiver_" + id, Vector3.zero, parent).AddComponent<TriggerReceiver>();
            Engine.SetField(receiver, "_id", id);
            return receiver;
        }

        protected static T Set<T>(T target, params object[] fieldsAndValues)
        {
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                Engine.SetField(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            }
            return target;
        }

        protected static Sprite Blank(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }

        protected static void Seconds(float seconds)
        {
            Engine.Step((int)Math.Ceiling(seconds / Engine.FrameDelta) + 1);
        }

        protected static bool? Flag(string name)
        {
            return SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(name);
        }

        protected static int? IntFlag(string name)
        {
            return SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<int>(name);
        }

        /// <summary>The playing sound of that audio item, or null.</summary>
        protected static ClockStone.AudioObject Sound(string audioId)
        {
            foreach (ClockStone.AudioObject audio in UnityEngine.Object.FindObjectsOfType<ClockStone.AudioObject>())
            {
                if (audio.audioItem != null && audio.audioItem.Name == audioId && audio.IsPlaying())
                {
                    return audio;
                }
            }
            return null;
        }

        protected static bool Playing(string audioId)
        {
            return Sound(audioId) != null;
        }

        /// <summary>Marks audio items as loops, as the audio controller's item list sets them.</summary>
        protected static void Looping(params string[] audioIds)
        {
            foreach (string id in audioIds)
            {
                AudioController.GetAudioItem(id).Loop = ClockStone.AudioItem.LoopMode.LoopSubitem;
            }
        }
    }
}
