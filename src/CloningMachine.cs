/*
 * Connects a player trigger to cloning the player. On use it clones only while the save's
 * CloneMachineUsedCount is zero, and runs a first-clone event tree first when one is assigned. A
 * failure text can be faded in, pulsed and faded out by CShowTextFail. Animation callbacks switch
 * the camera zone on and off, and the interaction hint is destroyed in Awake once the machine has
 * been used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;
using ScriptedEvents;

/// <summary>
/// Controller for the cloning machine
/// </summary>
public class CloningMachine : MonoBehaviour
{
    [SerializeField] private PlayerTrigger _trigger;
    [SerializeField] private Animator _animator;

    [SerializeField] private CameraZone _cameraZone;

    [SerializeField] private TextMesh _useFailedText;

    [SerializeField] private GameObject _interactableHint;

    [SerializeField] private EventTreeSO _firstCloneEvent;

    private const string k_doCloneEnter = "doCloneEnter";

    private Coroutine _failTextShowCoroutine;

    private IEnumerator CShowTextFail()
    {
        _useFailedText.gameObject.SetActive(true);

        // The phase advances 20 radians per second. Cos from π to 2π fades alpha from 0 to 1 in
        // about 0.16 s. Four π of pulsing between 0.5 and 1 follows, about 0.63 s. Finally, 2π to
        // 3π fades back to 0.
        float t = Mathf.PI;
        while (t < Mathf.PI * 2f)
        {
            _useFailedText.color = new Color(1, 1, 1, (Mathf.Cos(t) + 1) * .5f);
            yield return null;
            t += Time.deltaTime * 20f;
        }

        t = 0;
        while (t < Mathf.PI * 4f)
        {
            _useFailedText.color = new Color(1, 1, 1, (.75f + Mathf.Cos(t) * .25f));
            yield return null;
            t += Time.deltaTime * 20f;
        }

        t = Mathf.PI * 2f;
        while (t < Mathf.PI * 3f)
        {
            _useFailedText.color = new Color(1, 1, 1, (Mathf.Cos(t) + 1) * .5f);
            yield return null;
            t += Time.deltaTime * 20f;
        }

        _useFailedText.gameObject.SetActive(false);

        _failTextShowCoroutine = null;
    }

    private void OnPlayerUse(PlayerTrigger trigger, PlayerController player)
    {
        // When the machine has already been used, pressing use does nothing here.
        if (SavesHandler.ActiveSave.WorldData.CloneMachineUsedCount == 0)
        {
            if (SavesHandler.ActiveSave.WorldData.CloneMachineUsedCount == 0 && _firstCloneEvent != null)
            {
                // Cloning happens when the tree reports completion, whatever the completed flag
                // says; the player captured at use time is the one cloned.
                EventTreeFacade.Instance.RunEventTree(_firstCloneEvent).OnEventTreeCompleted += (eventTree, completed) => { SceneController.Instance.CloneOriginal(player); };
            }
            else
            {
                SceneController.Instance.CloneOriginal(player);
            }
        }
    }

    private void OnAnimationCallbackCameraZoneActivate()
    {
        _cameraZone.Activate();
    }

    private void OnAnimationCallbackCameraZoneDeactivate()
    {
        _cameraZone.Deactivate();
    }

    #region MONO

    private void Awake()
    {
        _trigger.OnPlayerUseAction += OnPlayerUse;

        // The hint only exists for a machine that has never been used.
        if ( SavesHandler.ActiveSave.WorldData.CloneMachineUsedCount != 0 )
        {
            Destroy(_interactableHint);
        }
    }

    #endregion
}
