/*
 * Holds the player's game options (volumes, vibration, camera shake, frame cap, vsync, language,
 * button prompt style) in a lazily created singleton, loaded from a JSON file through
 * FileOperatorBase on first access. Load deserializes the stored struct, replaces it with defaults
 * when its FileVersion is older than the current one, and pushes the values into localization,
 * quality settings, audio and the vibration and camera controllers. The setters change only the
 * in-memory struct, and Save writes that struct out. Default options take their language from GOG
 * Galaxy when it is initialized.
 */
using Galaxy.Api;
using Newtonsoft.Json;
using System;
using UnityEngine;
using I2.Loc;
public class OptionsController
{
    /**
   * Game Options Data Structure
   */
    [Serializable]
    public struct GameOptions
    {
        //Game Volume Settings
        public float VolumeMaster;
        public float VolumeSFX;
        public float VolumeMusic;

        //Gamepad Vibration Settings
        public float VibrationStrength;

        //Camera Shake Setting
        public float CameraShakeStrength;

        //FPS Cap
        public int FrameRateCap;

        //VSync Mode
        public int VsyncCount;

        //Language Settings
        public string Language;

        //PC PS button prompts Type (true Playstation, false Xbox)
        public bool PC_NativePsInput;

        //File Data Version Number
        public int FileVersion;
    }

    //static options instance
    private static OptionsController _instance;

    //if there are no saved values available, use the default ones set up here
    private OptionsController.GameOptions _options;

    private FileOperatorBase _fileOperator;
    /// <summary>
    /// Same key for Save and Load, so both always address one stored file.
    /// </summary>
    private const string k_fileName = "GameOptions";
    /// <summary>
    /// A stored file whose FileVersion is below this is discarded; e.g. a file saved with
    /// FileVersion 0 is replaced by defaults on load.
    /// </summary>
    private const int k_file_version = 1;

    /* constructor */
    private OptionsController()
    {
        // Must be assigned before Load, which reads the file through it.
        _fileOperator = FileOperatorBase.Instance;
        
        Load();
    }

    /* properties */
    public static OptionsController Instance{
        get{
            if (_instance == null)
            {
                // First access constructs the controller and therefore loads the file; later
                // accesses reuse the same object.
                _instance = new OptionsController();
            }
            return _instance;
        }
    }

    public GameOptions Options
    {
        get
        {
            // GameOptions is a struct, so callers get a copy; editing it changes nothing stored,
            // and the setters must be used instead.
            return _options;
        }
    }

    /* methods */
    public void Save()
    {
        // Serializes the whole struct, FileVersion included, so a later Load can check the
        // version.
        string saveData = JsonConvert.SerializeObject(_options, Formatting.Indented);

        _fileOperator.Save(k_fileName, saveData);
    }

    /// <summary>
    /// Like the other setters, this only updates the in-memory value; audio, localization and
    /// controllers are updated only through SetLoadedValues during Load.
    /// </summary>
    public void SetMasterVolume(float value)
    {
        _options.VolumeMaster = value;
    }

    public void SetSFXVolume(float value)
    {
        _options.VolumeSFX = value;
    }

    public void SetMusicVolume(float value)
    {
        _options.VolumeMusic = value;
    }

    public void SetVibrationStrength(float value)
    {
        _options.VibrationStrength = value;
    }

    public void SetCameraShakeStrength(float value)
    {
        _options.CameraShakeStrength = value;
    }

    public void SetFrameRateCap(int value)
    {
        _options.FrameRateCap = value;
    }

    public void SetVsyncCount(int value)
    {
        _options.VsyncCount = value;
    }

    public void SetLanguage(string language)
    {
        _options.Language = language;
    }

    public void SetPcNativePsInput(bool value)
    {
        _options.PC_NativePsInput = value;
    }

    public void CallLoad()
    {
        // Re-reads the file, discarding any setter changes not yet saved; with no file it resets
        // to defaults without applying them.
        Load();
    }
    
    private void Load()
    {
        //  try to load options from file
        if (_fileOperator.CheckFileExists(k_fileName))
        {
            // A JSON object lacking FileVersion deserializes with 0 there, which is below
            // k_file_version and so falls back to defaults.
            string jsonFileData;

            // load the data from the file
            jsonFileData = _fileOperator.Load(k_fileName);

            //retrieve data from file
            _options = JsonConvert.DeserializeObject<OptionsController.GameOptions>(jsonFileData);

            //check the file
            if (_options.FileVersion < k_file_version)
            {
                //player save file is the wrong version
                _options = GenerateDefaultOptions();
            }

            //call any setup and that needs to occur (i.e. setting volumes)
            SetLoadedValues(_options);
        }
        else
        {
            // if there is no saved file use the defaults
            _options = GenerateDefaultOptions();

        }
    }

