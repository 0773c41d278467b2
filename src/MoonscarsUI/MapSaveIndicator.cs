/*
 * Map element for an unlocked save point. It keeps the save point info, and in Init it shows the
 * doppel child object only when the active save's player data reports an evil clone active at that
 * save point's GUID.
 */
using UnityEngine;

namespace MoonscarsUI
{
    public class MapSaveIndicator : MapElement
    {
        [SerializeField]
        private GameObject _doppelIndicator;
        
        private SavePointsDatabaseSO.SavePointInfo _info;
        public SavePointsDatabaseSO.SavePointInfo Info => _info;

        public override void Init(object info, float magnetRadius)
        {
            base.Init(info, magnetRadius);
            _info = (SavePointsDatabaseSO.SavePointInfo) info;
            _doppelIndicator.SetActive(SaveSystem.SavesHandler.ActiveSave.PlayerData.GetEvilCloneActiveForGUID(_info.GUID));
        }
    }
}
