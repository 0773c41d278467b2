/*
 * Lowers a bridge once the player owns a given item. If the item is already owned when the object
 * wakes, the bridge is set flat at once. Otherwise, the first player entering the trigger while
 * owning it starts a rotation from 90 to 0 degrees over _animDuration.
 */
using System.Collections;
using UnityEngine;

public class TEMP_ExteriorBridge : MonoBehaviour
{
    [SerializeField] private PlayerTrigger _trigger;
    [SerializeField] private PlayerItemBaseSO _requiredKey;

    [SerializeField] private Transform _rotationPoint = null;
    [SerializeField] private float _animDuration = 3.0f;

    //PRIVATE 
    private bool _lowered = false;

    //CORE METHODS-----
    private IEnumerator CLowerBridge()
    {
        float startTime = Time.time;
        float endTime = startTime + _animDuration;

        float alpha = 0.0f;
        while (Time.time < endTime)
        {
            alpha = Mathf.InverseLerp(startTime, endTime, Time.time);
            // For example, with a 3 s duration, 1.5 s in alpha is 0.5 and the angle is 45 degrees.
            _rotationPoint.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(90, 0, alpha));
            yield return null;
        }
        _rotationPoint.localRotation = Quaternion.identity;
    }

    //EVENT HANDLERS ------
    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        if (_lowered == false && PlayerInventory.IsItemOwned(_requiredKey))
        {
            StartCoroutine(CLowerBridge());
            // Set right away so later entries during the animation do not start it again.
            _lowered = true;
        }
    }

    //UNITY METHODS------
    private void Awake()
    {
        _trigger.OnPlayerEnter += OnPlayerEnter;

        //Initialize state
        if (PlayerInventory.IsItemOwned(_requiredKey))
        {
            _lowered = true;
            _rotationPoint.localRotation = Quaternion.identity;
        }
    }
}