    /// <summary>
    /// Copies the options back through the setters, then applies them to the engine systems that
    /// read them.
    /// </summary>
    private void SetLoadedValues(OptionsController.GameOptions LoadedgameOptions)
    {
        // Load passes _options itself by value, so these calls write back the same values it
        // already holds.
        SetPcNativePsInput(LoadedgameOptions.PC_NativePsInput);
        SetLanguage(LoadedgameOptions.Language);
        SetVsyncCount(LoadedgameOptions.VsyncCount);
        SetMasterVolume(LoadedgameOptions.VolumeMaster);
        SetSFXVolume(LoadedgameOptions.VolumeSFX);
        SetMusicVolume(LoadedgameOptions.VolumeMusic);
        SetVibrationStrength(LoadedgameOptions.VibrationStrength);
        SetCameraShakeStrength(LoadedgameOptions.CameraShakeStrength);

        // The language string must match a language name known to I2 Localization.
        LocalizationManager.CurrentLanguage = LoadedgameOptions.Language;
        // In Unity, 0 turns vsync off and 1 syncs to every vertical blank.
        QualitySettings.vSyncCount = LoadedgameOptions.VsyncCount;
        
        AudioController.SetGlobalVolume(LoadedgameOptions.VolumeMaster);
        // Category names must match categories set up in the audio controller.
        AudioController.SetCategoryVolume("SFX_Master", LoadedgameOptions.VolumeSFX);
        AudioController.SetCategoryVolume("Music_Master", LoadedgameOptions.VolumeMusic);

        // Unity's object check is false for a missing or destroyed controller, in which case the
        // value is stored but not applied here.
        if (Singleton<GamepadVibrationController>.Instance)
        {
            Singleton<GamepadVibrationController>.Instance.Strength = LoadedgameOptions.VibrationStrength;
        }
        if (Singleton<CameraController>.Instance)
        {
            Singleton<CameraController>.Instance.CameraShakeStrengthFromOptions = LoadedgameOptions.CameraShakeStrength;
        }
    }

    private GameOptions GenerateDefaultOptions()
    {
        // FileVersion is set to the current version so saved defaults pass the version check on
        // the next load; Language starts as the first localization language and may be overridden
        // below.
        GameOptions newOptions = new GameOptions
        {
            VolumeMaster = 1f,
            VolumeSFX = 1f,
            VolumeMusic = 1f,
            VibrationStrength = 1f,
            CameraShakeStrength = 1f,
            FrameRateCap = 60,
            VsyncCount = 0,
            Language = LocalizationManager.GetAllLanguages(true)[0],
            PC_NativePsInput = false,
            FileVersion = k_file_version
        };

        // Attempt to get the system language from GOG Galaxy
        if (GogGalaxyManager.IsInitialized())
        {
            Debug.Log("GOG initialised - attempting to retrieve language");

            try
            {
                // The result is matched by case-sensitive substring in the order below, so the
                // first match wins; e.g. "english" gives "English".
                string language = Galaxy.Api.GalaxyInstance.Apps().GetCurrentGameLanguage();
                if (language != null)
                {
                    Debug.Log($"OptionsController::GenerateDefaultOptions() - GOG: detected language: {language}");

                    if (language.Contains("english"))
                    {
                        newOptions.Language = "English";
                    }
                    else if (language.Contains("spanish"))
                    {
                        // Any Spanish variant maps to the Latin American localization.
                        newOptions.Language = "Spanish (Latin Americas)";
                    }
                    else if (language.Contains("german"))
                    {
                        newOptions.Language = "German";
                    }
                    else if (language.Contains("french"))
                    {
                        newOptions.Language = "French";
                    }
                    else if (language.Contains("japanese"))
                    {
                        newOptions.Language = "Japanese";
                    }
                    else if (language.Contains("chinese"))
                    {
                        newOptions.Language = "Chinese (Simplified)";
                    }
                    else
                    {
                        // An unmatched language keeps the first localization language.
                        Debug.LogWarning($"OptionsController::GenerateDefaultOptions() - GOG: was able to get language, but can't match: {language}");
                    }
                }
                else
                {
                    Debug.LogWarning($"OptionsController::GenerateDefaultOptions() - GOG: Unable to get language, string is null");
                }

            }
            catch (GalaxyInstance.Error e)
            {
                // On an SDK error the first localization language is kept.
                Debug.LogWarning($"OptionsController::GenerateDefaultOptions() - GOG: Unable to get language for reason: {e}");
            }
        }
        else
        {
            Debug.LogWarning("GOG not initialised");
        }

        // Returned options are not applied here; Load applies them only when replacing an outdated
        // file.
        return newOptions;
    }
    
}
