/*
 * Tracks a unit's hit points as a float against an integer maximum. Damage, heals and direct sets
 * become OnHealthChanged events, and reaching zero raises a single OnDeath. Damage can be zeroed
 * by a retain counter, turned into a full refill by invincibility, or held at 1 HP by buddha mode
 * with a callback. The component can spawn a health bar and mirrors the gilded state of the first
 * DamageReceiver, subscribing in Awake and unsubscribing in OnDestroy.
 */
using System;
using UnityEngine;
using MoonscarsUI;

/// <summary>
/// Component to handle the health logic of a unit.
/// </summary>
public class HealthEntity : MonoBehaviour
{
    public enum EHealthChangeType
    { 
        Ignore,
        Heal,
        Damage,
        DamagePoison
    }

    [SerializeField] protected int _maxHP;
    [SerializeField] private bool _invincible;

    [SerializeField] private DamageReceiver[] _receivers;

    [SerializeField] private string _deathSoundID;

    [Header("Health bar")]
    [SerializeField] private bool _useHealthbar = false;
    [SerializeField] private Transform _healthbarPosition;
    [SerializeField] private bool _healthbarShowEnraged = true;
    [SerializeField] private bool _healthbarAutoScale = true;

    [Header("Healing Text")]
    [SerializeField] protected bool _showHealText = true;
    [SerializeField] protected Vector2 _offsetDamageText;

    public event Action<int> OnDeath;
    /// <summary>
    /// Arguments are current HP, max HP, the change amount, the change kind and the crit flag.
    /// </summary>
    public event Action<float, int, float, EHealthChangeType, bool> OnHealthChanged;

    /// <summary>
    /// Float so fractional damage accumulates; the maximum stays an int.
    /// </summary>
    protected float _currentHP;
    private bool _dead;

    private bool _isBuddhaModeEnabled;

    private bool _isFriendly = false;
    /// <summary>
    /// A counter lets independent callers nest ignore requests. Damage is ignored while the count
    /// is above zero, so each retain needs a matching release.
    /// </summary>
    private int _ignoreDamageRetainCount;

    private UnitHealthbar _healthBar;


    #region Properties
    /// <summary>
	/// Max amount of life that this unit entity has.
	/// </summary>
    public int MaxHP => _maxHP;

    /// <summary>
	/// Current amount of life that this unit entity has.
	/// </summary>
    public float CurrentHP => _currentHP;

    /// <summary>
	/// If this unit is death.
	/// </summary>
    public bool IsDead => _dead;

    public bool HealthbarShowEnraged => _healthbarShowEnraged;
    public bool HealthbarAutoScale => _healthbarAutoScale;

    public DamageReceiver[] DamageReceivers => _receivers;

    public bool Invincible
    {
        get => _invincible;
        set => _invincible = value;
    }
    #endregion

    #region Buddha Mode
    /// <summary>
    /// If is in buddha mode
    /// </summary>
    public bool IsBuddhaEnabled => _isBuddhaModeEnabled;

    private Action<HealthEntity> _onBuddhaSave;
    #endregion

    #region IgnoreDamage - Retain
    public bool IsIgnoringDamage => _ignoreDamageRetainCount > 0;

    public void IgnoreDamageRetain() => _ignoreDamageRetainCount++;
    public void IgnoreDamageRelease() => _ignoreDamageRetainCount--;

    #endregion

    #region Gilded
    public bool IsGilded => _isGilded;
    private bool _isGilded;

    public event Action<bool> OnGildedStatusChanged;

    #endregion

    public void EnableBuddhaMode(Action<HealthEntity> onSaveCallback = null)
    { 
        _onBuddhaSave = onSaveCallback;
        _isBuddhaModeEnabled = true;
    }
    public void DisableBuddhaMode()
    { 
        _onBuddhaSave = null;
        _isBuddhaModeEnabled = false;
    }

    public void SetIsFriendly(bool isFriendly)
    {
        _isFriendly = isFriendly;
        // Only switching to friendly while a bar is in use respawns it with the friendly prefab.
        // Switching back leaves the current bar as it is.
        if (!isFriendly || !_useHealthbar)
            return;
        //Kill the original healthbar
        SpawnHealthbar();
    }

    #region Methods
    /// <summary>
    /// Function to apply damage to the unit, substracting the value to the <see cref="_currentHP"/>,
    /// and applying the shield methods if necessary.
    /// Executes the death event when taking a killing <paramref name="damage"/>
    /// </summary>
    public virtual void TakeDamage(float damage, DamagingTrigger sender, out bool wasKillingBlow, int deathAnimationIndex = 0, bool isCrit = false, bool isPoison = false, bool isEffect = false)
    {
        wasKillingBlow = false;
        if (_dead)
            return;

        // Ignored damage still runs the rest of the method, so listeners receive a change of 0.
        if(IsIgnoringDamage)
            damage = 0;

        _currentHP -= damage;
        // Fires before the death checks, so listeners see the raw value. For example, 3 HP taking
        // 5 reports -2 even if buddha mode or invincibility corrects it afterward.
        OnHealthChanged?.Invoke(_currentHP, _maxHP, damage, isPoison ? EHealthChangeType.DamagePoison : EHealthChangeType.Damage, isCrit);
        if (_currentHP <= 0)
        {
            if (!_invincible)
            {
                if (_isBuddhaModeEnabled)
                {
                    // Buddha mode holds the unit at 1 HP instead of dying. The callback runs, but
                    // no second event reports the corrected value.
                    _currentHP = 1;
                    _onBuddhaSave?.Invoke(this);
                }
                else
                {
                    Die(deathAnimationIndex, sender, isPoison, isEffect);
                    wasKillingBlow = true;
                }
            }
            else
            { 
                // An invincible unit brought to zero is refilled to full, and a second event of
                // kind Ignore reports the refill.
                _currentHP = _maxHP;
                OnHealthChanged?.Invoke(_currentHP, _maxHP, damage, EHealthChangeType.Ignore, isCrit);
            }
        }
    }


