/*
 * Loads RootScene in single mode, then waits in real time until SceneStreamerController reports no
 * loading in progress. It then calls the supplied callback and destroys itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SimpleLoadGameAndWaitForLoadComplete : MonoBehaviour
{
    private System.Action _onGameLoaded = null;
    private Coroutine _waitCoroutine = null;

    public void LoadRootScene(System.Action onGameLoaded)
    {
        // Kept alive across the single-mode load, which would otherwise unload this object and
        // stop its coroutine.
        DontDestroyOnLoad(gameObject);
        
        _onGameLoaded = onGameLoaded;
        
        SceneManager.LoadScene("RootScene", LoadSceneMode.Single);

        // A repeated call still reloads the scene and replaces the callback, but reuses the wait
        // that is already running.
        if(_waitCoroutine != null)
        {
            Debug.LogError("SimpleWaitForGameSessionLoad::LoadRootScene() - wait coroutine already not null! Aborting");
            return;
        }

        _waitCoroutine = StartCoroutine(CWaitForSceneLoads());
    }

    private IEnumerator CWaitForSceneLoads()
    {
        SceneStreamerController sceneStreamer = null;

        do
        {
            // Polled every 0.25 s of real time until the streamer's Instance is set.
            sceneStreamer = SceneStreamerController.Instance;
            yield return new WaitForSecondsRealtime(0.25f);
        } while(sceneStreamer == null);

        // We wait until playing starts, and then for all scenes to load
        do
        {
            // Checked every 0.5 s, and the first check always comes after a full wait.
            yield return new WaitForSecondsRealtime(0.5f);
        } while (sceneStreamer.LoadingInProgress);

        Debug.Log("<color=yellow>SimpleWaitForGameSessionLoad::LoadRootScene() - </color> load complete");

        _waitCoroutine = null;

        _onGameLoaded?.Invoke();
        
        Destroy(gameObject);
    }
}
