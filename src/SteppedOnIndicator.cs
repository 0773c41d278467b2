/*
 * Raises OnStepEnter while an object on the Player or Enemy layer touches this collider.
 */
using System;
using UnityEngine;

public class SteppedOnIndicator : MonoBehaviour
{
#pragma warning disable 0067
    public event Action OnStepEnter;
#pragma warning restore 0067

    /// <summary>
    /// Unity calls Stay on every physics step of a contact, so the event repeats and listeners must
    /// ignore repeats themselves.
    /// </summary>
    private void OnCollisionStay2D(Collision2D col)
    {
        var go = col.gameObject;
        if (go.layer == LayerMask.NameToLayer("Player") || go.layer == LayerMask.NameToLayer("Enemy"))
        {
            OnStepEnter?.Invoke();
        }
    }
}
