/*
 * Fades the screen cover through BlackScreenController. The node stays running until the fade's
 * callback calls CompleteEvent.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_FadeScreen : EventBase
    {
        [System.Serializable]
        public enum EFadeType
        {
            FadeIn,
            FadeOut
        }
        
        [SerializeField]
        private EFadeType _fadeType;

        [SerializeField]
        private float _duration = 1f;

        [SerializeField]
        private Color _color = Color.black;

        [SerializeField]
        private bool _additive;

        public override string WindowLabel => _fadeType == EFadeType.FadeIn ? "Fade In" : "Fade Out";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // _color and _additive reach only the FadeIn call. FadeOut takes just the duration and
            // the callback, so both settings have no effect for a fade out.
            if (_fadeType == EFadeType.FadeIn)
            {
                Singleton<MoonscarsUI.ScreenUIController>.Instance.BlackScreenController.FadeIn(_duration, _color, _additive, OnFadeCompleted);
            }
            else
            {
                Singleton<MoonscarsUI.ScreenUIController>.Instance.BlackScreenController.FadeOut(_duration, OnFadeCompleted);
            }
        }

        private void OnFadeCompleted()
        {
            CompleteEvent();
        }
    }
}
