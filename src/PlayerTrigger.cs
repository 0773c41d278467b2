/*
 * Turns 2D trigger overlaps by player objects into events about players inside an area. Each
 * player is counted once per collider that entered, so a player with several colliders is
 * subscribed on its first enter and unsubscribed on its last exit. While a player is inside, its
 * use, jump and vertical input and the configured tracked actions are relayed as events that carry
 * this trigger. A use key press also starts a hold timer that reports progress every frame and
 * raises OnHoldPerformed after _holdTime. Releasing the key or leaving first cancels the hold.
 */
using static Constants.PlayerRelated;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerTrigger : MonoBehaviour
{
    /// <summary>
    /// These actions are subscribed on the player's action tracker when the player enters; null or
    /// empty means none.
    /// </summary>
    [SerializeField] private EPlayerAction[] _actionsListen = null;
    /// <summary>
    /// Seconds of unscaled time the use key must stay down before OnHoldPerformed is raised.
    /// </summary>
    [SerializeField] private float _holdTime = 1.0f;

    // PRIVATE 
    private Dictionary<PlayerController, int> _trackedUnits = new Dictionary<PlayerController, int>();
    /// <summary>
    /// Only one hold runs at a time for the whole trigger, whichever tracked player started it.
    /// </summary>
    private Coroutine _holdCoroutine = null;

    // PROPS ------
    public int TrackingUnitsCount => _trackedUnits.Count;

#pragma warning disable 0067
    public event Action<PlayerTrigger, PlayerController> OnPlayerEnter;
    public event Action<PlayerTrigger, PlayerController> OnPlayerExit;
    public event Action<PlayerTrigger, PlayerController> OnPlayerUseAction;
    public event Action<PlayerTrigger, PlayerController> OnPlayerJump;
    public event Action<PlayerTrigger, PlayerController, float> OnPlayerVerticalInput;
    public event Action<PlayerTrigger, EPlayerAction> OnPlayerActionTriggeredCallback;
    public event Action<PlayerTrigger, float> OnHoldProgressing;
    public event Action<PlayerTrigger, PlayerController> OnHoldPerformed;
#pragma warning restore 0067

    // CORE METHODS ------

    private IEnumerator CHolding(PlayerController player)
    {
        // Unscaled time keeps the hold running at the same speed when the game's time scale is
        // changed or set to zero.
        float timeStart = Time.unscaledTime;
        float timeEnd = timeStart + _holdTime;
        while (Time.unscaledTime < timeEnd)
        {
            // Progress runs from 0 to 1. For example, with _holdTime 1.0 started at 10.0, a frame
            // at 10.25 reports 0.25.
            float alpha = Mathf.InverseLerp(timeStart, timeEnd, Time.unscaledTime);
            OnHoldProgressing?.Invoke(this, alpha);
            yield return null;
        }

        // Progress is reported as 0 again, as on a cancel, and only then is the hold reported as
        // performed.
        OnHoldProgressing?.Invoke(this, 0.0f);
        OnHoldPerformed?.Invoke(this, player);
        _holdCoroutine = null;
    }

    // EVENT HANDLERS ------
    private void OnPlayerJumpCallback(PlayerController player)
    {
        if (OnPlayerJump != null)
        {
            OnPlayerJump(this, player);
        }
    }

    private void OnPlayerUseActionCallback(PlayerController player, bool isKeyDown)
    {
        // When the scene restricts interaction, a key press neither starts a hold nor raises
        // OnPlayerUseAction, but a release still cancels a running hold.
        bool restricted = Singleton<SceneController>.Instance.PlayerInteractRestricted;
        if (isKeyDown)
        {
            if (restricted == false)
            {
                // A hold still running at a new key press means no release was seen, so it is
                // dropped and timing starts over.
                if (_holdCoroutine != null)
                {
                    Debug.LogWarning(string.Format("PlayerTrigger::OnPlayerUseActionCallback({0}) - _holdCoroutine not null", isKeyDown));
                    StopCoroutine(_holdCoroutine);
                    _holdCoroutine = null;
                }

                // Unity cannot start a coroutine on an inactive object, so no hold starts while
                // this object is inactive in the hierarchy.
                if (gameObject.activeInHierarchy)
                    _holdCoroutine = StartCoroutine(CHolding(player));
            }
        }
        else
        {
            if (_holdCoroutine != null)
            {
                StopCoroutine(_holdCoroutine);
                _holdCoroutine = null;
                OnHoldProgressing?.Invoke(this, 0.0f);
            }
        }

        // The plain use event fires on every unrestricted key press alongside the hold, so
        // listeners can pick instant or held interaction.
        if (isKeyDown && restricted == false)
            OnPlayerUseAction?.Invoke(this, player);
    }

    private void OnPlayerVerticalInputCallback(PlayerController player, float axis)
    {
        if (OnPlayerVerticalInput != null)
        {
            OnPlayerVerticalInput(this, player, axis);
        }
    }

    private void OnPlayerActionTriggered(EPlayerAction actionType)
    {
        OnPlayerActionTriggeredCallback?.Invoke(this, actionType);
    }

    private void OnDestroy()
    {
        // The input handlers are detached from every player still inside, so those players stop
        // calling into a destroyed trigger.
        foreach (var kvp in _trackedUnits)
        {
            PlayerController unit = kvp.Key;
            unit.OnUseAction -= OnPlayerUseActionCallback;
            unit.OnJumpInputAction -= OnPlayerJumpCallback;
            unit.OnVerticalInputAction -= OnPlayerVerticalInputCallback;
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Only colliders on the Player layer with a PlayerController on the same object are
        // counted.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            PlayerController character = collider.GetComponent<PlayerController>();
            if (character)
            {
                // Extra colliders of an already tracked player only raise its count; the
                // subscriptions and OnPlayerEnter happen once, on the first collider.
                if (_trackedUnits.ContainsKey(character))
                {
                    ++_trackedUnits[character];
                }
                else
                {
                    _trackedUnits[character] = 1;
                    character.OnUseAction += OnPlayerUseActionCallback;
                    character.OnJumpInputAction += OnPlayerJumpCallback;
                    character.OnVerticalInputAction += OnPlayerVerticalInputCallback;

                    if (_actionsListen != null && _actionsListen.Length > 0)
                    {
                        PlayerActionTracker tracker = character.PlayerPawn.PlayerActionTracker;
                        for (int i = 0; i < _actionsListen.Length; i++)
                        {
                            tracker.Subscribe(_actionsListen[i], OnPlayerActionTriggered);
                        }
                    }

                    if (OnPlayerEnter != null)
                    {
                        OnPlayerEnter(this, character);
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            PlayerController character = collider.GetComponent<PlayerController>();
            if (character)
            {
                if (_trackedUnits.ContainsKey(character))
                {
                    // Only when the last collider of that player leaves is the player removed, any
                    // running hold cancelled with a 0 progress report, and its handlers detached.
                    if (--_trackedUnits[character] == 0)
                    {
                        _trackedUnits.Remove(character);

                        if (_holdCoroutine != null)
                        {
                            StopCoroutine(_holdCoroutine);
                            _holdCoroutine = null;
                            OnHoldProgressing?.Invoke(this, 0.0f);
                        }

                        character.OnUseAction -= OnPlayerUseActionCallback;
                        character.OnJumpInputAction -= OnPlayerJumpCallback;
                        character.OnVerticalInputAction -= OnPlayerVerticalInputCallback;

                        if (_actionsListen != null && _actionsListen.Length > 0)
                        {
                            PlayerActionTracker tracker = character.PlayerPawn.PlayerActionTracker;
                            for (int i = 0; i < _actionsListen.Length; i++)
                            {
                                tracker.Unsubcribe(_actionsListen[i], OnPlayerActionTriggered);
                            }
                        }

                        if (OnPlayerExit != null)
                        {
                            OnPlayerExit(this, character);
                        }
                    }
                }
            }
        }
    }
}
