/*
 * Title screen that waits one frame, reads AssetDatabaseSO.Instance, waits another frame, then
 * shows its fade-in visuals and starts listening for submit. The first submit press loads the
 * "MainMenu" scene. The listener is removed on that press or when the component is disabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject _visualsFadeIn;

    private PlayerInputNewUI _uiInput;

    private IEnumerator Start()
    {
        yield return null;
        // The value is discarded; only the act of reading Instance is performed here.
        _ = AssetDatabaseSO.Instance;
        yield return null;
        _visualsFadeIn.SetActive(true);
        _uiInput = Singleton<PlayerInputNewUI>.Instance;
        _uiInput.OnSubmitPressed += OnSubmitPressed;
    }

    private void OnSubmitPressed()
    {
        // Unsubscribing before loading prevents a second press from starting another load.
        _uiInput.OnSubmitPressed -= OnSubmitPressed;
        SceneManager.LoadScene("MainMenu");
    }

    private void OnDisable()
    {
        // _uiInput is null if the object is disabled before Start reaches its subscription.
        if (_uiInput != null)
        {
            _uiInput.OnSubmitPressed -= OnSubmitPressed;
        }
    }
}
