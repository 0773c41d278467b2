/*
 * Forwards a vibration index to the gamepad vibration controller, passing false.
 */
using UnityEngine;

public class VibrationsPlayer : MonoBehaviour
{
    public void RunVibration(int index)
    {
        GamepadVibrationController.Instance.RunVibration(index, false);
    }
}
