/*
 * Shows a tutorial popup by index each time the player completes a hold interaction. Because it
 * never destroys itself on use, the note can be read repeatedly. If a global flag name is set,
 * Awake removes the note unless that flag holds true.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerTrigger))]
public class NotePickup : MonoBehaviour
{
    [SerializeField] private EDataSource _dataSource;

    [SerializeField] private int _popupIndex;
    [SerializeField, GlobalFlag] private string _checkFlagToShow;

    private PlayerTrigger _trigger;

    public enum EDataSource
    {

        TutorialPopups,
        ScriptableObjectTBD

    }

    private void OnUseAction(PlayerTrigger trigger, PlayerController player)
    {
        MoonscarsUI.ScreenUIController.Instance.TutorialUIController.ShowPopupIndexed(_popupIndex, null);
    }

    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();
        _trigger.OnHoldPerformed += OnUseAction;
        if (!string.IsNullOrEmpty(_checkFlagToShow))
        {
            bool? flag = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_checkFlagToShow);
            if (!flag.HasValue || !flag.Value)
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        _trigger.OnHoldPerformed -= OnUseAction;
    }
}
