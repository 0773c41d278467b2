/*
 * An item slot button for spells that adds selected and picked frame objects set in the inspector
 * and inherits its behavior from ButtonItemPickable.
 */
using UnityEngine;

namespace MoonscarsUI
{
    public class ButtonItemPickableSpell : ButtonItemPickable
    {
        [Header("Spell")]
        [SerializeField] private GameObject _selectedFrame;
        [SerializeField] private GameObject _pickedFrame;
    }
}
