/*
 * Renders this camera into a screen-sized linear ARGB32 render texture made in Awake, exposes it
 * to the assigned material as _CameraBuffer, and destroys it with the component.
 */
using UnityEngine;

public class Camera2Script : MonoBehaviour
{
    [SerializeField] Material _camera2Material = null;
    RenderTexture _cameraBuffer;
    Camera _cam;

    private void Awake()
    {
        // Size is fixed at Awake, so later resolution changes leave the buffer at the old size.
        _cameraBuffer = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        _camera2Material.SetTexture("_CameraBuffer", _cameraBuffer);
        _cam = GetComponent<Camera>();
        _cam.targetTexture = _cameraBuffer;
    }

    private void OnDestroy()
    {
        Destroy(_cameraBuffer);
    }
}
