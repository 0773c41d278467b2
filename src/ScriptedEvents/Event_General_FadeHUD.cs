/*
 * Fades the HUD in or out over _duration seconds. The node completes only when ScreenUIController
 * calls back, so it stays running for the whole fade.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_FadeHUD : EventBase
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
        private float _duration = 0.5f;

        public override string WindowLabel => _fadeType == EFadeType.FadeIn ? "HUD In" : "HUD Out";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // FadeIn passes 1 and FadeOut passes 0 as the first argument. OnFadeCompleted is the
            // callback that ends the node.
            Singleton<MoonscarsUI.ScreenUIController>.Instance.FadeHUD(_fadeType == EFadeType.FadeIn ? 1f : 0f, _duration, OnFadeCompleted);
        }

        private void OnFadeCompleted()
        {
            CompleteEvent();
        }
    }
}
