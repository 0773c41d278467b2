/*
 * Moves a content transform against camera motion to give a parallax effect. The position works
 * out to the content's start position plus (1 − coefficient) times the camera's offset from the
 * origin.
 */
using UnityEngine;


public class ParallaxLayer : MonoBehaviour
{
    [SerializeField]
    private Transform _origin;
    [SerializeField]
    private Transform _content;
    [SerializeField]
    private Vector2 _parallaxCoeficient = Vector2.one;


    private Transform _camera;
    private Vector3 _deltaInitial;

    public Transform Content => _content;
    public Vector2 ParallaxCoeficient => _parallaxCoeficient;

    /// <summary>
    /// Captures the origin-to-content offset again, as Start does.
    /// </summary>
    public void OnEditorPreviewStart()
    {
        _deltaInitial = _origin.position - _content.position;
    }

    public void UpdateContentPosition(Vector3 cameraPos)
    {
        Vector3 deltaToCamera = cameraPos - _origin.position;

        // Example: with origin and content both at (0,0) and the camera at (10,0), a coefficient
        // of 1 keeps the content at (0,0), 0.5 puts it at (5,0), and 0 moves it with the camera to
        // (10,0).
        Vector3 targetPos = cameraPos - _deltaInitial;

        targetPos -= new Vector3(deltaToCamera.x * _parallaxCoeficient.x, deltaToCamera.y * _parallaxCoeficient.y, 0);

        // The content keeps its own depth; only x and y follow the formula.
        targetPos.z = _content.position.z;

        _content.position = targetPos;
    }

    public void ResetContentPositionXY()
    {
        _content.position = new Vector3(0, 0, _content.position.z);
    }

    private void Start()
    {
        _camera = Singleton<CameraController>.Instance.transform;

        _deltaInitial = _origin.position - _content.position;
    }

    /// <summary>
    /// Running in LateUpdate lets it use the camera's position after that frame's camera movement.
    /// </summary>
    private void LateUpdate()
    {
        UpdateContentPosition(_camera.position);
    }
}
