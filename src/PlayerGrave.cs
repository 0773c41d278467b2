/*
 * Represents a saved grave that the player absorbs by holding the use action at it. Init copies
 * the position and amounts from a save record. Completing a hold on the trigger calls OnPlayerUse,
 * which announces the grave, adds the stored bone powder to the inventory with a message, spawns
 * the pickup effect, plays the pickup sound and raises OnGraveAbsorbed. A looping sound starts
 * each time the object is enabled and stops when it is disabled or when DisableSound is called.
 */
using System;
using UnityEngine;

public class PlayerGrave : MonoBehaviour
{
    [SerializeField] private PlayerTrigger _trigger = null;
    [SerializeField] private GameObject _onPickupFX = null;
    [SerializeField] private string _loopSoundID = null;
    [SerializeField] private string _pickupSoundID = null;

    // PRIVATE 
    private int _bonePowder = 0;
    private int _darkAether = 0;

    /// <summary>
    /// This is kept so listeners of OnGraveAbsorbed can read which save record this grave came
    /// from.
    /// </summary>
    private SaveSystem.WorldData.PlayerGraveData _graveData = null;

    private ClockStone.AudioObject _loopSound = null;

    // PROPS ------

#pragma warning disable 0067
    public event Action<PlayerGrave> OnGraveAbsorbed;
#pragma warning restore 0067

    public SaveSystem.WorldData.PlayerGraveData GraveData => _graveData;

    /// <summary>
    /// Init does not touch the loop sound; it only sets the position and the amounts that
    /// OnPlayerUse will pay out.
    /// </summary>
    public void Init(SaveSystem.WorldData.PlayerGraveData graveData)
    {
        _graveData = graveData;
        transform.position = graveData.Position;
        _bonePowder = graveData.BonePowder;
        _darkAether = graveData.DarkAether;
    }

    public void DisableSound()
    {
        Debug.Log("PlayerGrave::DisableSound()");

        // The handle is cleared afterwards, so a second call, such as the one from OnDisable, does
        // nothing.
        if (_loopSound != null)
        {
            _loopSound.transform.SetParent(null);
            _loopSound.Stop();
            _loopSound = null;
        }
    }

    // EVENT HANDLERS ------
    private void OnPlayerUse(PlayerTrigger trigger, PlayerController player)
    {
        Singleton<MoonscarsUI.ScreenUIController>.Instance.ShowAnnouncement(MoonscarsUI.AnnouncementsController.EAnnouncementType.GraveFound);

        // A grave holding zero bone powder still counts as absorbed but shows no currency message.
        if (_bonePowder != 0)
        {
            PlayerInventory.AddGoldCurrentInstance(_bonePowder);
            Singleton<MoonscarsUI.ScreenUIController>.Instance
                .SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.BPAdded, AssetDatabaseSO.Instance.SystemMessages.IconBP, _bonePowder.ToString());
        }

        if (_onPickupFX != null)
        {
            Instantiate(_onPickupFX, transform.position, Quaternion.identity);
        }

        AudioController.Play(_pickupSoundID, transform.position, null);

        OnGraveAbsorbed?.Invoke(this);
    }

    //UNITY METHODS-----
    private void Awake()
    {
        _trigger.OnHoldPerformed += OnPlayerUse;
    }

    private void OnDestroy()
    {
        _trigger.OnHoldPerformed -= OnPlayerUse;
    }

    private void OnEnable()
    {
        // The returned handle is kept so DisableSound can stop this loop later.
        _loopSound = AudioController.Play(_loopSoundID, this.transform);
    }

    private void OnDisable()
    {
        DisableSound();
    }
}
