/*
 * Makes an NPC that reacts to a save-flag and to being hit. Its damage receiver is switched on
 * when the global flag "DP/WandaBossStage" holds a nonzero float. That is checked on enable and
 * whenever the flag updates. The first hit then disables the receiver and interaction, plays the
 * kneel trigger, applies shading and raises OnKneeling. DoTransform exposes the "doTransform"
 * animator trigger for outside callers.
 */
using System;
using UnityEngine;
using SaveSystem;
public class UnitControllerNPCWanda : UnitController {
    #region Fields

    [Header("Wanda NPC")]
    [SerializeField] private DamageReceiver _damageReceiver;
    [SerializeField] private UnitInteractController _interactController;

    private const string k_npcDialogueStageKey = "DP/WandaBossStage";
    public event Action<UnitControllerNPCWanda> OnKneeling;
    public void DoTransform() { _unitPawn.UnitAnimatorController.SetTrigger("doTransform", true); }
    /// <summary>
    /// Guards the kneel sequence so it runs only for the first hit.
    /// </summary>
    private bool _damageReceived;
    #endregion // Fields

    #region Unit
    #region Damage Receiever
    private void OnDamageReceived(int dmg, DamagingTrigger sender) {
        if (!_damageReceived) {
            _damageReceived = true;
            _damageReceiver.gameObject.SetActive(false);
            _interactController.gameObject.SetActive(false);
            _unitPawn.UnitAnimatorController.SetTrigger("doKneel", true);
            UnitPawn.ApplyShading(ShadingSettingsSO.EShadingChoice.DepthsLight, 0.5f);
            OnKneeling?.Invoke(this);
        }
    }
    #endregion // Damage Receiever
    #region Save System
    private void OnGlobalFlagUpdated(SFlag flag) {
        if (flag.Key == k_npcDialogueStageKey) {
            float? flagValue = flag.GetFlagValue<float>();
            // A missing flag or a value of 0 leaves the receiver in its current state; this
            // handler never disables it.
            if (flagValue != null && flagValue.Value != 0.0f) {
                _damageReceiver.gameObject.SetActive(true);
            }
        }
    }
    #endregion // Save System
    #endregion // Unit

    #region MonoBehaviour
    protected override void Awake() {
        base.Awake();
        // Called before hooking damage events.
        _healthEntity.EnableBuddhaMode();
        _damageReceiver.OnDamageReceived += OnDamageReceived;
        // Subscribed to the active save's global flags; OnDestroy unsubscribes from whatever save
        // is active at that time.
        SavesHandler.ActiveSave.GlobalFlags.OnFlagUpdate += OnGlobalFlagUpdated;
    }
    protected override void OnDestroy() {
        base.OnDestroy();
        _damageReceiver.OnDamageReceived -= OnDamageReceived;
        SavesHandler.ActiveSave.GlobalFlags.OnFlagUpdate -= OnGlobalFlagUpdated;
    }

    protected override void OnEnable() {
        base.OnEnable();

        // Rechecks the stored flag on each enable, since an update that arrived while disabled is
        // not replayed.
        float? flagValue = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<float>(k_npcDialogueStageKey);

        if (flagValue != null && flagValue.Value != 0.0f)
        {
            _damageReceiver.gameObject.SetActive(true);
        }
    }
    #endregion // MonoBehaviour
}
