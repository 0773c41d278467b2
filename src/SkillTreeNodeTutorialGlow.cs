/*
 * Shows a tutorial glow on a skill tree node while the tutorial controller marks the burst glow
 * active. The component removes itself once the tutorial stage has passed SpellSwap, either when
 * it is enabled or during Update while it is glowing. Disabling the component always hides the
 * glow.
 */
using UnityEngine;

public class SkillTreeNodeTutorialGlow : MonoBehaviour
{
    [SerializeField]
    private GameObject _glow;
    private bool _glowing;

    private void OnEnable()
    {
        if (Singleton<TutorialController>.Instance.CurrentStage > SaveSystem.WorldData.ETutorialStage.SpellSwap)
        {
            // Destroy removes only this component, and not before the current frame ends, so the
            // glow check below still runs in this call.
            Destroy(this);
        }
        if (Singleton<TutorialController>.Instance.SkillTreeBurstGlowing)
        {
            _glow.SetActive(true);
            _glowing = true;
        }
    }

    private void OnDisable()
    {
        _glow.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Only a component that turned its glow on here watches for the stage change.
        if (_glowing && Singleton<TutorialController>.Instance.CurrentStage > SaveSystem.WorldData.ETutorialStage.SpellSwap)
        {
            _glowing = false;
            _glow.SetActive(false);
            Destroy(this);
        }
    }
}
