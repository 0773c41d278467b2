/*
 * Parasite projectile: once its ChainUnitJumper lands on a unit, it shows the debuff area, hides
 * the trail, follows that unit every frame and destroys itself _lifeTime seconds later. Before any
 * jump _dieTime is infinite, so it never expires on its own.
 */
using System;
using UnityEngine;

public class PlayerItemSpellParasite : MonoBehaviour
{
    [SerializeField] private ChainUnitJumper _chainJumper;
    [SerializeField] private TrailRenderer _trailRenderer;
    [SerializeField] private GameObject _debuffArea;

    [SerializeField] private float _lifeTime = 5f;
    private Transform _unitFollow;
    private float _dieTime = float.PositiveInfinity;

    private void OnJumpDone(UnitController targetUnit)
    {
        // Airborne targets get the debuff area centered on them by zeroing its local x and y,
        // keeping z.
        if (targetUnit is UnitControllerAirborne)
        {
            var localPos = _debuffArea.transform.localPosition;
            localPos.x = localPos.y = 0f;
            _debuffArea.transform.localPosition = localPos;
        }
        
        _debuffArea.SetActive(true);
        _trailRenderer.gameObject.SetActive(false);
        _unitFollow = targetUnit.transform;
        _dieTime = Time.time + _lifeTime;
    }

    private void Awake()
    {
        _chainJumper.OnJumpDone += OnJumpDone;
    }

    private void Update()
    {
        // If the followed unit is destroyed, Unity's null check stops the following while the
        // death timer keeps running.
        if (_unitFollow != null)
        {
            transform.position = _unitFollow.position;
        }

        if (Time.time > _dieTime)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