    public void TakeHeal(float amount)
    {
        if (_dead)
            return;

        // HP is clamped at the maximum, but the event and the floating text report the requested
        // amount. For example, 8 of 10 HP healed by 5 shows 5, although only 2 is restored. The
        // int cast drops fractions from the text.
        _currentHP = Mathf.Min(_maxHP, _currentHP + amount);
        OnHealthChanged?.Invoke(_currentHP, _maxHP, amount, EHealthChangeType.Heal, false);

        if (_showHealText)
            Instantiate(
                AssetDatabaseSO.Instance.DamageTextPrefab
                )
                .Init(
                    (int)amount,
                    _offsetDamageText,
                    Color.green,
                    transform);
    }

    public void Die(int deathAnimationIndex = 0) => Die(deathAnimationIndex, null, false, false);
    public void Die(int deathAnimationIndex, DamagingTrigger damageSender=null, bool isPoison=false, bool isEffect=false)
    {
        // The guard limits death to once; later calls, including those from TakeDamage, do
        // nothing.
        if (_dead)
            return;
        _dead = true;

        if(!string.IsNullOrEmpty(_deathSoundID))
            AudioController.Play(_deathSoundID, transform.position);

        OnDeath?.Invoke(deathAnimationIndex);

        // The spike flag takes priority over poison or effect when choosing the achievement
        // source.
        if (damageSender != null && (damageSender.MaskDamageType & EDamageReceiverLayer.Spike) != 0)
        {
            Singleton<AchievementsManager>.Instance.EnemyDied(AchievementEnemyDeathBySource.EDamageType.Spike);
        }
        else if (isPoison || isEffect)
        {
            Singleton<AchievementsManager>.Instance.EnemyDied(AchievementEnemyDeathBySource.EDamageType.Effect);
        }
        else
        {
            Singleton<AchievementsManager>.Instance.EnemyDied(AchievementEnemyDeathBySource.EDamageType.None);
        }       
    }

    public void SetMaxHP(int newMaxHP, bool keepRelativeCurrent = true)
    {
        // The ratio is taken before the maximum changes. For example, 30 of 40 gives 0.75; a new
        // maximum of 60 then sets 45, and the event reports old minus new, -15.
        float relativeCurrentHP = _currentHP / _maxHP;

        _maxHP = newMaxHP;

        // Without keepRelativeCurrent, current HP is left as it is, even above the new maximum,
        // and no event fires.
        if (keepRelativeCurrent)
        {
            float diff = _currentHP;
            _currentHP = newMaxHP * relativeCurrentHP;
            diff -= _currentHP;

            OnHealthChanged?.Invoke(_currentHP, _maxHP, diff, EHealthChangeType.Ignore, false);
        }
    }

    public void SetHP(int newCurrentHP)
    {
        // No clamp and no death check are applied; the reported amount is old HP minus new HP.
        float diff = _currentHP;
        _currentHP = newCurrentHP;
        diff -= _currentHP;

        OnHealthChanged?.Invoke(_currentHP, _maxHP, diff, EHealthChangeType.Ignore, false);
    }
    #endregion

    #region Healthbar
    public void SpawnHealthbar(Transform targetTransform = null)
    {
        // Defaults to the configured anchor. The bar is parented to it, so it follows the anchor.
        if (targetTransform == null)
            targetTransform = _healthbarPosition;
        // Removes any existing bar first, so repeated calls keep a single bar.
        DestroyHealthbar();
        _healthBar = Instantiate(
            _isFriendly ?
            AssetDatabaseSO.Instance.UnitHealthbarFriendly : AssetDatabaseSO.Instance.UnitHealthbar,
            targetTransform.position,
            Quaternion.identity,
            targetTransform);
        _healthBar.Init(this);
    }
    public void DestroyHealthbar()
    {
        if (_healthBar != null)
        {
            Destroy(_healthBar.gameObject);
            _healthBar = null;
        }
    }
    #endregion

    #region Gilded
    public bool GetIsGolden()
    {
        return IsGilded;
    }

    public void SetGilded(bool state) 
    {
        // Only the first receiver handles gilding. IsGilded updates when that receiver raises its
        // change event, which reaches OnFirstReceiverGildedStatusChanged. This needs a non-empty
        // _receivers.
        DamageReceiver gildedHandlerReceiver = _receivers[0];
        if (gildedHandlerReceiver != null)
            gildedHandlerReceiver.SetGilded(state);
    }

    private void OnFirstReceiverGildedStatusChanged(bool newStatus)
    {
        _isGilded = newStatus;
        OnGildedStatusChanged?.Invoke(newStatus);
    }
    #endregion

    #region Monobehaviour
    protected virtual void Awake()
    {
        // Starts at full health, using the serialized maximum.
        _currentHP = _maxHP;

        if (_useHealthbar)
            SpawnHealthbar();

        if (_receivers.Length > 0)
        {
            _receivers[0].OnGildedStatusChanged += OnFirstReceiverGildedStatusChanged;
            // Copies the current state, because the subscription only reports later changes.
            _isGilded = _receivers[0].IsGildedActive;
        }
    }
    protected virtual void OnDestroy()
    {
        if (_receivers.Length > 0)
            _receivers[0].OnGildedStatusChanged -= OnFirstReceiverGildedStatusChanged;
    }
    #endregion
}
