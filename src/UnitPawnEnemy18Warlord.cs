/*
 * A ground enemy whose animation events apply buffs to units on its side and turn it around
 * mid-dash. The buff event scans the active unit list that matches the warlord's allegiance. Each
 * unit within _buffRange gets the effect prefab and every configured modifier. A friendly warlord
 * also checks the player on its own. The dash event casts a ray ahead and flips facing whenever
 * that ray meets level colliders or triggers.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitPawnEnemy18Warlord : UnitPawn
{
    [SerializeField] private GameObject _buffEffectPrefab;

    [Header("Warlord")] 
    [SerializeField] private float _dashCheckRange = 2f;
    [SerializeField] private float _buffRange = 3f;
    [SerializeField] private UnitModifierBase[] _buffs;

    [Header("SFX")] 
    private List<ClockStone.AudioObject> _loopSounds = new List<ClockStone.AudioObject>();
    
    private void OnAnimationCallbackDoBuff()
    {
        var pos = (Vector2) transform.position;
        // A friendly warlord buffs the friendly list; a hostile one buffs ActiveUnits.
        var units = IsFriendly
            ? Singleton<UnitsHandler>.Instance.ActiveFriendlyUnits
            : Singleton<UnitsHandler>.Instance.ActiveUnits;
        foreach (var unit in units) {
            Vector2 unitPos = unit.transform.position;
            // The comparison is strict, so a unit exactly _buffRange away gets no buff.
            if (Vector2.Distance(pos, unitPos) < _buffRange) {
                Instantiate(_buffEffectPrefab, unit.transform);
                for (var i = 0; i < _buffs.Length; i++) {
                    unit.UnitPawn.ModifierController.RegisterModifierSelf(_buffs[i]);
                }
            }
        }
        // The player is handled apart from the unit lists and is buffed only by a friendly
        // warlord.
        if (IsFriendly)
        {
            var player = Singleton<SceneController>.Instance.Player;
            if (Vector2.Distance(pos, player.transform.position) < _buffRange)
            {
                Instantiate(_buffEffectPrefab, player.transform);
                for (var i = 0; i < _buffs.Length; i++)
                {
                    player.UnitPawn.ModifierController.RegisterModifierSelf(_buffs[i]);
                }
            }
        }
    }

    private void OnAnimationCallbackDoingDash()
    {
        Debug.DrawRay(_behaviourRaycastTarget.position, (_flipX ? Vector2.right : Vector2.left) * _dashCheckRange, Color.red, 2f);
        // The ray points right when _flipX is set and left otherwise, and runs _dashCheckRange
        // from the raycast target. Any hit count above zero reverses the facing.
        if (Physics2D.Raycast(_behaviourRaycastTarget.position, _flipX ? Vector2.right : Vector2.left,
                Constants.Physics.LevelCollisionsWTriggersContactFilter, Constants.Physics.RaycastHit2DPool, _dashCheckRange) > 0)
        {
            SetFlipLeft(!_flipX, true);
        }
    }

    private void OnAnimationPhaseChanged(EAnimationPhase state, bool value)
    {
    }

    protected override void Awake()
    {
        base.Awake();
        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimationPhaseChanged;
    }
}
