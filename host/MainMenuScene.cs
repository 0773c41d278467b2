/*
 * Builds the main menu scene in code. Build creates the event system, input objects and a canvas,
 * builds each view and popup under that canvas, and then adds MainMenuController and fills its
 * fields with them. Each builder creates child objects, adds the matching UI component, and hands
 * the children to that component through SceneKit.Set by field name. Every view and popup is left
 * inactive when built. The controls and credits popups are built once, as prefabs, in the
 * constructor, and BuildOptions passes them to the options panel, so BuildOptions is an instance
 * method while the other builders are static.
 */
using System.Collections.Generic;
using MoonscarsUI;
using MoonscarsUI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The "MainMenu" scene: the menu controller with its stacked views (main buttons, save slots,
    /// options, credits), its two confirmation popups, the UI and player input, and an event
    /// system whose input module moves the selection and submits to it. The options' controls and
    /// credits popups are prefabs that the options panel instantiates.
    /// </summary>
    public sealed class MainMenuScene
    {
        /// <summary>The save files that the three slots read and write (name.json in the data folder).</summary>
        public static readonly string[] SaveSlotNames = { "SaveSlot1", "SaveSlot2", "SaveSlot3" };

        /// <summary>
        /// Vertical gap between stacked rows in the options panel and the controls popup. For
        /// example, the thirteen options rows run from 240 down to -240.
        /// </summary>
        private const float RowStep = 40f;

        /// <summary>
        /// Set once in the constructor and then reused by each options panel that BuildOptions
        /// builds on this instance.
        /// </summary>
        private readonly GenericPopupWindow _controlsPopupPrefab;
        private readonly GenericPopupWindow _creditsPopupPrefab;

        public MainMenuScene()
        {
            // Both prefabs must exist before Build runs, because BuildOptions copies these fields
            // into the options panel.
            _controlsPopupPrefab = BuildControlsPopupPrefab();
            _creditsPopupPrefab = BuildCreditsPopupPrefab();
        }

        /// <summary>
        /// Creates objects in this order: event system, input, vibration controller, canvas with
        /// its views and popups, then the controller. The controller comes last so that every
        /// object it is given already exists.
        /// </summary>
        public void Build(Scene scene)
        {
            // The StandaloneInputModule next to the EventSystem is what moves the UI selection and
            // submits to it.
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

            GameObject input = new GameObject("Input", typeof(PlayerInputNewUI), typeof(PlayerInputNewUniversal), typeof(InputPlatformSpecificController));
            // The platform-specific controller is given the universal input component that sits on
            // the same object.
            SceneKit.Set(input.GetComponent<InputPlatformSpecificController>(), "_inputNewUniversal", input.GetComponent<PlayerInputNewUniversal>());

            new GameObject("GamepadVibration", typeof(GamepadVibrationController));

            // The canvas transform is the parent of every view and popup built below.
            GameObject canvas = SceneKit.Ui("Canvas", null, 0f, 0f, typeof(Canvas));
            MainButtonsView mainButtons = BuildMainButtons(canvas.transform);
            SaveSlotsView saveSlots = BuildSaveSlots(canvas.transform);
            OptionsView options = BuildOptions(canvas.transform);
            CreditsView credits = BuildCredits(canvas.transform);
            GenericPopupWindow popupNewGame = BuildPopup("PopupNewGame", canvas.transform, "New game", "Start a new game in this slot?");
            GenericPopupWindow popupDeleteSave = BuildPopup("PopupDeleteSave", canvas.transform, "Delete save", "Delete this save? It cannot be undone.");

            // Each SceneKit.Set below names a controller field, so these strings have to match
            // MainMenuController's own field names.
            MainMenuController controller = canvas.AddComponent<MainMenuController>();
            SceneKit.Set(controller, "_mainButtonsView", mainButtons);
            SceneKit.Set(controller, "_saveSlotsView", saveSlots);
            SceneKit.Set(controller, "_optionsView", options);
            SceneKit.Set(controller, "_creditsView", credits);
            SceneKit.Set(controller, "_popupNewGame", popupNewGame);
            SceneKit.Set(controller, "_popupDeleteSave", popupDeleteSave);
            SceneKit.Set(controller, "_musicID", "Music_MainMenu");
        }

        // ---- views ----

        private static MainButtonsView BuildMainButtons(Transform parent)
        {
            GameObject view = SceneKit.Ui("MainButtons", parent, 0f, 0f);
            // Buttons are 40 apart, at y 60, 20, -20 and -60, with Play on top.
            ButtonExpanded play = SceneKit.Button("Play", view.transform, 0f, 60f, "Play");
            ButtonExpanded options = SceneKit.Button("Options", view.transform, 0f, 20f, "Options");
            ButtonExpanded credits = SceneKit.Button("Credits", view.transform, 0f, -20f, "Credits");
            ButtonExpanded quit = SceneKit.Button("Quit", view.transform, 0f, -60f, "Quit", "UI/MainMenu/MainButtons/Quit");

            MainButtonsView mainButtons = view.AddComponent<MainButtonsView>();
            SceneKit.Set(mainButtons, "_buttonPlay", play);
            SceneKit.Set(mainButtons, "_buttonOptions", options);
            SceneKit.Set(mainButtons, "_buttonCredits", credits);
            SceneKit.Set(mainButtons, "_buttonQuit", quit);
            // Play is also passed as the view's _selectOnEnable.
            SceneKit.Set(mainButtons, "_selectOnEnable", play);
            // Built inactive, like every other view in this scene.
            view.SetActive(false);
            return mainButtons;
        }

        private static SaveSlotsView BuildSaveSlots(Transform parent)
        {
            GameObject view = SceneKit.Ui("SaveSlots", parent, 0f, 0f);
            // There is one slot per entry of SaveSlotNames, so adding a name adds a slot.
            SaveSlotButton[] slots = new SaveSlotButton[SaveSlotNames.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                // Slots step down by 60: the three names land at y 60, 0 and -60, and a fourth
                // would land at -120.
                slots[i] = BuildSaveSlot(view.transform, SaveSlotNames[i], 60f - i * 60f);
            }
            // The back hint is switched on here. The delete hint is left as Hint returns it and is
            // handed to the view as _hintDelete.
            SceneKit.Hint("HintBack", view.transform, -200f, -150f, "<sprite name=uiCancel> Back").SetActive(true);
            GameObject hintDelete = SceneKit.Hint("HintDelete", view.transform, 200f, -150f, "<sprite name=uiAlternate> Delete");

            SaveSlotsView saveSlots = view.AddComponent<SaveSlotsView>();
            SceneKit.Set(saveSlots, "_saveSlots", slots);
            SceneKit.Set(saveSlots, "_hintDelete", hintDelete);
            // The first slot's button is passed as _selectOnEnable. With an empty SaveSlotNames
            // array, this index throws.
            SceneKit.Set(saveSlots, "_selectOnEnable", slots[0].Button);
            view.SetActive(false);
            return saveSlots;
        }

        private static SaveSlotButton BuildSaveSlot(Transform parent, string saveName, float y)
        {
            // The slot root carries the Image and the ButtonExpanded. Three child groups below
            // hold its empty, existing and corrupted states.
            GameObject slot = SceneKit.Ui(saveName, parent, 0f, y, typeof(Image), typeof(ButtonExpanded));
            GameObject empty = SceneKit.Ui("Empty", slot.transform, 0f, 0f);
            SceneKit.Text("Label", empty.transform, 0f, 0f, "Empty slot");
            GameObject existing = SceneKit.Ui("Existing", slot.transform, 0f, 0f);
            // The save point name and gold texts start empty. Only the SaveSlotButton holds them,
            // as fields.
            TextMeshProUGUI savePointName = SceneKit.Text("SavePointName", existing.transform, -60f, 0f, string.Empty);
            SceneKit.Ui("GoldIcon", existing.transform, 60f, 0f, typeof(Image));
            TextMeshProUGUI gold = SceneKit.Text("Gold", existing.transform, 100f, 0f, string.Empty);
            GameObject corrupted = SceneKit.Ui("Corrupted", slot.transform, 0f, 0f);
            SceneKit.Text("Label", corrupted.transform, 0f, 0f, "Corrupted save");
            // Only the empty group stays active, so a new slot reads "Empty slot" until the button
            // shows another group.
            existing.SetActive(false);
            corrupted.SetActive(false);

            SaveSlotButton button = slot.AddComponent<SaveSlotButton>();
            SceneKit.Set(button, "_button", slot.GetComponent<ButtonExpanded>());
            SceneKit.Set(button, "_emptySaveParent", empty);
            SceneKit.Set(button, "_existingSaveParent", existing);
            SceneKit.Set(button, "_corruptedSaveParent", corrupted);
            SceneKit.Set(button, "_textLastSavePointName", savePointName);
            SceneKit.Set(button, "_textGoldOwned", gold);
            // The save name ties this button to one of the SaveSlotNames files.
            SceneKit.Set(button, "_saveName", saveName);
            return button;
        }

        private static CreditsView BuildCredits(Transform parent)
        {
            GameObject view = SceneKit.Ui("Credits", parent, 0f, 0f);
            SceneKit.Text("Text", view.transform, 0f, 0f, "Credits");
            // The scrollbar sits at x 300, to the right of the credits text.
            Scrollbar scrollbar = SceneKit.Ui("Scrollbar", view.transform, 300f, 0f, typeof(Image), typeof(Scrollbar)).GetComponent<Scrollbar>();
            // Starts at the value 1 end of its range.
            scrollbar.value = 1f;
            SceneKit.Hint("HintBack", view.transform, -200f, -150f, "<sprite name=uiCancel> Back").SetActive(true);

            CreditsView credits = view.AddComponent<CreditsView>();
            SceneKit.Set(credits, "_scrollbar", scrollbar);
            view.SetActive(false);
            return credits;
        }

        /// <summary>
        /// A yes/no popup whose OK button confirms on a press; cancel says no. Its header and body
        /// texts are what it shows when opened without texts of its own.
        /// </summary>
        internal static GenericPopupWindow BuildPopup(string name, Transform parent, string header, string body)
        {
            // The root starts with only an Image. PopupContent adds the GenericPopupWindow that
            // this method fetches on return.
            GameObject root = SceneKit.Ui(name, parent, 0f, 0f, typeof(Image));
            PopupContent(root, header, body, true);
            root.SetActive(false);
            return root.GetComponent<GenericPopupWindow>();
        }

        /// <summary>
        /// Adds the header, the body, an optional OK button and a back hint under root, then adds
        /// GenericPopupWindow and sets those children as its fields. When withOk is false, the
        /// popup's _okButton field is set to null.
        /// </summary>
        private static void PopupContent(GameObject root, string header, string body, bool withOk)
        {
            // The header sits at y 80 and the body at 40. The OK button goes below them at -40 and
            // the back hint at -150.
            TextMeshProUGUI headerText = SceneKit.Text("Header", root.transform, 0f, 80f, header);
            TextMeshProUGUI bodyText = SceneKit.Text("Body", root.transform, 0f, 40f, body);
            ButtonExpanded ok = null;
            if (withOk)
            {
                ok = SceneKit.Button("OK", root.transform, 0f, -40f, "OK");
                // The popup keeps the selection on its button.
                ok.navigation = new Navigation { mode = Navigation.Mode.None };
            }
            GameObject backHint = SceneKit.Hint("HintBack", root.transform, -200f, -150f, "<sprite name=uiCancel> Back");

            GenericPopupWindow popup = root.AddComponent<GenericPopupWindow>();
            SceneKit.Set(popup, "_headerText", headerText);
            SceneKit.Set(popup, "_bodyText", bodyText);
            SceneKit.Set(popup, "_okButton", ok);
            SceneKit.Set(popup, "_backHint", backHint);
            // Every popup built here listens with OnAction, the yes/no popups and both prefabs
            // alike.
            SceneKit.Set(popup, "_triggerListenType", GenericPopupWindow.EPlayerTriggerListenType.OnAction);
        }

        // ---- options ----

        internal OptionsView BuildOptions(Transform parent)
        {
            // Lays out the options rows top to bottom and wires them into both the OptionsView and
            // an OptionsPanelController on the same object.
            GameObject view = SceneKit.Ui("Options", parent, 0f, 0f);
            Transform t = view.transform;
            // Each row after the first lowers y before the call, because the compound assignment
            // in the argument is evaluated first. Master lands at 240, music at 200, sfx at 160,
            // and so on down to main menu at -240.
            float y = 240f;
            OptionsElementSlider master = SliderRow(t, "MasterVolume", y, "Master volume");
            OptionsElementSlider music = SliderRow(t, "MusicVolume", y -= RowStep, "Music volume");
            OptionsElementSlider sfx = SliderRow(t, "SFXVolume", y -= RowStep, "Sound effects volume");
            OptionsElementArrows language = ArrowsRow(t, "Language", y -= RowStep, "Language", false);
            OptionsElementSlider vibration = SliderRow(t, "Vibration", y -= RowStep, "Vibration");
            OptionsElementSlider shake = SliderRow(t, "ScreenShake", y -= RowStep, "Screen shake");
            OptionsElementArrows resolution = ArrowsRow(t, "Resolution", y -= RowStep, "Resolution", true);
            OptionsElementArrows windowMode = ArrowsRow(t, "WindowMode", y -= RowStep, "Window mode", true);
            OptionsElementArrows vsync = ArrowsRow(t, "VSync", y -= RowStep, "VSync", false);
            OptionsElementArrows frameCap = ArrowsRow(t, "FrameRateCap", y -= RowStep, "Frame rate cap", false);
            OptionsElementArrows psInput = ArrowsRow(t, "PlayStationInput", y -= RowStep, "PlayStation controller", false);
            OptionsElementButton controls = ButtonRow(t, "Controls", y -= RowStep, "Controls");
            OptionsElementButton mainMenu = ButtonRow(t, "MainMenu", y -= RowStep, "Main menu");
            // The hints sit at y -300, below the last row at -240.
            GameObject hintCredits = SceneKit.Hint("HintCredits", t, 200f, -300f, "<sprite name=uiAlternate> Credits");
            SceneKit.Hint("HintBack", t, -200f, -300f, "<sprite name=uiCancel> Back").SetActive(true);

            OptionsView options = view.AddComponent<OptionsView>();
            // The search includes inactive children. It finds the master row's slider, because the
            // row's highlight and label are not Selectables.
            SceneKit.Set(options, "_selectOnEnable", master.GetComponentInChildren<Selectable>(true));

            OptionsPanelController panel = view.AddComponent<OptionsPanelController>();
            SceneKit.Set(panel, "_sliderMasterVolume", master);
            SceneKit.Set(panel, "_sliderSFXVolume", sfx);
            SceneKit.Set(panel, "_sliderMusicVolume", music);
            SceneKit.Set(panel, "_sliderVibrationStrength", vibration);
            SceneKit.Set(panel, "_sliderCameraShakeStrength", shake);
            SceneKit.Set(panel, "_arrowsResolution", resolution);
            SceneKit.Set(panel, "_arrowsWindowMode", windowMode);
            SceneKit.Set(panel, "_arrowsVsync", vsync);
            SceneKit.Set(panel, "_arrowsFramerateCap", frameCap);
            SceneKit.Set(panel, "_arrowsPcNativeSupportPs", psInput);
            SceneKit.Set(panel, "_arrowsLanguage", language);
            SceneKit.Set(panel, "_buttonControls", controls);
            SceneKit.Set(panel, "_buttonMainMenu", mainMenu);
            // The main menu row is built and wired like the others, but this flag is set to false
            // in this scene.
            SceneKit.Set(panel, "_showButtonMainMenu", false);
            SceneKit.Set(panel, "_sliderUpdateSound", AudioUIDictionarySO.ESoundType.CategorySwitch);
            // The vibration check object comes from GameAssets rather than from anything built in
            // this file.
            SceneKit.Set(panel, "_vibrationCheck", GameAssets.VibrationCheck());
            SceneKit.Set(panel, "_controlsPanelPrefab", _controlsPopupPrefab);
            SceneKit.Set(panel, "_creditsPanelPrefab", _creditsPopupPrefab);
            // Lists the same thirteen rows in the top-to-bottom order they are laid out.
            SceneKit.Set(panel, "_allSelectables", new OptionsElement[]
            {
                master, music, sfx, language, vibration, shake, resolution, windowMode, vsync, frameCap, psInput, controls, mainMenu
            });
            SceneKit.Set(panel, "_hintCredits", hintCredits);
            view.SetActive(false);
            return options;
        }

        /// <summary>
        /// An options row: its highlight, label and canvas group, and the control that selects it.
        /// </summary>
        private static GameObject Row(Transform parent, string name, float y, string label, out Image highlight)
        {
            // The CanvasGroup goes on the row itself because SetElement looks it up on the
            // element's own object.
            GameObject row = SceneKit.Ui(name, parent, 0f, y, typeof(CanvasGroup));
            highlight = SceneKit.Ui("Highlight", row.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            // The highlight starts hidden.
            highlight.enabled = false;
            SceneKit.Text("Label", row.transform, -250f, 0f, label);
            return row;
        }

        /// <summary>
        /// Requires the element to sit on a row made by Row; otherwise GetComponent finds no
        /// CanvasGroup and the field is set to null.
        /// </summary>
        private static void SetElement(OptionsElement element, Image highlight, Selectable selectable)
        {
            SceneKit.Set(element, "_imageHighlight", highlight);
            SceneKit.Set(element, "_canvasGroup", element.GetComponent<CanvasGroup>());
            SceneKit.Set(element, "_interactable", selectable);
        }

        /// <summary>
        /// A slider from 0 to 10 shown in percent: left and right step it by a tenth.
        /// </summary>
        private static OptionsElementSlider SliderRow(Transform parent, string name, float y, string label)
        {
            GameObject row = Row(parent, name, y, label, out Image highlight);
            SliderExpanded slider = SceneKit.Ui("Slider", row.transform, 0f, 0f, typeof(Image), typeof(SliderExpanded)).GetComponent<SliderExpanded>();
            // Whole numbers with a max of 10, and the min left at Slider's default of 0, give
            // eleven stops. A value of 7 is seven tenths, shown as 70 percent.
            slider.wholeNumbers = true;
            slider.maxValue = 10f;
            TextMeshProUGUI value = SceneKit.Text("Value", row.transform, 250f, 0f, string.Empty);

            OptionsElementSlider element = row.AddComponent<OptionsElementSlider>();
            SetElement(element, highlight, slider);
            SceneKit.Set(element, "_valueText", value);
            SceneKit.Set(element, "_valueDisplayType", OptionsElementSlider.ELabelDisplayType.Percent);
            SceneKit.Set(element, "_slider", slider);
            return element;
        }

        /// <summary>
        /// A choice among values: left and right pick the previous or next one; a row that applies
        /// on submit shows a hint while the choice differs from what is in use.
        /// </summary>
        private static OptionsElementArrows ArrowsRow(Transform parent, string name, float y, string label, bool withApplyHint)
        {
            GameObject row = Row(parent, name, y, label, out Image highlight);
            // The arrows are a whole-number slider with no Image, and no range is set here.
            SliderExpanded slider = SceneKit.Ui("Arrows", row.transform, 0f, 0f, typeof(SliderExpanded)).GetComponent<SliderExpanded>();
            slider.wholeNumbers = true;
            TextMeshProUGUI value = SceneKit.Text("Value", row.transform, 0f, 0f, string.Empty);
            // Only the resolution and window mode rows are built with the apply hint. The other
            // arrows rows get a null _hintInput.
            GameObject hint = withApplyHint ? SceneKit.Hint("HintApply", row.transform, 250f, 0f, "<sprite name=uiSubmit> Apply") : null;

            OptionsElementArrows element = row.AddComponent<OptionsElementArrows>();
            SetElement(element, highlight, slider);
            SceneKit.Set(element, "_valueText", value);
            SceneKit.Set(element, "_slider", slider);
            SceneKit.Set(element, "_hintInput", hint);
            return element;
        }

        private static OptionsElementButton ButtonRow(Transform parent, string name, float y, string label)
        {
            // The row's own label is empty because the button carries the text.
            GameObject row = Row(parent, name, y, string.Empty, out Image highlight);
            ButtonExpanded button = SceneKit.Button("Button", row.transform, 0f, 0f, label);

            OptionsElementButton element = row.AddComponent<OptionsElementButton>();
            SetElement(element, highlight, button);
            SceneKit.Set(element, "_button", button);
            return element;
        }

        // ---- prefabs ----

        /// <summary>
        /// The controls page: a popup (saved inactive, it shows itself) with a row per control that
        /// rebinds it, the key prompt of each, and its hints. Cancel closes it.
        /// </summary>
        private static GenericPopupWindow BuildControlsPopupPrefab()
        {
            // Deactivated before any component is added, so Unity defers their Awake until an
            // instance is activated, after SceneKit.Set has filled their fields.
            GameObject root = Engine.CreatePrefab("ControlsPopup", typeof(RectTransform));
            root.SetActive(false);
            root.AddComponent<Image>();
            // With no OK button, this popup's _okButton is null.
            PopupContent(root, "Controls", string.Empty, false);
            Transform t = root.transform;

            List<OptionsElementRebindable> rows = new List<OptionsElementRebindable>();
            float y = 240f;
            // One row per entry, in the order GameAssets.Controls enumerates them, from y 240 down
            // by RowStep.
            foreach (KeyValuePair<KeysUISO.EKey, string> control in GameAssets.Controls)
            {
                rows.Add(RebindableRow(t, control.Key, control.Value, y));
                y -= RowStep;
            }
            GameObject hintMove = SceneKit.Hint("HintMove", t, -200f, -300f, "<sprite name=uiMove> Move");
            GameObject hintAssign = SceneKit.Hint("HintAssign", t, 0f, -300f, "<sprite name=uiSubmit> Assign");
            GameObject hintReset = SceneKit.Hint("HintReset", t, 200f, -300f, "<sprite name=uiAlternate> Reset all");
            // All three hints are switched on in the prefab itself.
            hintMove.SetActive(true);
            hintAssign.SetActive(true);
            hintReset.SetActive(true);

            OptionsControlsPanel panel = root.AddComponent<OptionsControlsPanel>();
            SceneKit.Set(panel, "_allRebindables", rows.ToArray());
            // An empty keyboard-only list: no row is marked keyboard-only here.
            SceneKit.Set(panel, "_keyboardOnly", new List<OptionsElementRebindable>());
            SceneKit.Set(panel, "_hintMove", hintMove);
            SceneKit.Set(panel, "_hintAssign", hintAssign);
            SceneKit.Set(panel, "_hintReset", hintReset);
            return root.GetComponent<GenericPopupWindow>();
        }

        private static OptionsElementRebindable RebindableRow(Transform parent, KeysUISO.EKey key, string label, float y)
        {
            // Each row is named after its key, so two entries with the same key give two rows with
            // the same name.
            GameObject row = Row(parent, key.ToString(), y, label, out Image highlight);
            ButtonExpanded button = SceneKit.Ui("Button", row.transform, 0f, 0f, typeof(Image), typeof(ButtonExpanded)).GetComponent<ButtonExpanded>();
            GameObject keyImage = SceneKit.Ui("KeyImage", row.transform, 150f, 0f, typeof(Image), typeof(KeyImagePlatformSpecific));
            SceneKit.Set(keyImage.GetComponent<KeyImagePlatformSpecific>(), "_image", keyImage.GetComponent<Image>());
            SceneKit.Set(keyImage.GetComponent<KeyImagePlatformSpecific>(), "_key", key);
            // The shown key and the highlight key are both the row's own key.
            SceneKit.Set(keyImage.GetComponent<KeyImagePlatformSpecific>(), "_keyHighlight", key);
            TextMeshProUGUI question = SceneKit.Text("HintQuestion", row.transform, 150f, 0f, "?");
            // The question mark shares x 150 with the key image and starts hidden.
            question.gameObject.SetActive(false);

            OptionsElementRebindable element = row.AddComponent<OptionsElementRebindable>();
            SetElement(element, highlight, button);
            SceneKit.Set(element, "_button", button);
            SceneKit.Set(element, "_key", key);
            SceneKit.Set(element, "_imagePlatformSpecific", keyImage.GetComponent<KeyImagePlatformSpecific>());
            SceneKit.Set(element, "_hintQuestion", question);
            return element;
        }

        /// <summary>
        /// The credits that the options' alternate input opens: a one-button popup.
        /// </summary>
        private static GenericPopupWindow BuildCreditsPopupPrefab()
        {
            // Deactivated before its components are added, like the controls prefab.
            GameObject root = Engine.CreatePrefab("CreditsPopup", typeof(RectTransform));
            root.SetActive(false);
            root.AddComponent<Image>();
            // Unlike the controls page, this popup keeps an OK button, and its header and body
            // both read "Credits".
            PopupContent(root, "Credits", "Credits", true);
            return root.GetComponent<GenericPopupWindow>();
        }
    }
}
