/*
 * Drives a full-screen Image overlay that fades in to cover the screen and out to uncover it, with
 * an optional tint and an additive material. FadeIn, FadeOut and FadeInOut each stop the fade they
 * replace and start CFade, which moves alpha from its current value to a target. FadeInOut wraps
 * two CFades in a cycle coroutine with a delay between them. A fade can take a loading lock that
 * keeps UI input disabled through ScreenUIController until it ends. The static _pastAlpha carries
 * the overlay's opacity from a destroyed instance into the next instance's Awake.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class BlackScreenController : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Material _materialDefault;
        [SerializeField] private Material _materialAdditive;

        /// <summary>
        /// _coroutineCycle is the running FadeInOut sequence. _coroutineFade is the one CFade
        /// currently writing alpha, whether it runs on its own or inside that sequence.
        /// </summary>
        private Coroutine _coroutineCycle;
        private Coroutine _coroutineFade;

        // static field because we need it to reuse while recrating the object from scenes change
        private static float _pastAlpha = 0;

        // Held while a fade started with loadingLock runs: UI input stays disabled until that fade
        // ends or a new fade replaces it.
        private bool _loadingLock;

        /// <summary>
        /// Makes the next instance's Awake start fully clear instead of taking the opacity of the
        /// last destroyed overlay.
        /// </summary>
        public static void ResetPastAlpha()
        {
            _pastAlpha = 0f;
        }

        /// <summary>
        /// Sets opacity at once and disables the Image at zero or below, so it stops drawing. A
        /// fade coroutine that is still running keeps writing alpha on later frames.
        /// </summary>
        public void SetFadeInstant(float alpha)
        {
            Color color = _image.color;
            color.a = alpha;
            _image.color = color;

            _image.enabled = alpha > 0;
        }

        public Coroutine FadeIn(float durationIn) => FadeIn(durationIn, Color.black);

        public Coroutine FadeIn(float durationIn, Color color, bool additive = false, Action onFullSolid = null, bool useUnscaledTime = false, bool loadingLock = false)
        {
            // Tint and material change right away while alpha keeps its current value, so the fade
            // continues from where the overlay is.
            SetColor(color);
            SetMaterialAdditive(additive);

            if (_coroutineCycle != null)
            {
                StopCoroutine(_coroutineCycle);
                _coroutineCycle = null;
            }

            if (_coroutineFade != null)
            {
                StopCoroutine(_coroutineFade);
                _coroutineFade = null;
            }

            // This comes after the previous fade is stopped. A stopped CFade never reaches its own
            // release, so passing loadingLock false here is what frees a lock that fade held.
            SetLoadingLock(loadingLock);
            _coroutineFade = StartCoroutine(CFade(1f, durationIn, onFullSolid, useUnscaledTime));

            return _coroutineFade;
        }

        /// <summary>
        /// Keeps whatever tint and material the last FadeIn or FadeInOut set.
        /// </summary>
        public Coroutine FadeOut(float durationOut = 1f, Action onFullClear = null, bool useUnscaledTime = false, bool loadingLock = false)
        {
            if (_coroutineCycle != null)
            {
                StopCoroutine(_coroutineCycle);
                _coroutineCycle = null;
            }
            if (_coroutineFade != null)
            {
                StopCoroutine(_coroutineFade);
                _coroutineFade = null;
            }

            SetLoadingLock(loadingLock);
            _coroutineFade = StartCoroutine(CFade(0f, durationOut, onFullClear, useUnscaledTime));

            return _coroutineFade;
        }

        /// <summary>
        /// Only the previous cycle is stopped here, because CFullFade stops a standalone fade
        /// itself. No loading lock is taken. A lock left by a replaced fade is released when the
        /// cycle's first CFade ends.
        /// </summary>
        public Coroutine FadeInOut(float durationIn, float fadeOutDelay, float durationOut, Color color, bool additive = false,
            Action onPeakReached = null, Action onComplete = null, bool useUnscaledTime = false)
        {
            SetColor(color);
            SetMaterialAdditive(additive);

            if (_coroutineCycle != null)
                StopCoroutine(_coroutineCycle);

            _coroutineCycle = StartCoroutine(CFullFade(durationIn, fadeOutDelay, durationOut, onPeakReached, onComplete, useUnscaledTime));

            return _coroutineCycle;
        }

        public void FadeOutWhenLoadingStops(float durationOut, Action onFullClear = null, bool useUnscaledTime = false, float checkInterval = 0.25f, bool loadingLock = false)
        {
            // The lock is taken now, so it also covers the wait for loading to stop.
            if (loadingLock)
                SetLoadingLock(true);
            // The waiting coroutine is not kept in a field, so a later FadeIn or FadeOut does not
            // cancel it. Once loading stops it still calls FadeOut, which replaces whatever fade
            // is running then.
            StartCoroutine(CFadeOutWhenLoadingStops(durationOut, onFullClear, useUnscaledTime, 0.5f, loadingLock));
        }

        /// <summary>
        /// Retain and release reach ScreenUIController only when the state changes, so each retain
        /// gets one release. For example, two locked FadeIn calls in a row retain once, and the
        /// CFade that ends releases once.
        /// </summary>
        private void SetLoadingLock(bool value)
        {
            if (_loadingLock == value)
                return;
            _loadingLock = value;
            if (value)
                ScreenUIController.Instance.DisableInputRetain();
            else
                ScreenUIController.Instance.DisableInputRelease();
        }

        private void SetColor(Color color)
        {
            // Keeps the current alpha so that a tint change during a fade does not make the
            // opacity jump.
            color.a = _image.color.a;
            _image.color = color;
        }

        private void SetMaterialAdditive(bool value)
        {
            _image.material = value ? _materialAdditive : _materialDefault;
        }

        private IEnumerator CFadeOutWhenLoadingStops(float durationOut, Action onFullClear = null, bool useUnscaledTime = false, float checkInterval = 0.5f, bool loadingLock = false)
        {
            do
            {
                // Real time keeps the poll running when the time scale is zero. The do-while waits
                // one interval before the first check, so FadeOut starts at least 0.5 s later even
                // when no loading is in progress.
                yield return new WaitForSecondsRealtime(checkInterval);
            }
            while (Singleton<SceneStreamerController>.Instance.LoadingInProgress);

            // If the caller took the lock, this FadeOut's SetLoadingLock(true) does nothing, and
            // its CFade releases the lock at the end.
            FadeOut(durationOut, onFullClear, useUnscaledTime, loadingLock);
        }

        private IEnumerator CFullFade(float durationIn, float fadeOutDelay, float durationOut, Action onFullSolid, Action onFullClear, bool useUnscaledTime = false)
        {
            if (_coroutineFade != null)
                StopCoroutine(_coroutineFade);

            _coroutineFade = StartCoroutine(CFade(1f, durationIn, onFullSolid, useUnscaledTime));
            // Yielding a Coroutine pauses the cycle until that fade finishes, so onFullSolid runs
            // before the delay begins.
            yield return _coroutineFade;

            // wait for fade to fully account for possible scene loading
            if (fadeOutDelay > 0)
            {
                if (useUnscaledTime)
                    yield return new WaitForSecondsRealtime(fadeOutDelay);
                else
                    yield return new WaitForSeconds(fadeOutDelay);
            }

            _coroutineFade = StartCoroutine(CFade(0f, durationOut, onFullClear, useUnscaledTime));
            yield return _coroutineFade;

            _coroutineCycle = null;
        }

        private IEnumerator CFade(float targetAlpha, float duration, Action onComplete, bool useUnscaledTime = false)
        {
            // Starting from the current alpha lets a fade pick up where an interrupted one
            // stopped, but the full duration is still used. For example, a 1 s FadeIn that starts
            // at alpha 0.5 reaches 0.75 after 0.5 s.
            float startAlpha = _image.color.a;
            float startTime = useUnscaledTime ? Time.unscaledTime : Time.time;
            float endtime = startTime + duration;

            // The Image is enabled first so that a fade starting from a hidden overlay becomes
            // visible.
            _image.enabled = true;

            // With a duration of zero or less the loop never runs, and alpha jumps straight to the
            // target.
            while ((useUnscaledTime ? Time.unscaledTime : Time.time) < endtime)
            {
                float progress = Mathf.InverseLerp(startTime, endtime, useUnscaledTime ? Time.unscaledTime : Time.time);

                Color color = _image.color;

                color.a = Mathf.Lerp(startAlpha, targetAlpha, progress);
                _image.color = color;

                yield return null;
            }

            // Setting the target exactly is needed because progress on the last looped frame is
            // usually below 1.
            Color colorFinal = _image.color;
            colorFinal.a = targetAlpha;
            _image.color = colorFinal;

            if (targetAlpha == 0)
                _image.enabled = false;

            // State is cleared and the lock released before the callback. This lets onComplete
            // start a new fade, including one with its own lock, without this fade's state getting
            // in the way.
            _coroutineFade = null;
            SetLoadingLock(false);
            onComplete?.Invoke();
        }


        /// <summary>
        /// Restores the opacity the previous instance had when it was destroyed.
        /// </summary>
        private void Awake()
        {
            Color color = _image.color;
            color.a = _pastAlpha;
            _image.color = color;

            _image.enabled = _pastAlpha > 0;
        }

        private void OnDestroy()
        {
            _pastAlpha = _image.color.a;
        }
    }
}
