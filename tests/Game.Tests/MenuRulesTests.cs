/*
 * Drives the menus from the program's start with the key presses of MenuWorld and checks the rules
 * behind them. The tests cover save files that fail to parse or carry an older version, the delete
 * confirmation, an options file with no version field, the PlayStation pad option and a saved key
 * binding. Each test writes or reads the JSON files under the data directory directly, then types
 * keys and asserts on scene names, popups, panel visibility and input state. Where a setting has
 * to survive into the next run, Restart is called and the program is started again.
 */
using System.IO;
using I2.Loc;
using MoonscarsUI;
using MoonscarsUI.MainMenu;
using SaveSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules and error paths that the menu jobs rest on: refused saves, confirmations, the
    /// options file's version, the PlayStation pad filter and saved key bindings.
    /// </summary>
    public class MenuRulesTests : MenuWorld
    {
        /// <summary>
        /// Finds a slot button by its child name under the save slots view, so it is only usable
        /// once the slots view is in the scene.
        /// </summary>
        private static SaveSlotButton Slot(string name)
        {
            return Object.FindObjectOfType<SaveSlotsView>().transform.Find(name).GetComponent<SaveSlotButton>();
        }

        /// <summary>
        /// Reads activeSelf, the panel's own switch, whatever the state of the slot's parents.
        /// </summary>
        private static bool PanelShown(SaveSlotButton slot, string panel)
        {
            return slot.transform.Find(panel).gameObject.activeSelf;
        }

        [Fact]
        public void UnreadableAndOlderVersionSavesAreShownCorruptedAndNotLoaded()
        {
            StartInMainMenu();
            // The text stops after PlayerData, so it is not valid JSON and slot 1 cannot be read.
            File.WriteAllText(DataFile("SaveSlot1"), "{ \"Version\": 17, \"PlayerData\": ");
            SavesHandler.CreateNewSaveData("SaveSlot2");
            // Slot 2 is a real save with only its version lowered from 17 to 16, so its corrupted
            // state comes from the version check and not from parsing.
            File.WriteAllText(DataFile("SaveSlot2"), File.ReadAllText(DataFile("SaveSlot2")).Replace("\"Version\": 17", "\"Version\": 16"));

            Type("enter");
            Assert.True(PanelShown(Slot("SaveSlot1"), "Corrupted"));
            Assert.True(PanelShown(Slot("SaveSlot2"), "Corrupted"));
            // A save judged corrupted shows the Corrupted panel in place of the Existing one.
            Assert.False(PanelShown(Slot("SaveSlot2"), "Existing"));

            // Neither loads nor offers a new game over the file.
            Type("enter", "down", "enter");
            Assert.Equal("MainMenu", ActiveScene);
            Assert.False(GenericPopupWindow.IsAnyActive);
        }

        [Fact]
        public void DeletingASaveAsksFirstAndCancelKeepsIt()
        {
            StartInMainMenu();
            SavesHandler.CreateNewSaveData("SaveSlot1");
            Type("enter");
            Assert.True(Object.FindObjectOfType<SaveSlotsView>().transform.Find("HintDelete").gameObject.activeSelf);

            // x asks to delete; escape cancels the popup and leaves the file, the slots view and
            // the selection as they were.
            Type("x", "escape");
            Assert.False(GenericPopupWindow.IsAnyActive);
            Assert.True(Object.FindObjectOfType<SaveSlotsView>().IsViewActive);
            Assert.True(File.Exists(DataFile("SaveSlot1")));
            // Focus returns to the slot that was being deleted, so the next key acts on it.
            Assert.Equal("SaveSlot1", EventSystem.current.currentSelectedGameObject.name);

            // x then enter confirms, which removes the JSON file and turns the slot's panel to
            // Empty.
            Type("x", "enter");
            Assert.False(File.Exists(DataFile("SaveSlot1")));
            Assert.True(PanelShown(Slot("SaveSlot1"), "Empty"));

            // The press after a confirmation is dropped once; the next one offers a new game.
            Type("enter");
            Assert.False(GenericPopupWindow.IsAnyActive);
            Type("enter");
            Assert.Equal("New game", Object.FindObjectOfType<GenericPopupWindow>().HeaderText);
        }

        [Fact]
        public void OptionsFileOfAnOlderVersionIsReplacedByDefaults()
        {
            // Options JSON with no Version field, whose values all differ from the defaults, so
            // each assertion shows whether the file was applied.
            File.WriteAllText(DataFile("GameOptions"), "{ \"VolumeMaster\": 0.2, \"Language\": \"German\", \"VsyncCount\": 2 }");

            StartProgram();

            // Volume 1, vsync off and English are the defaults, not the 0.2, 2 and German in the
            // file.
            Assert.Equal(1f, AudioController.GetGlobalVolume());
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
        }

        [Fact]
        public void PlayStationPadsAreOffUntilTheOptionTurnsThemOn()
        {
            // The pad is added before the start, so the filter has to act on a device that is
            // already present.
            DualShockGamepad pad = InputSystem.AddDevice<DualShockGamepad>();
            StartProgram();
            Assert.False(pad.enabled);

            // Options, down to the PlayStation row, on.
            Type("enter", "down", "enter", "down", "down", "down", "down", "down", "down", "down", "down", "down", "down", "right");
            Assert.True(pad.enabled);
            Type("escape");

            // A fresh pad is added after the restart; its being enabled at start shows that the
            // option chosen in the first run was kept.
            Restart();
            pad = InputSystem.AddDevice<DualShockGamepad>();
            StartProgram();
            Assert.True(pad.enabled);
        }

        [Fact]
        public void EscapeCancelsARebindAndAKeyBoundIsKeptForTheNextStart()
        {
            StartProgram();
            Type(OpenControls);
            InputAction jump = PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.PlayerActionsKeyboard.Jump;

            // Enter starts a rebind of the jump row and escape cancels it, leaving jump on space,
            // with a popup open afterwards.
            Type("enter", "escape");
            Assert.Equal("<Keyboard>/space", jump.bindings[0].effectivePath);
            Assert.True(GenericPopupWindow.IsAnyActive);

            // After enter and g, two escapes bring the menu back to the main buttons with no popup
            // left open.
            Type("enter", "g", "escape", "escape");
            Assert.False(GenericPopupWindow.IsAnyActive);
            Assert.True(Object.FindObjectOfType<MainButtonsView>().IsViewActive);

            Restart();
            StartInMainMenu();
            // Looked up again after the restart, so the assertion reads the binding loaded at this
            // start.
            jump = PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance.PlayerActionsKeyboard.Jump;
            Assert.Equal("<Keyboard>/g", jump.bindings[0].effectivePath);
        }
    }
}
