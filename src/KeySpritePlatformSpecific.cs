/*
 * Shows the sprite for one input key that matches the current input platform, redrawing it when
 * enabled and whenever the platform changes while it is enabled.
 */
using UnityEngine;

public class KeySpritePlatformSpecific : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _image;
    [SerializeField]
    private KeysUISO.EKey _key;

    private void UpdateImage()
    {
        _image.sprite = AssetDatabaseSO.Instance.KeysUI.GetSprite(_key, InputPlatformSpecificController.Instance.CurrentPlatform);
    }

    /// <summary>
    /// Ignores the passed platform and rereads CurrentPlatform through UpdateImage.
    /// </summary>
    private void Instance_OnPlatformInputchanged(Constants.EPlatform obj)
    {
        UpdateImage();
    }

    private void OnEnable()
    {
        UpdateImage();
        InputPlatformSpecificController.Instance.OnInputPlatformChangedAction += Instance_OnPlatformInputchanged;
    }

    private void OnDisable()
    {
        InputPlatformSpecificController.Instance.OnInputPlatformChangedAction -= Instance_OnPlatformInputchanged;
    }
}
