/*
 * Camera zone for arenas that keeps a list of tracked transforms and, each frame, moves the zone's
 * target transform so the camera follows their average position within set limits. Activate and
 * Deactivate add or remove the player through AddTargetTrack and RemoveTargetTRack. These also
 * enter the zone with the CameraController when the list gains its first entry and exit it when
 * the list empties. Update maps the average from the player-bounds rectangle onto the
 * camera-limits rectangle, axis by axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraZoneArena : CameraZone {
    [Header("Arena Setup")]
    [SerializeField]
    private Transform _cameraLimitLeftBottom;
    [SerializeField]
    private Transform _cameraLimitRightTop;

    [SerializeField]
    private Transform _playerBoundsLeftBottom;
    [SerializeField]
    private Transform _playerBoundsRightTop;

    [SerializeField]
    bool _useX = true;
    [SerializeField]
    bool _useY = true;

    /// <summary>
    /// Duplicates are allowed, so a transform added twice weighs twice in the average and needs two
    /// removals.
    /// </summary>
    List<Transform> _targetsTrack = new List<Transform>();

    float _aspectRatioOffset;

    public override void Activate()
    {
        AddTargetTrack(Singleton<SceneController>.Instance.Player.transform);
        base.Activate();
    }

    public override void Deactivate()
    {
        RemoveTargetTRack(Singleton<SceneController>.Instance.Player.transform);
        base.Deactivate();
    }

    public void AddTargetTrack(Transform target)
    {
        Debug.Log("Camera tracking add: " + target.gameObject.name);
        _targetsTrack.Add(target);


        //// scaling correction ratio offset

        Camera cam = Singleton<CameraController>.Instance.Camera;
        // These are the half-widths of a 16:9 view and of the current view at the same
        // orthographic size. For example, size 5 at aspect 4:3 gives 8.89 and 6.67, so the offset
        // is 2.22, while views at 16:9 or wider give an offset of 0.
        float targetW = 16.0f / 9.0f * cam.orthographicSize;
        float currentW = cam.aspect * cam.orthographicSize;
        _aspectRatioOffset = Mathf.Max(targetW - currentW, 0.0f);

        Debug.LogFormat("<color=blue>RATIO</color> targetW: {0}; currentW: {1}; ratio offset: {2}", targetW, currentW, _aspectRatioOffset);


        if (_targetsTrack.Count == 1)
        {
            Singleton<CameraController>.Instance.CameraZoneEnter(this);
        }
    }

    public void RemoveTargetTRack(Transform target)
    {
        Debug.Log("Camera tracking remove: " + target.gameObject.name);
        if (_targetsTrack.Contains(target))
        {
            _targetsTrack.Remove(target);
        }
        else
        {
            Debug.LogWarning("CameraZoneArena::RemoveTargetTrack() - was unable to remove as it isn't contained");
        }

        // Exit is requested whenever the list is empty afterwards, including when the target was
        // not found.
        if (_targetsTrack.Count == 0)
        {
            Singleton<CameraController>.Instance.CameraZoneExit(this);
        }
    }

    public void Clear()
    {
        _targetsTrack.Clear();
        Singleton<CameraController>.Instance.CameraZoneExit(this);
    }

    private void Update()
    {
        if (_targetsTrack.Count == 0)
        {
            return;
        }

        Vector3 averagePos = _targetsTrack[0].position;
        for (int a = 1; a < _targetsTrack.Count; a++)
        {
            averagePos += _targetsTrack[a].position;
        }
        averagePos /= _targetsTrack.Count;


        // InverseLerp clamps to 0..1, so an average outside the player bounds pins the camera at
        // the matching limit.
        float factorX = Mathf.InverseLerp(_playerBoundsLeftBottom.position.x, _playerBoundsRightTop.position.x, averagePos.x);
        float factorY = Mathf.InverseLerp(_playerBoundsLeftBottom.position.y, _playerBoundsRightTop.position.y, averagePos.y);
        
        Vector2 cameraPos = new Vector2();

        if (_useX)
        {
            // The x limits are widened by the aspect offset on both sides. For example, bounds
            // 0..10, average x 5, limits -2..2 and offset 0 give factor 0.5 and camera x 0.
            cameraPos.x = Mathf.Lerp(_cameraLimitLeftBottom.position.x - _aspectRatioOffset, _cameraLimitRightTop.position.x + _aspectRatioOffset, factorX);
        }
        else
        {
            cameraPos.x = _targetPositionTransform.position.x;
        }

        
        if (_useY)
        {
            cameraPos.y = Mathf.Lerp(_cameraLimitLeftBottom.position.y, _cameraLimitRightTop.position.y, factorY);
        }
        else
        {
            cameraPos.y = _targetPositionTransform.position.y;
        }
        // Assigning a Vector2 sets z to 0 on the target transform.
        _targetPositionTransform.position = cameraPos;
    }
}
