/*
 * Spawns a row of arena spears and launches them, then reports when the group can be deployed
 * again. Deploy creates one spear per spawn point and marks the group unavailable. The spears are
 * then launched by one of three paths: the timed coroutine, player triggers paired by index with
 * spears, or LaunchExpedite, which fires all remaining spears at once. Each path sets the group
 * back to available and raises OnAvailabilityChanged once its last spear has fired. _activeSpears
 * is the state all three paths share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GlobalSpearsGroup : MonoBehaviour
{
    public enum ETriggerType
    {
        Time,
        CollisionTrigger
    }


    /// <summary>
    /// Raised with the group and its new availability: false right after Deploy, true once every
    /// spear has fired.
    /// </summary>
    public event Action<GlobalSpearsGroup, bool> OnAvailabilityChanged;



    /// <summary>
    /// Spawn points; the spear made at index i is launched by the trigger at the same index in
    /// CollisionTrigger mode.
    /// </summary>
    [SerializeField]
    private Transform[] _spawnPositions;
    [SerializeField]
    private PlayerTrigger[] _triggers;
    [SerializeField]
    private SculptorArenaSpear _spearPrefab;
    [SerializeField]
    private ETriggerType _triggerType;

    [SerializeField]
    private bool _timedRandomOrder = true;

    [Header("Time")]
    [SerializeField]
    private float _initialDelay = 3f;
    [SerializeField]
    private float _interval = 1f;

    /// <summary>
    /// Spears deployed but not yet launched. The timed path removes entries, while the trigger path
    /// nulls them so indices stay paired with _triggers.
    /// </summary>
    private List<SculptorArenaSpear> _activeSpears = new List<SculptorArenaSpear>();


    private bool _isAvailable = true;
    public bool IsAvailable => _isAvailable;

    private Coroutine _launchCoroutine;



    /// <summary>
    /// Refuses to run while a previous deployment still has spears pending, so _activeSpears never
    /// mixes two waves.
    /// </summary>
    public void Deploy()
    {
        if (!IsAvailable)
        {
            Debug.LogError($"Attempting to launch {gameObject.name} when it's still active");
            return;
        }
        // Spears are placed at this fixed depth whatever depth the spawn point has.
        const float z = -1.2f;

        for (int i = 0; i < _spawnPositions.Length; i++)
        {
            Transform spawnPoint = _spawnPositions[i];
            Vector3 posTemp = spawnPoint.position;
            posTemp.z = z;

            SculptorArenaSpear spear = Instantiate(_spearPrefab, posTemp, spawnPoint.rotation, transform);
            _activeSpears.Add(spear);
        }

        _isAvailable = false;
        OnAvailabilityChanged?.Invoke(this, _isAvailable);


        if (_triggerType == ETriggerType.Time)
        {
            // In CollisionTrigger mode no coroutine starts; launching then waits for the triggers
            // subscribed in Awake.
            _launchCoroutine = StartCoroutine(CTimedLaunch());
        }
    }

    public void LaunchExpedite()
    {
        // Stops the timed loop first so it cannot keep firing from the list cleared below.
        if (_launchCoroutine != null)
        {
            StopCoroutine(_launchCoroutine);
            _launchCoroutine = null;
        }
        // Copies and clears the list before launching, so the trigger and timed paths find nothing
        // left to fire; null entries are slots already fired by a trigger.
        SculptorArenaSpear[] spears = _activeSpears.ToArray();
        _activeSpears.Clear();
        for (int i = 0; i < spears.Length; i++)
        {
            if (spears[i] != null)
            {
                spears[i].Launch();
            }
        }

        _isAvailable = true;
        OnAvailabilityChanged?.Invoke(this, _isAvailable);
    }

    private IEnumerator CTimedLaunch()
    {
        yield return new WaitForSeconds(_initialDelay);

        // The count is taken once because the list shrinks each pass; with 4 spears the loop runs
        // 4 times and then ends with an empty list.
        int count = _activeSpears.Count;
        for (int i = 0; i < count; i++)
        {
            // Random mode picks from the spears still waiting; otherwise index 0 fires them in
            // spawn order.
            int index = _timedRandomOrder ? UnityEngine.Random.Range(0, _activeSpears.Count) : 0;
            SculptorArenaSpear spear = _activeSpears[index];
            _activeSpears.RemoveAt(index);
            spear.Launch();

            yield return new WaitForSeconds(_interval);
        }

        _isAvailable = true;
        OnAvailabilityChanged?.Invoke(this, _isAvailable);
    }


    private void OnPlayerEnteredTrigger(PlayerTrigger trigger, PlayerController player)
    {
        // Ignores triggers while no deployment is pending.
        if (_isAvailable)
        {
            return;
        }

        for (int i = 0; i < _triggers.Length; i++)
        {
            if (_triggers[i] == trigger)
            {
                SculptorArenaSpear spear = _activeSpears[i];
                if (spear != null)
                {
                    spear.Launch();
                    // The slot is nulled instead of removed so the remaining spears keep their
                    // trigger indices.
                    _activeSpears[i] = null;

                    // Check if all spears have been launched
                    for (int s = 0; s < _activeSpears.Count; s++)
                    {
                        if (_activeSpears[s] != null)
                        {
                            return;
                        }
                    }

                    // Reached only when every slot is null, meaning this trigger fired the last
                    // spear.
                    _activeSpears.Clear();
                    _isAvailable = true;
                    OnAvailabilityChanged?.Invoke(this, _isAvailable);
                }
            }
        }
    }

    private void Awake()
    {
        // Subscribes only in trigger mode; OnDestroy unsubscribes under the same condition.
        if (_triggerType == ETriggerType.CollisionTrigger)
        {
            for (int i = 0; i < _triggers.Length; i++)
            {
                _triggers[i].OnPlayerEnter += OnPlayerEnteredTrigger;
            }
        }
    }

    private void OnDestroy()
    {
        if (_triggerType == ETriggerType.CollisionTrigger)
        {
            for (int i = 0; i < _triggers.Length; i++)
            {
                _triggers[i].OnPlayerEnter -= OnPlayerEnteredTrigger;
            }
        }
    }

}
