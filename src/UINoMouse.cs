/*
 * Holds an empty BaseInput subclass, an input module whose Process handles nothing, and a
 * component that keeps the EventSystem selection from staying empty. Each frame it remembers the
 * selected object, and whenever nothing is selected it re-selects the object remembered from the
 * previous frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwitchInput : BaseInput
{
}

public class SwitchInputModule : BaseInputModule
{
    public override void Process()
    {
    }
}

public class UINoMouse : MonoBehaviour
{
    private GameObject _selectedObj;

    private void OnEnable()
    {
        // Seeds the remembered selection with whatever is selected when the component is enabled.
        _selectedObj = EventSystem.current.currentSelectedGameObject;
    }

    private void OnDisable()
    {
        _selectedObj = null;
    }

    private void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(_selectedObj);
        }
        // Read after any restore, so the remembered object follows the latest valid selection.
        _selectedObj = EventSystem.current.currentSelectedGameObject;
    }
}
