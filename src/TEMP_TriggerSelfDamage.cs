/*
 * Activates the assigned object when the player uses this object's PlayerTrigger.
 */
using UnityEngine;

public class TEMP_TriggerSelfDamage : MonoBehaviour
{
    [SerializeField] private GameObject _damagingTrigger;

    private void Awake()
    {
        // Needs a PlayerTrigger on the same GameObject.
        GetComponent<PlayerTrigger>().OnPlayerUseAction += OnUse;
    }
    
    private void OnUse(PlayerTrigger trigger, PlayerController player)
    {
        _damagingTrigger.SetActive(true);
    }
}
