/*
 * Shows on-screen announcements one at a time. Callers queue a type with format arguments, and a
 * single coroutine drains the queue. For each entry, the text, delay and sound come from the
 * serialized info list. The localized text is filled with the arguments, and the canvas group
 * fades along an alpha curve in unscaled time. The next entry starts only when the previous one's
 * coroutine has finished, so announcements never overlap.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class AnnouncementsController : MonoBehaviour
    {
        [System.Serializable]
        public enum EAnnouncementType
        {
            ReplicaCreated,
            GraveFound,
            DoppelgangerCreated,
            WeaponReceived,
            BraveryLevelUp,
            DoppelgangerKilled,
            UpgradeHealth,
            UpgradeMana,
            UpgradeDamage,
            SpecialAcquired,
            MoonhungerOn,
            MoonhungerOff,
            BraveryLevelUpLoud,
            MapAreaDiscovered,
            BossKilled,
            PristineKilled,

            AreaOutskirts, //16
            AreaBridge,
            AreaCastleUpper,
            AreaCastleLower,
            AreaGynaeceum,
            AreaWorkshop,
            AreaDepths,
            AreaWandasDomain,
            AreaBowelsWest,
            AreaBowelsEast,
            AreaKiln,
            AreaApex,
            AreaMoonChapel,

            /// <summary>
            /// Unity stores serialized enum fields by their integer value, so a member inserted
            /// anywhere but the end changes what existing AnnouncementInfo entries in the inspector
            /// refer to.
            /// </summary>
            DarkMirrorUnlocked,

            MoonThreatOn,

            BraveryLevelUpUpdate,
            MoonblessingLevelUpUpdate
        }

        /// <summary>
        /// One row of the lookup table CShow searches by Type. Text is localized and then used as a
        /// string.Format pattern, so "{0}" style placeholders take the announcement's parameters.
        /// Delay is the wait in seconds before the announcement appears.
        /// </summary>
        [System.Serializable]
        public struct AnnouncementInfo
        {
            public EAnnouncementType Type;

            [Multiline]
            public string Text;

            public float Delay;

            public AudioUIDictionarySO.ESoundType Sound;
        }
        [SerializeField]
        private AnnouncementInfo[] _infoList;

        [SerializeField]
        private AnimationCurve _alphaAnim;

        [SerializeField]
        private float _duration;

        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private TextMeshProUGUI _text;

        private struct AnnouncementQueueElement
        {
            public EAnnouncementType Type;
            public string[] Parameters;
        }

        /// <summary>
        /// Holds requests that arrive while an announcement is still showing.
        /// </summary>
        private Queue<AnnouncementQueueElement> _announcementQueue = new();

        /// <summary>
        /// Null means no drain is running. ShowAnnouncement starts one only then, and CProcessQueue
        /// resets it when the queue empties.
        /// </summary>
        private Coroutine _showQueueCoroutine;
        /// <summary>
        /// Queues the request and starts the drain if none is running. A call with no parameters
        /// passes an empty array, so a pattern without placeholders still formats.
        /// </summary>
        public void ShowAnnouncement(EAnnouncementType type, params string[] parameters)
        {
            AnnouncementQueueElement element = new()
            {
                Type = type,
                Parameters = parameters
            };
            _announcementQueue.Enqueue(element);
            if (_showQueueCoroutine == null)
            {
                _showQueueCoroutine = StartCoroutine(CProcessQueue());
            }
        }

        private IEnumerator CProcessQueue()
        {
            // The count is rechecked after each announcement, so entries queued during a showing
            // are handled by this same run rather than by a second coroutine.
            while (_announcementQueue.Count > 0)
            {
                AnnouncementQueueElement element = _announcementQueue.Dequeue();
                yield return CShow(element.Type, element.Parameters);
            }
            _showQueueCoroutine = null;
        }

        private IEnumerator CShow(EAnnouncementType type, params string[] parameters)
        {
            string text = null;
            float delay = 0;
            AudioUIDictionarySO.ESoundType sound = AudioUIDictionarySO.ESoundType.None;
            // The loop stops at the first row whose Type matches, because text is then no longer
            // null. Later rows with the same Type are never used.
            for (int i = 0; i < _infoList.Length && text == null; i++)
            {
                if (_infoList[i].Type == type)
                {
                    text = _infoList[i].Text.ToLocalized();
                    delay = _infoList[i].Delay;
                    sound = _infoList[i].Sound;
                }
            }

            // An unmatched type is logged and skipped at once, and the queue moves on to the next
            // entry.
            if (text == null)
            {
                Debug.LogError($"AnnouncementsController::ShowAnnouncement() - Could not match info of type {type}");
                yield break;
            }

            // The delay counts in scaled time, while the fade below runs on unscaled time.
            yield return new WaitForSeconds(delay);
            UISoundPlayer.PlayUISound(sound);
            _text.text = string.Format(text, parameters);
            _text.SetLocalizedFont();
            float startTime = Time.unscaledTime;
            float endTime = startTime + _duration;
            _canvasGroup.gameObject.SetActive(true);
            while(Time.unscaledTime < endTime)
            {
                // The fraction of the duration elapsed, from 0 to 1, is fed to the curve. With a 2
                // second duration, one second in gives t = 0.5 and alpha = _alphaAnim(0.5).
                float t = Mathf.InverseLerp(startTime, endTime, Time.unscaledTime);
                _canvasGroup.alpha = _alphaAnim.Evaluate(t);
                yield return null;
            }
            // The object is hidden when time runs out, whatever alpha the last frame left.
            _canvasGroup.gameObject.SetActive(false);
        }
    }
}
