using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The program's start: does the engine's part and no more. Registers the scenes and the
    /// asset database, loads scene 0 and runs frames at a fixed rate; each line typed on standard
    /// input presses a key for one frame, "quit" or the end of input stops it.
    /// </summary>
    public static class Program
    {
        private const int FramesPerSecond = 60;
        // Frames run between two typed keys, so that piped input gives each press time to land.
        private const int FramesBetweenKeys = 30;

        public static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line.Trim());
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;

            Engine.Reset();
            Engine.FrameDelta = 1f / FramesPerSecond;
            GameScenes.RegisterAll();
            // The player's log line for each scene that loads.
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Loaded scene " + scene.name);
            SceneManager.LoadScene(0);
            reader.Start();

            // The title screen gets its first frames before the first key, as a player sees it before pressing.
            int framesSinceKey = 0;
            int framesAfterInput = -1;
            while (!Engine.QuitRequested)
            {
                if (framesAfterInput < 0 && framesSinceKey >= FramesBetweenKeys && lines.TryTake(out string key))
                {
                    if (key == "quit")
                    {
                        break;
                    }
                    if (key.Length > 0)
                    {
                        Console.WriteLine("> " + key);
                        Engine.Tap(key);
                    }
                    framesSinceKey = 0;
                }
                else if (framesAfterInput < 0 && lines.IsCompleted)
                {
                    // The end of input lets the last press play out for a second, then stops.
                    framesAfterInput = FramesPerSecond;
                }

                Engine.Step();
                framesSinceKey++;
                if (framesAfterInput > 0 && --framesAfterInput == 0)
                {
                    break;
                }
                Thread.Sleep(1000 / FramesPerSecond);
            }
            return 0;
        }
    }
}
