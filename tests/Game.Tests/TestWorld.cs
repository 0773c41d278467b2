using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MoonscarsUI;
using MoonscarsUI.MainMenu;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a new world, as the program does at its start: the engine stand-in is
    /// reset, the save folder is a new temporary folder, and the game's singletons are cleared.
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        protected readonly string DataDir;

        protected TestWorld()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Engine.Reset();
            ClearGameStatics();
            // The same random draws on every run, so that a test does not pass or fail by chance.
            UnityEngine.Random.InitState(1);
        }

        /// <summary>
        /// A new start of the program on the same save folder: what the game keeps in memory is
        /// gone, what it wrote to disk stays.
        /// </summary>
        protected static void Restart()
        {
            Engine.Reset();
            ClearGameStatics();
        }

        private static void ClearGameStatics()
        {
            Assembly game = typeof(HomeScreen).Assembly;
            foreach (Type type in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                Type baseType = type.BaseType;
                if (baseType != null && baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    baseType.GetMethod("ResetInstance").Invoke(null, null);
                }
            }
            // Plain-class singletons that cache what they read from disk.
            typeof(OptionsController).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // Statics that a running program carries from scene to scene; a new start begins without them.
            SaveSystem.SavesHandler.SaveName = "DevSave";
            SetStatic(typeof(InputPlatformSpecificController), "_currentPlatform", Constants.DefaultPlatform);
            SetStatic(typeof(GenericPopupWindow), "_activeCount", 0);
            SetStatic(typeof(MainMenuController), "_showCreditsOnAwake", false);
            SetStatic(typeof(PlayerInputNewUniversal), "_instance", null);
            SetStatic(typeof(PlayerInputNewUniversal), "_playerActionsAsset", null);
            SetStatic(typeof(EventMessenger), "_subscriptions", new System.Collections.Generic.Dictionary<Type, Action<EventMessage>>());
        }

        private static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        public void Dispose()
        {
            Engine.Reset();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
