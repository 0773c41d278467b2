/*
 * Editor context-menu command that saves the game view as a PNG, with its resolution multiplied by
 * _superScale.
 */
using UnityEngine;

public class CameraLargeScreenshot : MonoBehaviour
{
    [SerializeField]
    int _superScale = 1;

    [ContextMenu("Take Screenshot")]
    void TakeScreen()
    {
        UnityEngine.ScreenCapture.CaptureScreenshot("ScreenshotUpscaled.png", _superScale);
        UnityEngine.Debug.Log("Done");
    }
}
