/*
 * Funnels player input from several input sources into one set of gameplay events, and lets
 * callers lock that input with a nesting count. Awake subscribes protected wrapper methods to the
 * events of every source that is enabled at that point. Each wrapper re-raises the matching public
 * event only while input is enabled. RetainLockControls and ReleaseLockControls (or its
 * one-frame-delayed variant) must be called in pairs: the first retain makes each enabled source
 * send release values and then closes the gate, and the last release reopens it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputFacade : Singleton<PlayerInputFacade>
{
    #region Variables
    /// <summary>
    /// Input sources assigned in the Inspector. A source is used only if it is enabled when Awake
    /// runs, and disabled sources are also skipped when locking resets inputs.
    /// </summary>
    [SerializeField] private PlayerInputBase[] _inputs;

    private bool _gameInputEnabled = true;

    /// <summary>
    /// Number of outstanding RetainLockControls calls. Input is open only while this is zero, so
    /// two nested locks need two releases.
    /// </summary>
    private int _gameInputDisableCount;
    #endregion

    #region Properties
    /* Typically - would want to create separate public fields for these, potentially with some clamping in place,
        but for sake of simplcity we will stick with providing a delegate for accessing respective callbacks */
    public event Action<float> OnHorizontalChange;
    public event Action<float> OnVerticalChange;
    public event Action<bool> OnJump;
    public event Action<bool> OnAttack1;
    public event Action<bool> OnAttack2;
    public event Action<bool> OnDash;
    public event Action<bool> OnUseAction;
    public event Action<bool> OnUseHeal;
    public event Action<bool> OnUseSpell1;
    public event Action<bool> OnUseSpell2;
    public event Action<bool> OnParry;
    public event Action<bool> OnInventoryPressed;
    public event Action<bool> OnOpenMapPressed;
    public event Action<float> OnCamHorizontalChange;
    public event Action<float> OnCamVerticalChange;

    /// <summary>
    /// Raised with true when the count goes from 0 to 1 and with false when it returns to 0. It is
    /// never raised for nested retains or releases in between.
    /// </summary>
    public event Action<bool> OnControlsLockedChange;

    public bool GameInputEnabled { get { return _gameInputEnabled; } }
    #endregion

    #region Public Methods
    public void ReleaseLockControlsDelayed()
    {
        // The lock stays in place until the coroutine resumes on a later frame, so input that
        // sources raise for the rest of this frame is still dropped.
        StartCoroutine(CReleaseLockControlsDelayed());
    }

    public void RetainLockControls()
    {
        _gameInputDisableCount++;
        if (_gameInputDisableCount == 1)
        {
            /* We need to reset inputs for all input sources in case some dialogue UI is already showing. */
            for (int i = 0; i < _inputs.Length; i++)
            {
                // Disabled sources are skipped, so any held state they track is left untouched.
                if (_inputs[i].enabled == true)
                    _inputs[i].RecenterResetInputs();
            }

            // The gate closes only after the reset, so the release events from RecenterResetInputs
            // still pass through the wrappers. Subscribers then see keys come up instead of
            // staying pressed while locked.
            _gameInputEnabled = false;
            OnControlsLockedChange?.Invoke(true);
        }
    }

    public void ReleaseLockControls()
    {
        _gameInputDisableCount--;
        // The comparison is exact, so the gate reopens only on the call that balances the last
        // retain.
        if (_gameInputDisableCount == 0)
        {
            _gameInputEnabled = true;
            OnControlsLockedChange?.Invoke(false);
        }
    }
    #endregion

    #region Private Methods
    private IEnumerator CReleaseLockControlsDelayed()
    {
        yield return null;
        ReleaseLockControls();
    }
    #endregion

    #region Callbacks
    /* These are just extra wrapper methods, so that we can potentially manipulate values - for example inverting while dialogue is on-going, etc... */
    protected void HorizontalChange(float axisValue)
    {
        // Every wrapper follows this pattern: a value from any source is forwarded unchanged while
        // unlocked, and dropped entirely while locked rather than queued.
        if (_gameInputEnabled == true)
            OnHorizontalChange?.Invoke(axisValue);
    }

    protected void VerticalChange(float axisValue)
    {
        if (_gameInputEnabled == true)
            OnVerticalChange?.Invoke(axisValue);
    }

    protected void Jump(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnJump?.Invoke(isKeyDown);
    }

    protected void Attack1(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnAttack1?.Invoke(isKeyDown);
    }

    protected void Attack2(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnAttack2?.Invoke(isKeyDown);
    }

    protected void Dash(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnDash?.Invoke(isKeyDown);
    }

    protected void UseAction(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnUseAction?.Invoke(isKeyDown);
    }

    protected void UseHeal(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnUseHeal?.Invoke(isKeyDown);
    }

    protected void UseSpell1(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnUseSpell1?.Invoke(isKeyDown);
    }

    protected void UseSpell2(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnUseSpell2?.Invoke(isKeyDown);
    }

    protected void UseParry(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnParry?.Invoke(isKeyDown);
    }

    protected void InventoryPressed(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnInventoryPressed?.Invoke(isKeyDown);
    }

    protected void OpenMapPressed(bool isKeyDown)
    {
        if (_gameInputEnabled == true)
            OnOpenMapPressed?.Invoke(isKeyDown);
    }

    protected void CamHorizontalChange(float axisValue)
    {
        if (_gameInputEnabled == true)
            OnCamHorizontalChange?.Invoke(axisValue);
    }

    protected void CamVerticalChange(float axisValue)
    {
        if (_gameInputEnabled == true)
            OnCamVerticalChange?.Invoke(axisValue);
    }
    #endregion
    #region Unity Lifecycle
    private void Awake()
    {
        RegisterSingleton(this);

        // Several sources may be subscribed at once. Their events all feed the same public events,
        // so subscribers cannot tell which device produced a value.
        for (int i = 0; i < _inputs.Length; i++)
        {
            if (_inputs[i].enabled == true)
            {
                _inputs[i].OnHorizontalChange += HorizontalChange;
                _inputs[i].OnVerticalChange += VerticalChange;
                _inputs[i].OnJump += Jump;
                _inputs[i].OnAttack1 += Attack1;
                _inputs[i].OnAttack2 += Attack2;
                _inputs[i].OnDash += Dash;
                _inputs[i].OnUseAction += UseAction;
                _inputs[i].OnUseHeal += UseHeal;
                _inputs[i].OnUseSpell1 += UseSpell1;
                _inputs[i].OnUseSpell2 += UseSpell2;
                _inputs[i].OnParry += UseParry;
                _inputs[i].OnInventoryPressed += InventoryPressed;
                _inputs[i].OnOpenMapPressed += OpenMapPressed;
                _inputs[i].OnCamHorizontalChange += CamHorizontalChange;
                _inputs[i].OnCamVerticalChange += CamVerticalChange;
            }
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < _inputs.Length; i++)
        {
            // Unsubscribes using the same enabled check that Awake uses.
            if (_inputs[i].enabled == true)
            {
                _inputs[i].OnHorizontalChange -= HorizontalChange;
                _inputs[i].OnVerticalChange -= VerticalChange;
                _inputs[i].OnJump -= Jump;
                _inputs[i].OnAttack1 -= Attack1;
                _inputs[i].OnAttack2 -= Attack2;
                _inputs[i].OnDash -= Dash;
                _inputs[i].OnUseAction -= UseAction;
                _inputs[i].OnUseHeal -= UseHeal;
                _inputs[i].OnUseSpell1 -= UseSpell1;
                _inputs[i].OnUseSpell2 -= UseSpell2;
                _inputs[i].OnParry -= UseParry;
                _inputs[i].OnInventoryPressed -= InventoryPressed;
                _inputs[i].OnOpenMapPressed -= OpenMapPressed;
                _inputs[i].OnCamHorizontalChange -= CamHorizontalChange;
                _inputs[i].OnCamVerticalChange -= CamVerticalChange;
            }
        }
    }
    #endregion
}
