/*
 * Draws an editor gizmo box around this object with the camera's view dimensions, plus a short
 * marker line below it; Size and Bounds give the same dimensions to other code.
 */
using UnityEngine;

public class TEMP_CameraFrustum : MonoBehaviour
{
    [SerializeField] private float _cameraSize = 2.2f;
    [SerializeField] private float _aspectRatio = 1.7777777f;
    [SerializeField] private Vector2 _multiplier = Vector2.one;
    [SerializeField] private Color _color = Color.gray;
    
    private float _cameraHeightFromPlayer = -1f;

    public float Size => _cameraSize * _multiplier.y;

    /// <summary>
    /// Width is size*2*aspect*multiplier.x and height is size*2*multiplier.y; with the defaults
    /// that is about 7.82 by 4.4.
    /// </summary>
    public Bounds Bounds =>
        new Bounds(transform.position,
            new Vector2(
                _cameraSize * 2 * _aspectRatio * _multiplier.x,
                _cameraSize * 2 * _multiplier.y));

    private void OnDrawGizmos()
    {
        Gizmos.color = _color;
        Gizmos.DrawWireCube(transform.position,
            new Vector2(
                _cameraSize * 2 * _aspectRatio * _multiplier.x,
                _cameraSize * 2 * _multiplier.y));

        // The value -1 means the height has not been read yet, so the asset lookup runs only on
        // the first draw, unless AddHeight itself is negative.
        if (_cameraHeightFromPlayer < 0f)
        {
            _cameraHeightFromPlayer = AssetDatabaseSO.Instance.CameraSettings.AddHeight;
        }
        
        // A 0.32-unit horizontal line placed AddHeight below the center.
        Gizmos.DrawLine(transform.position + new Vector3(-0.16f, -_cameraHeightFromPlayer),
            transform.position + new Vector3(0.16f, -_cameraHeightFromPlayer));
    }
}
