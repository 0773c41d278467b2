/*
 * Drives the in-game options screen. OnEnable reads the stored values from the options singleton,
 * fills each slider and arrow selector, and subscribes handlers to their change and submit events.
 * Each handler applies the choice at once to Unity's audio, screen, quality or localization
 * settings, writes it back to the options store and usually plays a UI sound. Resolution and
 * window mode only change the screen on submit; browsing them just toggles an input hint. Update
 * polls the screen size and fullscreen mode so those lists follow changes made outside the panel,
 * and OnDisable unsubscribes everything and saves options and input bindings.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace MoonscarsUI
{
    public class OptionsPanelController : MonoBehaviour
    {
        [SerializeField] private OptionsElementSlider _sliderMasterVolume = null;
        [SerializeField] private OptionsElementSlider _sliderSFXVolume = null;
        [SerializeField] private OptionsElementSlider _sliderMusicVolume = null;
        [SerializeField] private OptionsElementSlider _sliderVibrationStrength = null;
        [SerializeField] private Localize _sliderVibrationLocalize = null;
        [SerializeField] private string _sliderVibrationTermSwitch = default;
        [SerializeField] private string _sliderVibrationTermPs = default;
        [SerializeField] private OptionsElementSlider _sliderCameraShakeStrength = null;
        [SerializeField] private OptionsElementArrows _arrowsResolution = null;
        [SerializeField] private OptionsElementArrows _arrowsWindowMode = null;
        [SerializeField] private OptionsElementArrows _arrowsVsync = null;
        [SerializeField] private OptionsElementArrows _arrowsFramerateCap = null;
        [SerializeField] private OptionsElementArrows _arrowsPcNativeSupportPs = null;
        [SerializeField] private OptionsElementArrows _arrowsLanguage = null;
        [SerializeField] private OptionsElementButton _buttonControls = null;
        [SerializeField] private OptionsElementButton _buttonMainMenu = null;
        /// <summary>
        /// When false, OnEnable hides the main-menu button and never subscribes its submit handler,
        /// so OnDisable checks the same flag before unsubscribing.
        /// </summary>
        [SerializeField] private bool _showButtonMainMenu = false;
        [Space]
        [SerializeField] private AudioUIDictionarySO.ESoundType _sliderUpdateSound = default;
        /// <summary>
        /// Vibration curve played as a preview whenever the vibration slider moves or is submitted.
        /// </summary>
        [SerializeField] private GamepadVibrationSO.VibrationCurve _vibrationCheck = default;
        [Space]
        [SerializeField] private GenericPopupWindow _controlsPanelPrefab = null;
        [SerializeField] private GenericPopupWindow _creditsPanelPrefab = null;
        [Space]
        [SerializeField] private OptionsElement[] _allSelectables = null;
        [SerializeField] private GameObject _hintCredits = null;

        private OptionsController _optionsController;
        
        // Resolution
        private List<Resolution> _availableResolutions;
        /// <summary>
        /// Index of the live screen size within _availableResolutions. It stays -1 until
        /// InitResolutionList finds a match, and it keeps its previous value whenever no match is
        /// found.
        /// </summary>
        private int _currentResolutionIndex = -1;
        
        /// <summary>
        /// Screen size sampled each frame in Update and compared with _previousResCatch to detect
        /// resizes made outside the panel.
        /// </summary>
        private Vector2 _currentResCatch;
        private Vector2 _previousResCatch;
       
        // FullScreenMode
        List<FullScreenMode> _availableWindowModes = new List<FullScreenMode>()
        {
            FullScreenMode.ExclusiveFullScreen,
            FullScreenMode.FullScreenWindow,
            FullScreenMode.Windowed
        };
        /// <summary>
        /// Position of Screen.fullScreenMode in _availableWindowModes, so the order of that list is
        /// the order shown by the arrows.
        /// </summary>
        private int _currentWindowModeIndex;
        
        /// <summary>
        /// Last fullscreen mode seen by Update. When it differs from Screen.fullScreenMode, the
        /// window-mode list is rebuilt.
        /// </summary>
        private FullScreenMode _previousWindowModeCatch;

        // Vsync
        List<int> _availableVsyncCounts = new List<int>()
        { 0, 1, 2 };
        /// <summary>
        /// Index into _availableVsyncCounts, whose entries equal their indices, so index 2 means
        /// QualitySettings.vSyncCount 2.
        /// </summary>
        private int _currentVsyncIndex;
        
        // Fps cap
        List<string> _availableFramerateCaps = new List<string>()
        {
            k_unlimitedFramerateCap,
            "60",
            "90",
            "120",
            "144",
            "165",
            "240",
        };
        /// <summary>
        /// The unlimited entry is a localization term rather than a number. OnFpsCapChanged maps it
        /// to a targetFrameRate of -1 and parses the other entries as integers, so "144" gives 144.
        /// </summary>
        private const string k_unlimitedFramerateCap = "UI/Options/FPScap_Unlimited";

        // PC native ds
        private int _currentPcNativeSupportPs = 0;
        
        // Language
        List<string> _availableLanguages;

        /// <summary>
        /// Element that last raised OnSelected; the credits popup returns focus to it when closed.
        /// </summary>
        private OptionsElement _lastSelected;

        /// <summary>
        /// Rebuilds the resolution selector from Screen.resolutions. It is called on enable, after
        /// a submit, and whenever Update sees the screen size change.
        /// </summary>
        void InitResolutionList()
        {
            _availableResolutions = new List<Resolution>(Screen.resolutions);
            for (int i = 0; i < _availableResolutions.Count; i++)
            {
                var baseRes = _availableResolutions[i];
                // Walking j backwards lets RemoveAt drop later entries with the same width and
                // height without skipping any, so the first occurrence is kept. For example,
                // [1920x1080@60, 1920x1080@144, 1280x720@60] becomes [1920x1080@60, 1280x720@60].
                for (int j = _availableResolutions.Count - 1; j > i; j--)
                {
                    var otherRes = _availableResolutions[j];
                    if(otherRes.width == baseRes.width && otherRes.height == baseRes.height)
                        _availableResolutions.RemoveAt(j);
                }
            }

            // resStrings is indexed in step with _availableResolutions, so an arrow index maps
            // straight back to a Resolution in OnResolutionSubmit.
            string[] resStrings = new string[_availableResolutions.Count];

            string textOutput = string.Empty;
            for (int i = 0; i < _availableResolutions.Count; i++)
            {
                var availRes = _availableResolutions[i];
                var availString = string.Format("{0} x {1}", availRes.width, availRes.height);
                resStrings[i] = availString;
                textOutput += availString + "\n";
            }
            
            Debug.Log(textOutput);

            int currentResIndex = 0;
            
            // Built only for the log line below; matching uses Screen.width and Screen.height
            // directly.
            var curRes = new Resolution
            {
                height = Screen.height,
                width = Screen.width,
                refreshRate = Screen.currentResolution.refreshRate
            };

            Debug.Log(string.Format("Current resolution: {0}", curRes.ToString()));

            bool currentResFound = false;

            int oldResIndex = 1;

            // Stops at the first entry matching the live width and height. Refresh rate plays no
            // part, since the list is already unique by size.
            for (int i = 0; i < _availableResolutions.Count && !currentResFound; ++i)
            {
                var availRes = _availableResolutions[i];
                if (availRes.width == Screen.width 
                    && availRes.height == Screen.height)
                {
                    currentResFound = true;
                    oldResIndex = i;
                }
            }

            // If no entry matches, the selector starts at index 0 and _currentResolutionIndex
            // keeps its older value, so the hint check below compares against that older index.
            if (currentResFound)
            {
                currentResIndex = _currentResolutionIndex = oldResIndex;
                Debug.Log("found current resolution at index: " + currentResIndex);
            }
            
            _arrowsResolution.SetValueList(
                resStrings, 
                currentResIndex);
            // The input hint marks that the shown entry differs from the applied resolution and
            // must be submitted to take effect.
            _arrowsResolution.ShowHintInput(currentResIndex != _currentResolutionIndex);
        }

        /// <summary>
        /// Builds the window-mode selector from label terms looked up per FullScreenMode and points
        /// it at the current mode. It is called on enable, after a submit, and when Update sees the
        /// mode change.
        /// </summary>
        void InitWindowModeList()
        {
            var currentMode = Screen.fullScreenMode;
            Debug.Log("Current FullScreenMode: " + currentMode);
            
            string[] fullModeStrings = new string[_availableWindowModes.Count];
            for (int i = 0; i < _availableWindowModes.Count; i++)
            {
                fullModeStrings[i] = Constants.Localization.FullcreenModeLabelTerms[_availableWindowModes[i]];
            }
            
            // IndexOf returns -1 when the current mode, such as FullScreenMode.MaximizedWindow, is
            // not among the three offered modes.
            _currentWindowModeIndex = _availableWindowModes.IndexOf(currentMode);

            _arrowsWindowMode.SetValueList(
                fullModeStrings,
                _currentWindowModeIndex);
            _arrowsWindowMode.ShowHintInput(_currentWindowModeIndex != _availableWindowModes.IndexOf(Screen.fullScreenMode));
        }

        /// <summary>
        /// Points the VSync selector at the entry whose index equals QualitySettings.vSyncCount;
        /// the three label terms follow the order of _availableVsyncCounts.
        /// </summary>
        void InitVsyncList()
        {
            Debug.Log("OptionsPanelController - InitVsyncList() ");
            var curVsyncCount = QualitySettings.vSyncCount;
            Debug.Log("Current vsync count: " + curVsyncCount);

            _currentVsyncIndex = _availableVsyncCounts.IndexOf(curVsyncCount);

            string[] vsyncLabelTerms = new string[]
            {
                "UI/Options/Disabled",
                "UI/Options/Enabled",
                "UI/Options/VSyncEnabledDouble",
            };

            _arrowsVsync.SetValueList(vsyncLabelTerms, _currentVsyncIndex);
        }

        /// <summary>
        /// Selects the cap matching Application.targetFrameRate, with -1 shown as the unlimited
        /// term. A value not in the list, such as 75, logs a warning and falls back to index 0, the
        /// unlimited entry.
        /// </summary>
        void InitFpsCapList()
        {
            var currentCap = Application.targetFrameRate;
            Debug.Log("current cap: " + currentCap);

            int currentCapIndex = 0;
            var curCapString = currentCap == -1
                ? k_unlimitedFramerateCap
                : currentCap.ToString();
            if (_availableFramerateCaps.Contains(curCapString))
            {
                currentCapIndex = _availableFramerateCaps.IndexOf(curCapString);
            }
            else
            {
                Debug.LogWarning("Couldn't find fps cap in list: " + currentCap);
            }

            _arrowsFramerateCap.SetValueList(
                _availableFramerateCaps.ToArray(),
                currentCapIndex);
        }

        /// <summary>
        /// The stored PC_NativePsInput flag maps to index 1 when true and 0 when false;
        /// OnPcNativeSupportPsChanged reverses the same mapping.
        /// </summary>
        void InitPcNativeSupportPs()
        {
            string[] choiceTerms = new string[]
            {
                "UI/Options/Disabled",
                "UI/Options/Enabled",
            };

            _currentPcNativeSupportPs = _optionsController.Options.PC_NativePsInput ? 1 : 0;
            _arrowsPcNativeSupportPs.SetValueList(choiceTerms, _currentPcNativeSupportPs);
        }

        void InitLanguageList()
        {
            Debug.Log("OptionsPanelController - InitLanguageList() ");
            _availableLanguages = new List<string>(
                LocalizationManager.GetAllLanguages(true));

            var currentLanguage = LocalizationManager.CurrentLanguage;

            // The choice index is taken before the loop below replaces each language name with its
            // label term, because afterwards the current language name no longer appears in the
            // list.
            var languageChoiceIndex = _availableLanguages.IndexOf(currentLanguage);

            for (int i = 0; i < _availableLanguages.Count; ++i)
            {
                _availableLanguages[i] = Constants.Localization.LanguageLabelTerms[_availableLanguages[i]];
            }

            _arrowsLanguage.SetValueList(_availableLanguages.ToArray(), languageChoiceIndex);
        }

        /// <summary>
        /// The volume handlers apply the value to the audio system at once and also store it, so
        /// the change is heard while dragging and is persisted by the Save call in OnDisable.
        /// </summary>
        private void OnMasterVolumeChanged(float value)
        {
            AudioController.SetGlobalVolume(value);
            _optionsController.SetMasterVolume(value);
            UISoundPlayer.PlayUISound(_sliderUpdateSound);
        }

        private void OnSFXVolumeChanged(float value)
        {
            AudioController.SetCategoryVolume("SFX_Master", value);
            _optionsController.SetSFXVolume(value);

            UISoundPlayer.PlayUISound(_sliderUpdateSound);
        }
        private void OnMusicVolumeChanged(float value)
        {
            AudioController.SetCategoryVolume("Music_Master", value);
            _optionsController.SetMusicVolume(value);

            UISoundPlayer.PlayUISound(_sliderUpdateSound);
        }
        
        /// <summary>
        /// Sets the controller strength before playing the preview curve, so the test rumble uses
        /// the new value.
        /// </summary>
        private void OnVibrationChanged(float value)
        {
            _optionsController.SetVibrationStrength(value);
            UISoundPlayer.PlayUISound(_sliderUpdateSound);

            GamepadVibrationController.Instance.Strength = value;
            GamepadVibrationController.Instance.RunVibration(_vibrationCheck, true);
        }

        private void OnCameraShakeChanged(float value)
        {
            _optionsController.SetCameraShakeStrength(value);

            UISoundPlayer.PlayUISound(_sliderUpdateSound);

            CameraController cam = CameraController.Instance;

            // The camera singleton can be null, in which case only the stored value changes.
            if(cam != null)
            {
                cam.CameraShakeStrengthFromOptions = value;
            }
        }
        
        /// <summary>
        /// Submitting the vibration slider replays the preview without changing the strength.
        /// </summary>
        private void OnVibrationSubmitted(float value)
        {
            GamepadVibrationController.Instance.RunVibration(_vibrationCheck, true);
        }

        /// <summary>
        /// Browsing resolutions only toggles the hint; nothing is applied until OnResolutionSubmit.
        /// </summary>
        private void OnResolutionChanged(int index, string name)
        {
            Debug.Log(string.Format("Chosen res changed with index {0} and value <{1}>", index, name));
            _arrowsResolution.ShowHintInput(index != _currentResolutionIndex);
            UISoundPlayer.PlayUISound(_sliderUpdateSound);
        }
        
        private void OnResolutionSubmit(int index, string name)
        {
            Debug.Log("OptionsPanelController::OnResolutionSubmit()" + index +" "+ name);
            Debug.Log("current: " + _currentResolutionIndex);
            // Submitting the entry that is already applied does nothing.
            if (index == _currentResolutionIndex) 
                return;
            
            Debug.Log(string.Format("Submitted res at index {0} with value <{1}>", index, name));
            
            var chosenRes = _availableResolutions[index];
            // Keeps the current fullscreen mode and changes only the size.
            Screen.SetResolution(chosenRes.width, chosenRes.height, Screen.fullScreenMode);  
            
            // Rebuilding reselects whichever entry matches Screen.width and Screen.height at this
            // moment; Update rebuilds again once it sees the size differ from _previousResCatch.
            InitResolutionList();
        }

        /// <summary>
        /// As with resolution, browsing window modes only toggles the hint until the choice is
        /// submitted.
        /// </summary>
        private void OnWindowModeChanged(int index, string name)
        {
            Debug.Log(string.Format("Chosen window mode with index {0} and name {1}", index, name));
            
            _arrowsWindowMode.ShowHintInput(index != _currentWindowModeIndex);
            
            UISoundPlayer.PlayUISound(_sliderUpdateSound);
        }

        private void OnWindowModeSubmit(int index, string name)
        {
            if (index == _currentWindowModeIndex)
                return;
            
            Debug.Log(string.Format("Submitting window mode at index {0} and name {1}", index, name));
            Screen.fullScreenMode = _availableWindowModes[index];
            
            _currentWindowModeIndex = index;
            
            // Rebuilding re-derives _currentWindowModeIndex from Screen.fullScreenMode, and Update
            // rebuilds again when the mode differs from _previousWindowModeCatch.
            InitWindowModeList();
        }

        /// <summary>
        /// VSync is applied on every change rather than on submit, and the stored count is read
        /// back from QualitySettings after the assignment.
        /// </summary>
        private void OnVsyncCountChanged(int index, string name)
        {
            Debug.Log(string.Format("Chosen VSync with index {0} and name {1}", index, name));
            
            QualitySettings.vSyncCount = _availableVsyncCounts[index];
            _currentVsyncIndex = index;
            _optionsController.SetVsyncCount(QualitySettings.vSyncCount);

            InitVsyncList();

            // Unity ignores Application.targetFrameRate while vSyncCount is above zero, so the cap
            // selector is only usable with VSync disabled, index 0.
            _arrowsFramerateCap.SetInteractable(_currentVsyncIndex == 0);
            
            UISoundPlayer.PlayUISound(_sliderUpdateSound);
        }

        private void OnFpsCapChanged(int index, string name)
        {
            Debug.Log(string.Format("Chosen fps cap with index {0} and name {1}", index, name));

            // The unlimited term and any name that fails to parse both become -1, Unity's value
            // for no cap, while "60" becomes 60.
            if (name == k_unlimitedFramerateCap)
            {
                Application.targetFrameRate = -1;
            }
            else
            {
                Application.targetFrameRate = int.TryParse(name, out int value) 
                    ? value
                    : -1;
            }

            Debug.Log(string.Format("new cap: {0}", Application.targetFrameRate));

            _optionsController.SetFrameRateCap(Application.targetFrameRate);
            
            UISoundPlayer.PlayUISound(_sliderUpdateSound);
        }

        /// <summary>
        /// Index 0 turns the PC native Ps input flag off and any other index turns it on. The flag
        /// is stored and passed to InputDualShockDisabler right away, and no UI sound is played
        /// here.
        /// </summary>
        private void OnPcNativeSupportPsChanged(int index, string name)
        {
            _currentPcNativeSupportPs = index;

            var pcNativeSupport = index != 0;
            _optionsController.SetPcNativePsInput(pcNativeSupport);

            InputDualShockDisabler.Instance.SetDevicesEnabledPS(pcNativeSupport);
        }
        
        private void OnLanguageChanged(int index, string name)
        {
            Debug.Log(string.Format("Chosen Language with index {0} and name {1}", index, name));

            // The index is applied to a fresh GetAllLanguages(true) result, which relies on it
            // having the same order as the list built in InitLanguageList.
            var availableLanguages = LocalizationManager.GetAllLanguages(true);
            LocalizationManager.CurrentLanguage = availableLanguages[index];
            _optionsController.SetLanguage(availableLanguages[index]);

            UISoundPlayer.PlayUISound(_sliderUpdateSound);

            // trigger forced localize updates because of text resizing in ElementArrows which uses a LayoutGroup
            _arrowsResolution.UpdateText();
            _arrowsLanguage.UpdateText();
            _arrowsVsync.UpdateText();
            _arrowsWindowMode.UpdateText();
            _arrowsFramerateCap.UpdateText();
            _arrowsPcNativeSupportPs.UpdateText();
            _sliderCameraShakeStrength.UpdateFont();
            _sliderMasterVolume.UpdateFont();
            _sliderMusicVolume.UpdateFont();
            _sliderSFXVolume.UpdateFont();
            _sliderVibrationStrength.UpdateFont();
        }

        /// <summary>
        /// Falls back to loading build index 0 directly when no SceneController instance exists.
        /// </summary>
        private void OnMainMenuButtonSubmit()
        {
            if (SceneController.Instance != null)
            {
                SceneController.Instance.GoToMainMenu();
            }
            else
            {
                Debug.LogError("OptionsPanelController::OnMainMenuButtonSubmit() - SceneController has no Instance! Fallback force scene change.");
                SceneManager.LoadScene(0);
            }
        }
        
        /// <summary>
        /// Locks every listed element so input cannot reach the options behind the popup. The close
        /// callback destroys the popup, unlocks the elements and returns focus to the controls
        /// button.
        /// </summary>
        private void OnControlsButtonSubmit()
        {
            foreach (var elem in _allSelectables)
            {
                elem.SetInteractable(false);
            }
        
            var controlsPopup = Instantiate(_controlsPanelPrefab, transform);
            controlsPopup.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            controlsPopup.ShowYesNo(null, null, null, () =>
            {
                Destroy(controlsPopup.gameObject);
                foreach (var elem in _allSelectables)
                {
                    elem.SetInteractable(true);
                }
                
                _buttonControls.Select();
            });
        }

        /// <summary>
        /// The alternate input opens the credits unless a popup is already active, which keeps
        /// popups from stacking.
        /// </summary>
        private void OnAlternateButtonInput()
        {
            if(GenericPopupWindow.IsAnyActive == true)
                return;
            
            var creditsPopup = Instantiate(_creditsPanelPrefab, transform);
            creditsPopup.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            creditsPopup.ShowSimple(null, null, () =>
            {
                Destroy(creditsPopup.gameObject);
                // _lastSelected is set through OnElementSelected, so focus returns to the element
                // that was active before the credits opened.
                _lastSelected.Select();
            });
        }

        private void OnElementSelected(OptionsElement obj) => _lastSelected = obj;

        #region Unity Lifecycle

        /// <summary>
        /// The options singleton is cached here for OnEnable, the handlers and OnDisable; it has to
        /// exist by the time this Awake runs.
        /// </summary>
        void Awake()
        {
            _optionsController = OptionsController.Instance;
        }

        /// <summary>
        /// Stored values are pushed into each control before its handler is subscribed, so any
        /// change event raised by that assignment reaches no handler here.
        /// </summary>
        void OnEnable()
        {
            PlayerInputNewUI.Instance.OnAlternatePressed += OnAlternateButtonInput;

            for(int i = 0; i < _allSelectables.Length; ++i)
            {
                _allSelectables[i].OnSelected += OnElementSelected;
            }

            if(_hintCredits != null)
            {
                _hintCredits.SetActive(true);
            }

            var options = _optionsController.Options;
            
            _sliderMasterVolume.SliderValue01 = options.VolumeMaster;
            _sliderMasterVolume.OnSliderChanged += OnMasterVolumeChanged;

            _sliderSFXVolume.SliderValue01 = options.VolumeSFX;
            _sliderSFXVolume.OnSliderChanged += OnSFXVolumeChanged;

            _sliderMusicVolume.SliderValue01 = options.VolumeMusic;
            _sliderMusicVolume.OnSliderChanged += OnMusicVolumeChanged;

            _sliderVibrationStrength.SliderValue01 = options.VibrationStrength;
            _sliderVibrationStrength.OnSliderChanged += OnVibrationChanged;
            _sliderVibrationStrength.OnSubmitted += OnVibrationSubmitted;

            _sliderCameraShakeStrength.SliderValue01 = options.CameraShakeStrength;
            _sliderCameraShakeStrength.OnSliderChanged += OnCameraShakeChanged;
            
            InitResolutionList();
            _arrowsResolution.OnValueChanged += OnResolutionChanged;
            _arrowsResolution.OnSubmitted += OnResolutionSubmit;
            // Seeding both catches with the current size keeps Update from rebuilding on the first
            // frame; the window-mode catch below is seeded for the same reason.
            _previousResCatch = _currentResCatch = new Vector2(Screen.width, Screen.height);

            InitWindowModeList();
            _arrowsWindowMode.OnValueChanged += OnWindowModeChanged;
            _arrowsWindowMode.OnSubmitted += OnWindowModeSubmit;
            _previousWindowModeCatch = Screen.fullScreenMode;

            InitVsyncList();
            _arrowsVsync.OnValueChanged += OnVsyncCountChanged;

            InitFpsCapList();
            _arrowsFramerateCap.OnValueChanged += OnFpsCapChanged;
            // Same rule as in OnVsyncCountChanged: the cap can only be edited while VSync is off.
            _arrowsFramerateCap.SetInteractable(_currentVsyncIndex == 0);

            InitPcNativeSupportPs();
            _arrowsPcNativeSupportPs.OnValueChanged += OnPcNativeSupportPsChanged;

            InitLanguageList();
            _arrowsLanguage.OnValueChanged += OnLanguageChanged;

            _buttonMainMenu.gameObject.SetActive(_showButtonMainMenu);
            if (_showButtonMainMenu)
            {
                _buttonMainMenu.OnSubmitted += OnMainMenuButtonSubmit;
            }

            _buttonControls.OnSubmitted += OnControlsButtonSubmit;
        }

        /// <summary>
        /// Removes every subscription made in OnEnable, under the same conditions, so enabling the
        /// panel again does not add each handler twice.
        /// </summary>
        void OnDisable()
        {
            PlayerInputNewUI.Instance.OnAlternatePressed -= OnAlternateButtonInput;

            for (int i = 0; i < _allSelectables.Length; ++i)
            {
                _allSelectables[i].OnSelected -= OnElementSelected;
            }

            if (_hintCredits != null)
            {
                _hintCredits.SetActive(false);
            }

            _sliderMasterVolume.OnSliderChanged -= OnMasterVolumeChanged;
            _sliderSFXVolume.OnSliderChanged -= OnSFXVolumeChanged;
            _sliderMusicVolume.OnSliderChanged -= OnMusicVolumeChanged;
            _sliderVibrationStrength.OnSliderChanged -= OnVibrationChanged;
            _sliderVibrationStrength.OnSubmitted -= OnVibrationSubmitted;
            _sliderCameraShakeStrength.OnSliderChanged -= OnCameraShakeChanged;

            _arrowsResolution.OnValueChanged -= OnResolutionChanged;
            _arrowsResolution.OnSubmitted -= OnResolutionSubmit;

            _arrowsWindowMode.OnValueChanged -= OnWindowModeChanged;
            _arrowsWindowMode.OnSubmitted -= OnWindowModeSubmit;
            
            _arrowsVsync.OnValueChanged -= OnVsyncCountChanged;
            _arrowsFramerateCap.OnValueChanged -= OnFpsCapChanged;
            _arrowsPcNativeSupportPs.OnValueChanged -= OnPcNativeSupportPsChanged;
            
            _arrowsLanguage.OnValueChanged -= OnLanguageChanged;
            
            if (_showButtonMainMenu)
            {
                _buttonMainMenu.OnSubmitted -= OnMainMenuButtonSubmit;
            }

            _buttonControls.OnSubmitted -= OnControlsButtonSubmit;

            // make sure the options have been saved when we
            // exit the options panel.
            _optionsController.Save();
            // The input singleton may be null, in which case the bindings save is skipped.
            PlayerInputNewUniversal.Instance?.SaveToFile();
        }

        /// <summary>
        /// Polls every frame because the screen size and fullscreen mode can change outside this
        /// panel, and the selectors must track the applied values.
        /// </summary>
        void Update()
        {
            _currentResCatch.x = Screen.width;
            _currentResCatch.y = Screen.height;

            if (_currentResCatch.x != _previousResCatch.x
                || _currentResCatch.y != _previousResCatch.y)
            {
                // The new size is recorded before rebuilding, so each change triggers only one
                // rebuild.
                _previousResCatch = _currentResCatch;
                InitResolutionList();
            }

            if (_previousWindowModeCatch != Screen.fullScreenMode)
            {
                InitWindowModeList();
                _previousWindowModeCatch = Screen.fullScreenMode;
            }
        }

        #endregion
    }
}
