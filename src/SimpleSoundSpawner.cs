/*
 * Plays a sound once each time the object is enabled: at the object's position when _usePosition
 * is set, or through the plain Play overload otherwise. An empty ID plays nothing.
 */
using ClockStone;
using UnityEngine;

public class SimpleSoundSpawner : MonoBehaviour
{
    [SerializeField] string _soundID;
    [SerializeField] bool _usePosition;

    private void OnEnable()
    {
        if (string.IsNullOrEmpty(_soundID)) { return; }
        if(_usePosition)
        {
            AudioController.Play(_soundID, transform.position, null);
            return;
        }
        AudioController.Play(_soundID);
    }
}
