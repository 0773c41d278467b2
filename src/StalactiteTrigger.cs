/*
 * Sets off a group of stalactites when it first takes damage. Every _triggerInterval seconds it
 * calls Fall on a randomly chosen remaining stalactite and removes it from the list. With four
 * stalactites and 0.25 s, they fall 0.25, 0.5, 0.75 and 1.0 s after the hit. Once the list is
 * empty, the trigger destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StalactiteTrigger : MonoBehaviour
{
    [SerializeField] private float _triggerInterval = 0.25f;
    [SerializeField] private List<Stalactite> _stalactites = null;
    [SerializeField] private DamageReceiver _damageReceiver = null;
    [SerializeField] private GameObject _glow = null;

    /// <summary>
    /// This blocks further damage from starting a second sequence.
    /// </summary>
    private bool _activated = false;

    public void TriggerStalactites()
    {
        _activated = true;
        _glow.SetActive(true);
        StartCoroutine(CDelayedTrigger());
    }

    private IEnumerator CDelayedTrigger()
    {
        while (_stalactites.Count > 0)
        {
            yield return new WaitForSeconds(_triggerInterval);
            int index = Random.Range(0, _stalactites.Count);
            _stalactites[index].Fall();
            _stalactites.RemoveAt(index);
        }
        Destroy(this.gameObject);
    }

    private void OnDamageReceived(int amount, DamagingTrigger sender)
    {
        if (_activated)
            return;

        TriggerStalactites();
    }

    private void Awake()
    {
        _damageReceiver.OnDamageReceived += OnDamageReceived;
    }

    private void OnDestroy()
    {
        if (_damageReceiver != null)
        {
            _damageReceiver.OnDamageReceived -= OnDamageReceived;
        }
    }
}
