/*
 * Slides the letterbox bars in or out and completes when LetterBoxController reports that the
 * slide is done.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_Letterbox : EventBase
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

        public override string WindowLabel => _fadeType == EFadeType.FadeIn ? "Letterbox In" : "Letterbox Out";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // The bool argument is true for FadeIn and false for FadeOut. The same _duration
            // applies in both directions.
            Singleton<MoonscarsUI.ScreenUIController>.Instance.LetterBoxController.Slide(_fadeType == EFadeType.FadeIn, _duration, OnFadeCompleted);
        }

        private void OnFadeCompleted()
        {
            CompleteEvent();
        }
    }
}
