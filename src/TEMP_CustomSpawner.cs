/*
 * Spawns a prefab unit as a child of this object each time the linked trigger receiver raises its
 * simple trigger event.
 */
using UnityEngine;

public class TEMP_CustomSpawner : MonoBehaviour
{
    [SerializeField] private TriggerReceiver _trigger;
    [SerializeField] private UnitController _prefab;
    [SerializeField] private Transform _spawnPoint;

    private void OnTriggerReceived()
    {
        var spawnPos = _spawnPoint.position;
        // Forces z to -1, whatever the spawn point's depth.
        spawnPos.z = -1;
        
        Instantiate(_prefab, spawnPos, Quaternion.identity, transform);
    }

    private void Awake()
    {
        _trigger.OnReceivedTriggerSimple += OnTriggerReceived;
    }
}
