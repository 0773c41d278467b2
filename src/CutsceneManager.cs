/*
 * Runs a cutscene scene by index and returns control afterwards. The load coroutine locks player
 * controls, disables UI input and makes the player ignore damage, optionally fades to black, sets
 * Time.timeScale to 0 and loads the cutscene scene additively. It then waits for that scene's
 * CutsceneController to register and subscribes to OnCompleted. On completion the unload coroutine
 * reverses each of these steps in turn and invokes the caller's callback once.
 */
using MoonscarsUI;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneManager : Singleton<CutsceneManager>
{
    [SerializeField]
    private string[] _cutsceneSceneNames;

    private Coroutine _loadCoroutine;
    private CutsceneController _cutsceneController;
    private System.Action _onCompleteCallback;
    private bool _doFade;

    /// <summary>
    /// The index must lie within _cutsceneSceneNames; the fade flag is also read by the unload
    /// coroutine.
    /// </summary>
    public void RunCutscene(int index, bool doFade, System.Action onComplete)
    {
        _doFade = doFade;
        _loadCoroutine = StartCoroutine(CLoadCutscene(index, onComplete));
    }

    private IEnumerator CLoadCutscene(int index, System.Action onComplete)
    {
        _onCompleteCallback = onComplete;

        // Each Retain or IgnoreDamageRetain call here is paired with a Release call in
        // CUnloadCutscene.
        Singleton<PlayerInputFacade>.Instance.RetainLockControls();
        Singleton<ScreenUIController>.Instance.DisableInputRetain();
        Singleton<SceneController>.Instance.Player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRetain();

        if (_doFade)
        {
            Singleton<ScreenUIController>.Instance.BlackScreenController.FadeIn(1, Color.black, false, null, false);
            Singleton<ScreenUIController>.Instance.FadeHUD(0, 1, null);

            yield return new WaitForSecondsRealtime(1f);
        }

        // Freezing scaled time stops the world; CutsceneController keeps working in unscaled time.
        Time.timeScale = 0;

        SceneManager.LoadScene(_cutsceneSceneNames[index], LoadSceneMode.Additive);

        // LoadScene finishes on a later frame, so the code polls until the cutscene's
        // CutsceneController has registered itself in Awake.
        while (Singleton<CutsceneController>.Instance == null)
        {
            yield return null;
        }

        _cutsceneController = Singleton<CutsceneController>.Instance;
        _cutsceneController.OnCompleted += OnCutsceneCompleted;

        _loadCoroutine = null;
    }

    private IEnumerator CUnloadCutscene()
    {
        // The scene is found through the controller's own GameObject, so the stored scene name is
        // not needed here.
        SceneManager.UnloadSceneAsync(_cutsceneController.gameObject.scene, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);

        // The world runs again while the black screen fades out.
        Time.timeScale = 1;

        if (_doFade)
        {
            Singleton<ScreenUIController>.Instance.BlackScreenController.FadeOut(1, null, false);
            Singleton<ScreenUIController>.Instance.FadeHUD(1, 1, null);
            yield return new WaitForSecondsRealtime(1f);
        }

        Singleton<PlayerInputFacade>.Instance.ReleaseLockControls();
        Singleton<ScreenUIController>.Instance.DisableInputRelease();
        Singleton<SceneController>.Instance.Player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRelease();

        _loadCoroutine = null;
        // The callback is cleared after it runs so it cannot fire twice.
        _onCompleteCallback?.Invoke();
        _onCompleteCallback = null;
    }

    private void OnCutsceneCompleted(CutsceneController controller)
    {
        // Unsubscribing first means only the first OnCompleted from this controller starts an
        // unload.
        controller.OnCompleted -= OnCutsceneCompleted;

        _loadCoroutine = StartCoroutine(CUnloadCutscene());
    }

    private void Awake()
    {
        RegisterSingleton(this);
    }
}
