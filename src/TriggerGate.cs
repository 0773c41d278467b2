/*
 * Counts trigger events from player trigger volumes, trigger receivers, spawner unit deaths and
 * cocoons, and fires a one-shot sequence of outputs once the count reaches
 * _triggerReceiveCountToRun. IncreaseTriggerCount checks an optional global flag and query set
 * list, then starts IDelayedTrigger. That coroutine runs an event tree, fires receivers, grants
 * currency and items, sets a flag and deactivates the object. Waits between steps end early for
 * good once the player dies. Awake subscribes to every source, and OnDestroy unsubscribes from
 * those still listed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScriptedEvents;
using SaveSystem;
using Newtonsoft.Json;

public class TriggerGate : MonoBehaviour
{
    [Header("Input")]
    [SerializeField]
    private List<PlayerTrigger> _collisionTriggers;
    [SerializeField]
    private TriggerReceiver[] _triggerReceivers;
    [SerializeField]
    private List<UnitSpawner> _spawnerDeaths;
    [SerializeField]
    private List<Cocoon> _cocoonDeaths;

    /// <summary>
    /// If this flag is already true in the active save, the gate never fires; otherwise firing sets
    /// it to true, so the outputs run once per save.
    /// </summary>
    [SerializeField]
    [GlobalFlag]
    private string _useFlag;

    [Header("Output")]
    [SerializeField]
    private float _delay;
    [SerializeField]
    private EventTreeSO _eventTree;
    /// <summary>
    /// Every enabled TriggerReceiver registered under this id is fired, one after another.
    /// </summary>
    [SerializeField]
    private string _triggerBroadcast;
    [SerializeField]
    private TriggerReceiver[] _triggerDirect;
    [SerializeField]
    private int _addBP;
    [SerializeField]
    private int _addGlands;
    [SerializeField]
    private PlayerItemBaseSO[] _addItems;
    [SerializeField]
    [GlobalFlag]
    private string _setFlagKey;
    [SerializeField]
    private string _setFlagValue;
    [SerializeField]
    private QuerySetList _querySetList;

    /// <summary>
    /// Counts received events; _activated then latches so that later events do nothing.
    /// </summary>
    private int _currentCount;
    private bool _activated;
    /// <summary>
    /// Set on player death and never cleared, so every later wait ends immediately.
    /// </summary>
    private bool _ignoreDelay;

    public string FlagKeyToSet => _setFlagKey;

    /// <summary>
    /// Polls once per frame until the duration elapses; a zero duration or _ignoreDelay ends it at
    /// once. For duration 2 started at Time.time 10, endTime is 12, and it yields each frame until
    /// 12 or until the player dies.
    /// </summary>
    private IEnumerator WaitForSecondsOrIgnoreDelay(float duration)
    {
        float endTime = Time.time + duration;
        while (Time.time < endTime && !(_ignoreDelay || duration == 0))
        {
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Outputs run in a fixed order: event tree, broadcast receivers and direct receivers, each
    /// followed by an _interval wait, then currency, items and flag with no waits. With _delay 1,
    /// _interval 0.5, no tree, two broadcast receivers and one direct receiver, rewards arrive
    /// after about 1 + 3 × 0.5 = 2.5 seconds.
    /// </summary>
    private IEnumerator IDelayedTrigger()
    {
        yield return WaitForSecondsOrIgnoreDelay(_delay);

        if (_eventTree != null)
        {
            EventTreeFacade.Instance.RunEventTree(_eventTree);
            yield return WaitForSecondsOrIgnoreDelay(_interval);
        }

        if (!string.IsNullOrEmpty(_triggerBroadcast))
        {
            var broadcastReceivers = TriggerReceiver.GetTriggers(_triggerBroadcast);

            for (int i = 0; i < broadcastReceivers.Count; ++i)
            {
                broadcastReceivers[i].TriggerSimple();
                yield return WaitForSecondsOrIgnoreDelay(_interval);
            }
        }

        for (int i = 0; i < _triggerDirect.Length; ++i)
        {
            // A null entry is logged and skipped without spending an interval.
            if (_triggerDirect[i] == null)
            {
                // Have happened a few times for some reason
                Debug.Log("triggering direct gameobject null (exploded by amulet)");
            }
            else
            {
                _triggerDirect[i].TriggerSimple();
                yield return WaitForSecondsOrIgnoreDelay(_interval);
            }
        }

        if (_addBP != 0)
        {
            PlayerInventory.AddGoldCurrentInstance(_addBP);
        }
        if (_addGlands != 0)
        {
            PlayerInventory.AddGlands(_addGlands);
        }

        for (int i = 0; i < _addItems.Length; ++i)
        {
            PlayerInventory.AddItemToInventory(_addItems[i], false, 1);
        }

        if (!string.IsNullOrEmpty(_setFlagKey))
        {
            SavesHandler.ActiveSave.GlobalFlags.SetFlag(_setFlagKey, _setFlagValue);
        }

        // Deactivates the gate after all outputs; its event handlers stay attached until
        // OnDestroy.
        gameObject.SetActive(false);

        yield break;
    }

    [SerializeField]
    private int _triggerReceiveCountToRun = 1;
    [SerializeField]
    private float _interval = 0.5f;

    /// <summary>
    /// _activated is set before the flag and query checks, so a gate that fails either check stays
    /// latched and never fires later.
    /// </summary>
    private void IncreaseTriggerCount()
    {
        if (_activated)
            return;

        _currentCount++;

        if (_currentCount >= _triggerReceiveCountToRun)
        {
            _activated = true;

            // check flag before activating (used for after bosses)
            if (!string.IsNullOrEmpty(_useFlag))
            {
                bool? flagValue = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_useFlag);
                if (flagValue != null && flagValue.Value)
                {
                    // flag was already set, do not spawn anything
                    return;
                }
            }

            if (_querySetList != null)
            {
                if (!_querySetList.Validate())
                    return;
            }

            if (!string.IsNullOrEmpty(_useFlag))
            {
                SavesHandler.ActiveSave.GlobalFlags.SetFlag(_useFlag, true);
            }

            StartCoroutine(IDelayedTrigger());
        }
    }

    /// <summary>
    /// Unsubscribing and removing the volume makes it count once, whereas trigger receivers count
    /// every time they fire.
    /// </summary>
    private void OnCollisionTrigger(PlayerTrigger trigger, PlayerController player)
    {
        trigger.OnPlayerEnter -= OnCollisionTrigger;
        _collisionTriggers.Remove(trigger);

        IncreaseTriggerCount();
    }

    private void OnTriggerReceive()
    {
        IncreaseTriggerCount();
    }

    private void OnSpawnerDeath(UnitSpawner spawner, UnitController unit)
    {
        spawner.OnUnitDeath -= OnSpawnerDeath;
        _spawnerDeaths.Remove(spawner);

        IncreaseTriggerCount();
    }

    private void OnCocoonDeath(Cocoon cocoon, UnitController unit)
    {
        // Dropping all three cocoon handlers makes a cocoon count once, whether it dies, spawns a
        // friendly unit or drops a reward.
        cocoon.OnUnitDeath -= OnCocoonDeath;
        cocoon.OnUnitSpawned -= OnCocoonUnitSpawned;
        cocoon.OnRewardDropped -= OnCocoonRewardDropped;
        _cocoonDeaths.Remove(cocoon);

        IncreaseTriggerCount();
    }

    /// <summary>
    /// Only a friendly spawn counts; otherwise the cocoon stays subscribed.
    /// </summary>
    private void OnCocoonUnitSpawned(Cocoon cocoon, UnitController unit)
    {
        if (!unit.IsFriendly)
            return;

        cocoon.OnUnitDeath -= OnCocoonDeath;
        cocoon.OnUnitSpawned -= OnCocoonUnitSpawned;
        cocoon.OnRewardDropped -= OnCocoonRewardDropped;
        _cocoonDeaths.Remove(cocoon);

        IncreaseTriggerCount();
    }

    private void OnCocoonRewardDropped(Cocoon cocoon)
    {
        cocoon.OnUnitDeath -= OnCocoonDeath;
        cocoon.OnUnitSpawned -= OnCocoonUnitSpawned;
        cocoon.OnRewardDropped -= OnCocoonRewardDropped;
        _cocoonDeaths.Remove(cocoon);

        IncreaseTriggerCount();
    }

    private void OnPlayerDeath(PlayerController obj)
    {
        _ignoreDelay = true;
    }

    private void Awake()
    {
        for (int i = 0; i < _collisionTriggers.Count; ++i)
        {
            _collisionTriggers[i].OnPlayerEnter += OnCollisionTrigger;
        }
        for (int i = 0; i < _triggerReceivers.Length; ++i)
        {
            _triggerReceivers[i].OnReceivedTriggerSimple += OnTriggerReceive;
        }
        for (int i = 0; i < _spawnerDeaths.Count; ++i)
        {
            _spawnerDeaths[i].OnUnitDeath += OnSpawnerDeath;
        }
        for (int i = 0; i < _cocoonDeaths.Count; ++i)
        {
            _cocoonDeaths[i].OnUnitDeath += OnCocoonDeath;
            _cocoonDeaths[i].OnUnitSpawned += OnCocoonUnitSpawned;
            _cocoonDeaths[i].OnRewardDropped += OnCocoonRewardDropped;
        }

        SceneController.Instance.OnPlayerDeathCallback += OnPlayerDeath;
    }

    /// <summary>
    /// The lists no longer hold sources that already fired, because their handlers removed them.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < _collisionTriggers.Count; ++i)
        {
            _collisionTriggers[i].OnPlayerEnter -= OnCollisionTrigger;
        }
        for (int i = 0; i < _triggerReceivers.Length; ++i)
        {
            _triggerReceivers[i].OnReceivedTriggerSimple -= OnTriggerReceive;
        }
        for (int i = 0; i < _spawnerDeaths.Count; ++i)
        {
            _spawnerDeaths[i].OnUnitDeath -= OnSpawnerDeath;
        }
        for (int i = 0; i < _cocoonDeaths.Count; ++i)
        {
            _cocoonDeaths[i].OnUnitDeath -= OnCocoonDeath;
            _cocoonDeaths[i].OnUnitSpawned -= OnCocoonUnitSpawned;
            _cocoonDeaths[i].OnRewardDropped -= OnCocoonRewardDropped;
        }

        SceneController.Instance.OnPlayerDeathCallback -= OnPlayerDeath;
    }
}
