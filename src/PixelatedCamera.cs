/*
 * When _enabled is set, snaps the camera down to a 0.01-unit grid just before it renders, then
 * resets its local position to x and y of 0, keeping the saved z.
 */
using UnityEngine;

public class PixelatedCamera : MonoBehaviour
{
    bool _enabled = false;

    Vector3 _originalPosition;

    private void OnPreRender()
    {
        if (_enabled)
        {
            _originalPosition = transform.position;
            transform.position = new Vector3(
                Mathf.Floor(transform.position.x * 100.0f) / 100.0f,
                Mathf.Floor(transform.position.y * 100.0f) / 100.0f,
                _originalPosition.z);
        }
    }

    private void OnPostRender()
    {
        if (_enabled)
        {
            transform.localPosition = new Vector3(0.0f, 0.0f, _originalPosition.z);
        }
    }
}
