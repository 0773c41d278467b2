/*
 * Base for player input sources, which report input as C# events. Subclasses cannot invoke the
 * events directly, so they call the protected helper methods, each of which raises its matching
 * event with the value unchanged. The virtual OnEnable and RecenterResetInputs are empty, for
 * subclasses to override. Axis events carry a float, and button events carry a bool named as the
 * key-down state.
 */
using UnityEngine;

public class PlayerInputBase : MonoBehaviour
{
    #region OnValueChange

    public event System.Action<float> OnHorizontalChange;
    public event System.Action<float> OnVerticalChange;
    public event System.Action<bool> OnJump;
    public event System.Action<bool> OnAttack1;
    public event System.Action<bool> OnAttack2;
    public event System.Action<bool> OnAttack1Charged;
    public event System.Action<bool> OnAttack2Charged;
    public event System.Action<bool> OnDash;
    public event System.Action<bool> OnUseAction;
    public event System.Action<bool> OnUseHeal;
    public event System.Action<bool> OnUseSpell1;
    public event System.Action<bool> OnUseSpell2;
    public event System.Action<bool> OnParry;

    public event System.Action<bool> OnInventoryPressed;
    public event System.Action<bool> OnOpenMapPressed;

    public event System.Action<float> OnCamHorizontalChange;
    public event System.Action<float> OnCamVerticalChange;
    #endregion

    /// <summary>
    /// Empty so that subclasses can override it.
    /// </summary>
    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Empty here; subclasses decide what resetting their inputs means.
    /// </summary>
    public virtual void RecenterResetInputs()
    {
    }

    /// <summary>
    /// The axis value is forwarded unchanged; no clamping or dead zone is applied here.
    /// </summary>
    protected void HorizontalChange(float axisValue)
    {
        OnHorizontalChange?.Invoke(axisValue);
    }

    protected void VerticalChange(float axisValue)
    {
        OnVerticalChange?.Invoke(axisValue);
    }

    /// <summary>
    /// The bool is forwarded as given, so the subclass decides when a press or a release is
    /// reported.
    /// </summary>
    protected void Jump(bool isKeyDown)
    {
        OnJump?.Invoke(isKeyDown);
    }

    protected void Attack1(bool isKeyDown)
    {
        OnAttack1?.Invoke(isKeyDown);
    }

    protected void Attack2(bool isKeyDown)
    {
        OnAttack2?.Invoke(isKeyDown);
    }

    protected void Dash(bool isKeyDown)
    {
        OnDash?.Invoke(isKeyDown);
    }

    protected void UseAction(bool isKeyDown)
    {
        OnUseAction?.Invoke(isKeyDown);
    }

    protected void UseHeal(bool isKeyDown)
    {
        OnUseHeal?.Invoke(isKeyDown);
    }

    protected void UseSpell1(bool isKeyDown)
    {
        OnUseSpell1?.Invoke(isKeyDown);
    }

    protected void UseSpell2(bool isKeyDown)
    {
        OnUseSpell2?.Invoke(isKeyDown);
    }

    /// <summary>
    /// Raises OnParry, whose helper name differs from the event's.
    /// </summary>
    protected void UseParry(bool isKeyDown)
    {
        OnParry?.Invoke(isKeyDown);
    }

    protected void InventoryPressed(bool isKeyDown)
    {
        OnInventoryPressed?.Invoke(isKeyDown);
    }

    protected void OpenMapPressed(bool isKeyDown)
    {
        OnOpenMapPressed?.Invoke(isKeyDown);
    }

    protected void CamHorizontalChange(float axisValue)
    {
        OnCamHorizontalChange?.Invoke(axisValue);
    }

    protected void CamVerticalChange(float axisValue)
    {
        OnCamVerticalChange?.Invoke(axisValue);
    }
}
