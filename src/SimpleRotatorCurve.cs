/*
 * Sets the local Z rotation each frame to a curve evaluated at elapsed time. Time is measured from
 * the last enable when _timeSinceEnabled is set, and from game start otherwise, since _startTime
 * then stays 0.
 */
using UnityEngine;

public class SimpleRotatorCurve : MonoBehaviour
{
    [SerializeField] private AnimationCurve _curve = default;
    [SerializeField] bool _timeSinceEnabled = default;
    
    private float _startTime = 0;
    
    [ContextMenu("Setup Pixel Rotation")]
    private void SetupPixelRotation()
    {
        GetComponent<SpriteRenderer>().material = AssetDatabaseSO.Instance.EditorLinks.SpriteRotationMaterial;
        gameObject.AddComponent<PixelRotationSprite>();
    } 

    private void OnEnable()
    {
        if(_timeSinceEnabled)
            _startTime = Time.time;
    }

    private void Update()
    {
        transform.localRotation = Quaternion.Euler(0, 0, _curve.Evaluate(Time.time - _startTime));
    }
}
