/*
 * Makes a platform crumble after something stands on it and, optionally, come back. A step event
 * from the indicator starts one CDestroy coroutine, and the _dissapeared flag blocks further
 * starts until that routine has fully finished, respawn included. The routine shows particles and
 * waits _destroyTime. It then disables the listed objects and plays the disappear visuals and
 * sound. Unless _respawnTime is negative, it then plays the appear visuals so they end exactly
 * _respawnTime seconds after the platform vanished, and re-enables the objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformTimed : MonoBehaviour
{
    [SerializeField] private float _destroyTime = 0.5f;
    /// <summary>
    /// A negative value means the platform stays gone for good once it has crumbled.
    /// </summary>
    [SerializeField] private float _respawnTime = -1.0f;
    [SerializeField] private SteppedOnIndicator _stepIndicator = null;
    [SerializeField] private GameObject[] _objectsToDisable = null;
    [SerializeField] private ParticleSystem _particlesToEnableWhileWaiting = null;

    [Header("Visuals")]
    [SerializeField] private SpritesheetController _appearBody = null;
    [SerializeField] private SpritesheetController _appearFX = null;
    [SerializeField] private SpritesheetController _disappearBody = null;

    [Header("SFX")]
    [SerializeField] private string _appearSoundID = null;
    [SerializeField] private string _dissappearSoundID = null;

    // PRIVATE
    private bool _dissapeared = false;

    private float _appearAnimTime = 0.0f;

    // CORE METHODS ------
    private IEnumerator CDestroy()
    {
        // This is set before the first yield, so step events raised in the following frames see it
        // and return.
        _dissapeared = true;

        _particlesToEnableWhileWaiting.gameObject.SetActive(true);
        yield return new WaitForSeconds(_destroyTime);

        for (int i = 0; i < _objectsToDisable.Length; i++)
        {
            _objectsToDisable[i].SetActive(false);
        }

        _disappearBody.gameObject.SetActive(true);
        if (string.IsNullOrEmpty(_dissappearSoundID) == false)
        {
            AudioController.Play(_dissappearSoundID);
        }

        if (_respawnTime < 0.0f)
            yield break;

        // The appear animation starts early so that it ends on time. For example, a _respawnTime
        // of 3.0 and an animation of 0.8 s give 2.2 s of waiting and then 0.8 s of animation.
        float waitTime = _respawnTime - _appearAnimTime;

        yield return new WaitForSeconds(waitTime);

        _appearBody.gameObject.SetActive(true);
        _appearFX.gameObject.SetActive(true);
        if (string.IsNullOrEmpty(_appearSoundID) == false)
        {
            AudioController.Play(_appearSoundID);
        }

        yield return new WaitForSeconds(_appearAnimTime);

        for (int i = 0; i < _objectsToDisable.Length; i++)
        {
            _objectsToDisable[i].SetActive(true);
        }

        _dissapeared = false;
    }

    // EVENT HANDLERS ------
    private void OnStepEnter()
    {
        if (_dissapeared)
            return;

        StartCoroutine(CDestroy());
    }

    // UNITY METHODS ----
    private void Awake()
    {
        _stepIndicator.OnStepEnter += OnStepEnter;
        // This is seconds per frame times frame count. For example, 0.1 s × 8 frames = 0.8 s,
        // which CDestroy uses to time the respawn.
        _appearAnimTime = _appearBody.Interval * _appearBody.FrameCount;
    }
}
