/*
 * A hand-placed map marker that shows itself only when its moonhunger requirement matches the
 * active save and its flag validator list passes. Init applies the result to the GameObject and
 * raises OnInitialised with it. Sibling door, collectible, upgrade and flesh-wall components
 * listen to that event to change the icon or hide the marker.
 */
using System;
using UnityEngine;

namespace MoonscarsUI
{
    public class MapPredefinedMarker : MonoBehaviour
    {
        [Serializable]
        public enum EMoonhungerRequirement
        {
            None       = 0, // Moonhunger does not affect the marker.
            RequireOn  = 1, // Shows only while moonhunger is ON
            RequireOff = 2  // Shows only while moonhunger is OFF
        }
        
        [SerializeField]
        private FlagsValidatorList _flagValidatorList;
        [SerializeField]
        private EMoonhungerRequirement _moonhungerRequirement;

        public event Action<MapPredefinedMarker, bool> OnInitialised;
        
        public void Init()
        {
            bool isValid = Validate();
            gameObject.SetActive(isValid);
            // The event fires for invalid markers too, so listeners receive false and leave the
            // hidden marker alone.
            OnInitialised?.Invoke(this, isValid);
        }

        private bool Validate()
        {
            if (_moonhungerRequirement != EMoonhungerRequirement.None)
            {
                bool moonhungerState = SaveSystem.SavesHandler.ActiveSave.WorldData.MoonhungerActive;
                // The moonhunger check runs first and returns early; the flag list is checked only
                // when it passes or the requirement is None.
                if ((_moonhungerRequirement == EMoonhungerRequirement.RequireOn   && moonhungerState == false) ||
                    (_moonhungerRequirement == EMoonhungerRequirement.RequireOff && moonhungerState == true))
                {
                    return false;
                }
            }
            
            return _flagValidatorList.Validate();
        }
    }
}
