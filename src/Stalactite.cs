/*
 * A hanging hazard that falls after a short shake. Fall can be reached from a trigger signal or
 * another script; it arms the damager, starts shaking and records the position. Update waits until
 * the anticipation time has passed, then plays the detach sound and turns on physics simulation so
 * the body drops. The first collision plays the impact sound and effect, then either resets the
 * stalactite to its recorded position or destroys it.
 */
using UnityEngine;

public class Stalactite : MonoBehaviour
{
    [SerializeField] private float _anticipationTime = 0.5f;
    [SerializeField] private TriggerReceiver _triggerReceiver = null;
    [SerializeField] private DamagingTrigger _damager = null;
    [SerializeField] private Rigidbody2D _rigidbody = null;
    [SerializeField] private SimpleShaker _shaker = null;
    [SerializeField] private bool _resetOnFall = false;
    [SerializeField] private GameObject _fxOnImpact = null;

    [Header("SFX")]
    [SerializeField] private string _detachSoundID = null;
    [SerializeField] private string _impactSoundID = null;

    // PRIVATE 
    private float _anticipationOverTime = 0.0f;

    /// <summary>
    /// True from Fall until a reset; it turns further Fall calls into no-ops and is exposed as
    /// IsBusy.
    /// </summary>
    private bool _activated = false;
    private bool _falling = false;
    private Vector3 _initialPosition;

    // PROPS ------
    public bool IsBusy => _activated;

    // SELF METHODS-----
    [ContextMenu("Fall")]
    public void Fall()
    {
        if (_activated)
            return;

        _activated = true;
        _shaker.enabled = true;
        // The absolute time at which the drop begins; for example, _anticipationTime 0.5 and a
        // call at time 10.0 give 10.5.
        _anticipationOverTime = Time.time + _anticipationTime;
        _damager.gameObject.SetActive(true);
        // Recorded at each Fall, so DoReset returns the stalactite to where it last hung.
        _initialPosition = transform.position;
    }

    private void DoReset()
    {
        _activated = false;
        _falling = false;
        _rigidbody.simulated = false;
        transform.position = _initialPosition;
        _damager.gameObject.SetActive(false);
    }

    // EVENT HANDLERS ------
    private void OnCollisionEnter2D(Collision2D collision)
    {
        AudioController.Play(_impactSoundID, transform.position);

        // The effect spawns at the first contact point, and only if there is one.
        if (collision.contactCount > 0)
        {
            Instantiate(_fxOnImpact, collision.GetContact(0).point, Quaternion.identity);
        }

        if (_resetOnFall)
        {
            DoReset();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnSimpleTriggerReceived()
    {
        Fall();
    }

    private void Update()
    {
        if (_falling == false && _activated)
        {
            if (Time.time > _anticipationOverTime)
            {
                _falling = true;
                AudioController.Play(_detachSoundID, transform.position);
                _rigidbody.simulated = true;
            }
        }
    }

    private void OnEnable()
    {
        _triggerReceiver.OnReceivedTriggerSimple += OnSimpleTriggerReceived;
    }

    private void OnDisable()
    {
        _triggerReceiver.OnReceivedTriggerSimple -= OnSimpleTriggerReceived;
    }
}
