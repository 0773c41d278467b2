/*
 * Opens tutorial popups on request, with one serialized popup window per tutorial topic plus an
 * array addressed by index. Each method forwards to ShowSimple, or to ShowYesNo for the first
 * sacrifice. It passes null for the first two arguments and hands over the caller's callbacks, so
 * the caller decides what happens after the popup closes.
 */
using System;
using UnityEngine;

namespace MoonscarsUI
{
    /// <summary>
    /// Facility that displays tutorial steps required by its tutorial-related communication.
    /// </summary>
    public class TutorialUIController : MonoBehaviour
    {
        [SerializeField] private GenericPopupWindow _popupBurst;
        [SerializeField] private GenericPopupWindow _popupSpellLearned;
        [SerializeField] private GenericPopupWindow _popupFirstSacrifice;
        [SerializeField] private GenericPopupWindow _popupInventory;
        [SerializeField] private GenericPopupWindow _popupSavePoint;
        [SerializeField] private GenericPopupWindow _popupGraves;
        [SerializeField] private GenericPopupWindow _popupMoonhunger;
        [SerializeField] private GenericPopupWindow _popupSpiteMoonThreat;

        [Space]
        [SerializeField] private GenericPopupWindow[] _indexedPopups;


        public void ShowPopupBurst(Action onClosed)
        {
            // onClosed is handed to the popup as its completion callback.
            _popupBurst.ShowSimple(null, null, onClosed);
        }

        public void ShowPopupSpellLearned()
        {
            // No callback is passed, so nothing is notified when this popup closes.
            _popupSpellLearned.ShowSimple(null, null, null);
        }

        public void ShowPopupFirstSacrifice(Action onDone, Action onCancel = null)
        {
            // The only yes/no popup here; onDone goes in the submit position and onCancel, which
            // may be null, in the cancel position, matching the menu controller's ShowYesNo calls.
            _popupFirstSacrifice.ShowYesNo(null, null, onDone, onCancel);
        }

        public void ShowPopupInventory(Action onDone)
        {
            _popupInventory.ShowSimple(null, null, onDone);
        }

        public void ShowPopupSavepoint(Action onDone)
        {
            _popupSavePoint.ShowSimple(null, null, onDone);
        }

        public void ShowPopupGraves(Action onDone = null)
        {
            _popupGraves.ShowSimple(null, null, onDone);
        }

        public void ShowPopupMoonhunger(Action onDone = null)
        {
            _popupMoonhunger.ShowSimple(null, null, onDone);
        }

        public void ShowPopupSpiteMoonThreat(Action onDone)
        {
            _popupSpiteMoonThreat.ShowSimple(null, null, onDone);
        }

        public void ShowPopupIndexed(int index, Action onDone)
        {
            // An index outside the array throws IndexOutOfRangeException.
            _indexedPopups[index].ShowSimple(null, null, onDone);
        }
    }
}
