/*
 * Drives a chain-lightning orb: its damager starts at _startDamage, and on each jump reported by
 * the ChainUnitJumper the damager is activated, its damage raised by _jumpAddDamage and an
 * optional effect spawned. When the chain ends, the orb sprite and jumper are turned off and the
 * object is destroyed one second later.
 */
using UnityEngine;

public class PlayerItemSpellChainLightningOrb : MonoBehaviour
{
    #region Fields

    [SerializeField] private ChainUnitJumper _chainJumper;
    [SerializeField] private DamagingTrigger _damager;

    [SerializeField] private int _startDamage;

    [SerializeField] private int _jumpAddDamage;

    [SerializeField] private GameObject _fxSpawnOnJumpDone;

    #endregion

    private void OnJumpDone(UnitController targetUnit)
    {
        _damager.gameObject.SetActive(true);
        // Adds the per-jump bonus to whatever damage the damager currently reports, so damage
        // keeps rising over successive jumps.
        _damager.OverrideDamage(_damager.Properties.Damage + _jumpAddDamage);
        if (_fxSpawnOnJumpDone != null)
        {
            Instantiate(_fxSpawnOnJumpDone, transform.position, Quaternion.identity);
        }
    }

    private void OnChainDone()
    {
        _chainJumper.OrbSpriteRenderer.enabled = false;
        _chainJumper.enabled = false;
        Destroy(gameObject, 1f);
    }

    private void Awake()
    {
        // Handlers are attached in Awake so they are in place before the jumper reports any jump
        // or chain end.
        _chainJumper.OnChainDone += OnChainDone;
        _chainJumper.OnJumpDone += OnJumpDone;

        _damager.OverrideDamage(_startDamage);
    }
}
