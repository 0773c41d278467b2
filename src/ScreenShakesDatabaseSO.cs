/*
 * Plays a camera shake chosen by array index, logging an error and returning for an index past the
 * end or an empty slot; e.g. with three entries, index 3 only logs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SreenShakesDB", menuName = "Global SO/ScreenShakes DB")]
public class ScreenShakesDatabaseSO : ScriptableObject
{
    [SerializeField] private CameraShakeProperties[] _cameraShakes;

    public void RunCameraShake(int index)
    {
        if (_cameraShakes.Length <= index || _cameraShakes[index] == null)
        {
            Debug.LogError("ScreenShakesDatabaseSO::RunCameraShake() - Can't find CameraShake property at index " + index);
            return;
        }

        _cameraShakes[index].Apply(false);
    }
}
