/*
 * Plays each menu job from scene 0 with the keys of MenuWorld and checks the scenes, views, files
 * and settings that result. Some tests call Restart and start again to see that what was chosen,
 * such as a save, an option or a binding, is read back at the next start. The start menu is not
 * among the registered scenes, so RegisterStartMenu builds it in a scene callback and sets the
 * view's private button fields by name. Key sequences count rows from the top, so a row added or
 * moved in a menu shifts every press after it.
 */
using System.IO;
using System.Linq;
using I2.Loc;
using MoonscarsUI;
using MoonscarsUI.MainMenu;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J01 to J07: the title screen, the main menu and its views, the save slots, the start menu,
    /// the options, the controls and the language, each played from the program's start.
    /// </summary>
    public class StartAndMenusTests : MenuWorld
    {
        /// <summary>
        /// Reads the TMP text at a slash-separated child path under root, as Transform.Find takes
        /// it.
        /// </summary>
        private static string TextAt(Component root, string path)
        {
            return root.transform.Find(path).GetComponent<TMP_Text>().text;
        }

        /// <summary>
        /// Passing true also finds inactive objects, so a hidden view gives false rather than
        /// failing on a null object.
        /// </summary>
        private static bool Shown<T>() where T : Component
        {
            return Object.FindObjectOfType<T>(true).gameObject.activeInHierarchy;
        }

        [Fact]
        public void J01_SubmitOnTitleScreenLoadsMainMenu()
        {
            StartProgram();
            Assert.Equal(Host.GameScenes.TitleScreen, ActiveScene);
            Assert.True(Find<HomeScreen>().transform.Find("Visuals").gameObject.activeSelf);

            Type("enter");

            Assert.Equal("MainMenu", ActiveScene);
            Assert.True(Shown<MainButtonsView>());
        }

        [Fact]
        public void J02_MainMenuViewsStackAndCancelReturns()
        {
            // Enter on the first main button opens the save slots in place of the main buttons.
            StartInMainMenu("enter");
            Assert.True(Shown<SaveSlotsView>());
            Assert.False(Shown<MainButtonsView>());

            // Each escape returns to the main buttons before the next view is chosen.
            Type("escape", "down", "enter");
            Assert.True(Shown<OptionsView>());

            Type("escape", "down", "down", "enter");
            Assert.True(Shown<CreditsView>());

            Type("escape");
            Assert.True(Shown<MainButtonsView>());
            Assert.False(Engine.QuitRequested);

            // Quitting is seen through the host's QuitRequested flag rather than the program
            // ending.
            Type("down", "down", "down", "enter");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void J03_EmptySlotAsksThenCreatesSaveAndLoadsRootScene()
        {
            // Enter opens the slots, and the second enter picks the empty first slot, which asks
            // with a New game popup before any file is written.
            StartInMainMenu("enter", "enter");
            GenericPopupWindow popup = Find<GenericPopupWindow>();
            Assert.Equal("New game", popup.HeaderText);
            Assert.False(File.Exists(DataFile("SaveSlot1")));

            // Confirming creates SaveSlot1 at the current version and loads RootScene.
            Type("enter");

            Assert.Equal("RootScene", ActiveScene);
            Assert.Equal("SaveSlot1", SavesHandler.SaveName);
            Assert.Equal(SavesHandler.k_currentVersion, SavesHandler.Load("SaveSlot1").Version);

            // At the next start the slot holds the save, and choosing it loads the world again.
            Restart();
            StartInMainMenu("enter");
            // The slot now shows the Existing panel with the save point name of the new save.
            Assert.Equal("Boneyard", TextAt(Find<SaveSlotsView>(), "SaveSlot1/Existing/SavePointName"));
            Type("enter");
            Assert.Equal("RootScene", ActiveScene);
            Assert.Equal("SaveSlot1", SavesHandler.SaveName);
        }

        /// <summary>
        /// The start menu is in no scene that the code loads; it is built here as a scene holds it.
        /// </summary>
        private static void RegisterStartMenu()
        {
            // When the scene loads, the callback builds an event system, one button per field
            // name, then the view with each field set to its button.
            Engine.RegisterScene("StartMenu", scene =>
            {
                new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
                GameObject menu = new GameObject("StartMenu", typeof(RectTransform));
                // Private field names of the view; each button is named after its field, so tests
                // find it with GameObject.Find.
                string[] fields =
                {
                    "_onPlayNewButton", "_onPlayContinueButton", "_onResetDataButton", "_onQuitButton",
                    "_buttonLanguageEn", "_buttonLanguageRu", "_buttonLanguageFr", "_buttonLanguageGer",
                    "_buttonLanguageSp", "_buttonLanguageJp", "_buttonLanguageCh",
                };
                Button[] buttons = new Button[fields.Length];
                for (int i = 0; i < fields.Length; i++)
                {
                    GameObject go = new GameObject(fields[i], typeof(RectTransform));
                    // Layout traced: the menu buttons sit at y 60, 20, -20 and -60; the language
                    // buttons, i 4 to 10, sit at x -750 to 750 in steps of 250 at y -150, so
                    // German (i 7) is at x 0, under Quit.
                    go.transform.SetParent(menu.transform, false);
                    ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 30f);
                    // The four menu buttons in a column, the seven language buttons in a row under them.
                    ((RectTransform)go.transform).anchoredPosition = i < 4 ? new Vector2(0f, 60f - i * 40f) : new Vector2((i - 7) * 250f, -150f);
                    buttons[i] = go.AddComponent<Button>();
                }
                DiscilamerMenuView view = menu.AddComponent<DiscilamerMenuView>();
                for (int i = 0; i < fields.Length; i++)
                {
                    Engine.SetField(view, fields[i], buttons[i]);
                }
            });
        }

        [Fact]
        public void J04_StartMenuNewGameContinueAndLanguage()
        {
            // The start menu is registered with the game scenes and loaded by name instead of
            // through scene 0.
            Host.GameScenes.RegisterAll();
            RegisterStartMenu();
            SceneManager.LoadScene("StartMenu");
            Engine.Step(2);
            // With no save yet, Continue cannot be pressed and New is selected.
            Assert.False(GameObject.Find("_onPlayContinueButton").GetComponent<Button>().interactable);
            Assert.Equal("_onPlayNewButton", EventSystem.current.currentSelectedGameObject.name);

            // New writes the DevSave file and loads RootScene.
            Type("enter");
            Assert.Equal("RootScene", ActiveScene);
            Assert.True(File.Exists(DataFile("DevSave")));

            Restart();
            Host.GameScenes.RegisterAll();
            RegisterStartMenu();
            SceneManager.LoadScene("StartMenu");
            Engine.Step(2);
            // Once DevSave exists, Continue is selected first.
            Assert.Equal("_onPlayContinueButton", EventSystem.current.currentSelectedGameObject.name);

            // Down to the language row (German under Quit): the data has German, not Russian.
            Type("down", "down", "down", "enter");
            // From Continue, the downs pass Reset and Quit and land on German at x 0.
            Assert.Equal("German", LocalizationManager.CurrentLanguage);
            // Two lefts move to x -500, the Russian button; pressing it leaves the language
            // German.
            Type("left", "left", "enter");
            Assert.Equal("_buttonLanguageRu", EventSystem.current.currentSelectedGameObject.name);
            Assert.Equal("German", LocalizationManager.CurrentLanguage);

            // Three ups climb from the language row back to Continue, which loads RootScene.
            Type("up", "up", "up", "enter");
            Assert.Equal("RootScene", ActiveScene);
        }

        [Fact]
        public void J05_OptionsApplyAtOnceAndAgainAtNextStart()
        {
            // Options: master volume one step down, then down to VSync and on.
            StartInMainMenu("down", "enter", "left");
            // One left takes the master volume from 1 to 0.9, compared to three decimals.
            Assert.Equal(0.9f, AudioController.GetGlobalVolume(), 3);
            // Eight downs reach the VSync row, and right turns it on, giving vSyncCount 1.
            Type("down", "down", "down", "down", "down", "down", "down", "down", "right");
            Assert.Equal(1, QualitySettings.vSyncCount);

            Type("escape");
            Assert.True(Shown<MainButtonsView>());
            // Leaving the options writes GameOptions with the new value.
            Assert.Contains("\"VsyncCount\": 1", File.ReadAllText(DataFile("GameOptions")));

            Restart();
            // Right after the restart the volume is back to 1; only the start reads the options
            // file again.
            Assert.Equal(1f, AudioController.GetGlobalVolume());
            StartProgram();
            Assert.Equal(0.9f, AudioController.GetGlobalVolume(), 3);
            Assert.Equal(1, QualitySettings.vSyncCount);
        }

        private static OptionsElementRebindable JumpRow()
        {
            // Finds the jump row by its child name under the controls panel.
            return Object.FindObjectOfType<OptionsControlsPanel>().transform.Find("jump").GetComponent<OptionsElementRebindable>();
        }

        private static string JumpPrompt()
        {
            // Gives null when the key image holds no text, as when the prompt is a gamepad sprite.
            return JumpRow().transform.Find("KeyImage").GetComponentInChildren<TMP_Text>()?.text;
        }

        [Fact]
        public void J06_RebindResetAndPromptsFollowTheDevice()
        {
            StartProgram();
            Type(OpenControls);
            Assert.Equal("SPACE", JumpPrompt());

            // Enter starts the rebind, and g is taken as the new key.
            Type("enter", "g");
            InputAction jump = PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.PlayerActionsKeyboard.Jump;
            Assert.Equal("<Keyboard>/g", jump.bindings[0].effectivePath);
            Assert.Equal("G", JumpPrompt());

            // The alternate input resets every binding.
            Type("x");
            Assert.Equal("<Keyboard>/space", jump.bindings[0].effectivePath);
            Assert.Equal("SPACE", JumpPrompt());

            // A gamepad press switches the prompts to the gamepad's button icons.
            Type("gamepad/buttonnorth");
            // One gamepad press switches the platform to xBox, and the jump prompt becomes a
            // sprite named after its binding path.
            Assert.Equal(Constants.EPlatform.xBox, InputPlatformSpecificController.Instance.CurrentPlatform);
            Assert.Null(JumpPrompt());
            Assert.Equal("<XInputController>/buttonSouth", JumpRow().transform.Find("KeyImage").GetComponent<Image>().sprite.name);
            Assert.Equal("KeySprites_xBox", JumpRow().transform.parent.Find("HintReset").GetComponent<TMP_Text>().spriteAsset.name);

            // Opened again, the interact row, of two bindings, rebinds its first on one press and
            // keeps the other.
            Type("gamepad/buttoneast", "gamepad/buttonsouth");
            // Eight dpad downs from the top of the reopened list reach the interact row.
            Type(Enumerable.Repeat("gamepad/dpad/down", 8).ToArray());
            Type("gamepad/buttonsouth", "gamepad/buttonnorth");
            InputAction interact = PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.PlayerActionsGamepadXBOX.Action;
            // The north press replaced only binding 0; binding 1 keeps the left stick up.
            Assert.Equal("<XInputController>/buttonNorth", interact.bindings[0].effectivePath);
            Assert.Equal("<XInputController>/leftStick/up", interact.bindings[1].effectivePath);
        }

        [Fact]
        public void J07_ChoosingALanguageChangesLocalizedTexts()
        {
            // Options, down to the language, four languages on.
            StartInMainMenu("down", "enter", "down", "down", "down", "right", "right", "right", "right");
            // Four rights on the language row, starting from English, land on Japanese.
            Assert.Equal("Japanese", LocalizationManager.CurrentLanguage);
            OptionsPanelController options = Find<OptionsPanelController>();
            Assert.Equal("日本語", TextAt(options, "Language/Value"));
            Assert.Equal("無効", TextAt(options, "VSync/Value"));
            // The VSync value switches to the Japanese font together with its text.
            Assert.Equal("Fonts/Japanese SDF", options.transform.Find("VSync/Value").GetComponent<TMP_Text>().font.name);

            Type("escape");
            Assert.Equal("終了", TextAt(Find<MainButtonsView>(), "Quit/Label"));
            // Leaving the options saves the chosen language to GameOptions.
            Assert.Contains("\"Language\": \"Japanese\"", File.ReadAllText(DataFile("GameOptions")));
        }
    }
}
