/*
 * Each component pushes one saved option from OptionsController.Instance into the engine, audio or
 * localization system whenever it is enabled. Toggling the object therefore re-applies the current
 * value, and the options controller must exist before these objects are enabled.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class OptionsLoaderAudio : MonoBehaviour
{
    private void OnEnable()
    {
        OptionsController.GameOptions options = OptionsController.Instance.Options;
        AudioController.SetGlobalVolume(options.VolumeMaster);
        AudioController.SetCategoryVolume("SFX_Master", options.VolumeSFX);
        AudioController.SetCategoryVolume("Music_Master", options.VolumeMusic);
    }
}

public class OptionsLoaderFramerateCap : MonoBehaviour
{
    private void OnEnable()
    {
        Application.targetFrameRate = OptionsController.Instance.Options.FrameRateCap;
    }
}

public class OptionsLoaderLanguage : MonoBehaviour
{
    private void OnEnable()
    {
        LocalizationManager.CurrentLanguage = OptionsController.Instance.Options.Language;
    }
}

public class OptionsLoaderVsync : MonoBehaviour
{
    private void OnEnable()
    {
        // Unity ignores targetFrameRate while vSyncCount is non-zero, so the framerate-cap loader
        // only takes effect when vsync is off.
        QualitySettings.vSyncCount = OptionsController.Instance.Options.VsyncCount;
    }
}
