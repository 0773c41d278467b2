using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The program's start as the host runs it: the scenes and the asset database registered,
    /// scene 0 loaded, and keys pressed for a frame with time between them to land.
    /// </summary>
    public abstract class MenuWorld : TestWorld
    {
        // As the host: half a second of frames between two keys.
        private const int FramesBetweenKeys = 30;

        /// <summary>The errors and exceptions logged while the test runs.</summary>
        protected readonly List<string> Errors = new List<string>();

        protected MenuWorld()
        {
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                Errors.Add(message + "\n" + stackTrace);
            }
        }

        protected static void StartProgram()
        {
            GameScenes.RegisterAll();
            SceneManager.LoadScene(0);
            Engine.Step(FramesBetweenKeys);
        }

        /// <summary>Each key is pressed for a frame, then the frames run until the next one.</summary>
        protected static void Type(params string[] keys)
        {
            foreach (string key in keys)
            {
                Engine.Tap(key);
                Engine.Step(FramesBetweenKeys);
            }
        }

        /// <summary>From the start to the main menu, then the given keys.</summary>
        protected static void StartInMainMenu(params string[] keys)
        {
            StartProgram();
            Type("enter");
            Type(keys);
        }

        /// <summary>From the title screen: the main menu, Options, down to Controls, and open it.</summary>
        protected static readonly string[] OpenControls =
        {
            "enter", "down", "enter", "down", "down", "down", "down", "down", "down", "down", "down", "down", "down", "down", "enter",
        };

        /// <summary>
        /// New game in the first slot; runs until the player and the HUD are up, the player held
        /// in place (there is no level under it).
        /// </summary>
        protected static PlayerController EnterWorld()
        {
            StartInMainMenu("enter", "enter");
            Engine.Tap("enter");
            PlayerController player = null;
            for (int frame = 0; frame < 60 && player == null; frame++)
            {
                Engine.Step();
                player = Find<PlayerController>();
            }
            Rigidbody2D body = player.GetComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            body.velocity = Vector2.zero;
            Engine.Step(5);
            return player;
        }

        protected static string ActiveScene => SceneManager.GetActiveScene().name;

        protected static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        protected string DataFile(string name)
        {
            return Path.Combine(DataDir, name + ".json");
        }
    }
}
