/*
 * Maps message templates to text and holds two icons. GetText returns the raw text of the first
 * matching entry; GetTextFormatted localizes that text, then fills its placeholders. Both return
 * null when no entry has the template.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "SystemMessages", menuName = "Global SO/System Messages")]
public class SystemMessagesSO : ScriptableObject
{
    [Serializable]
    public enum EMessageTemplate
    {
        None,
        BPAdded,
        GlandsAdded,
        ItemAdded,
        MapPlayerMaxLimit,
        NoGraveInProximity,
        NoEnemyInProximity,
        GameSaved,
        /// <summary>
        /// The explicit 12 skips 8 to 11, so the following members run from MoonhungerOn = 13 to
        /// SpellFindDarkMirror = 17.
        /// </summary>
        SpellLearned = 12,
        MoonhungerOn,
        MoonhungerOff,
        ItemRemoved,
        MapAreaDiscovered,
        SpellFindDarkMirror
    }

    [Serializable]
    public struct MsgPair
    {
        public EMessageTemplate Template;
        public string Text;
    }

    [SerializeField] private MsgPair[] _list;
    [SerializeField] Sprite _iconBP;
    [SerializeField] Sprite _iconGland;

    public Sprite IconBP { get { return _iconBP; } }
    public Sprite IconGland { get { return _iconGland; } }

    public string GetText(EMessageTemplate template)
    {
        for (int i = 0; i < _list.Length; i++)
        {
            if (_list[i].Template == template)
            {
                return _list[i].Text;
            }
        }

        return null;
    }

    public string GetTextFormatted(EMessageTemplate template, params object[] arguments)
    {
        for (int i = 0; i < _list.Length; i++)
        {
            if (_list[i].Template == template)
            {
                // Placeholders fill in order; e.g. "Gained {0} BP" with 5 gives "Gained 5 BP", and
                // a placeholder index past the arguments makes String.Format throw
                // FormatException.
                return String.Format(_list[i].Text.ToLocalized(), arguments);
            }
        }

        return null;
    }
}
