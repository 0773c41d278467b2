/*
 * Builds a multi-line controls reference string on Awake, with one key binding per line.
 */
using UnityEngine;

public class TEMP_InputInstructions : MonoBehaviour
{
    private string _text;

    private void Awake()
    {
        // Only the first line has no leading newline; each later line adds one in front.
        _text = "Arrows - Navigation";
        _text += "\nSpacebar - Jump";
        _text += "\nA - Light Attack";
        _text += "\nS - Heavy Attack";
        _text += "\nD - Roll";
        _text += "\nF - Swap Weapon";
        _text += "\nTab - Inventory";
        _text += "\nE - UseAction / Pickup Item";
        _text += "\nW - Activate Item";
    }
}
