/*
 * A map element that keeps the player grave data it was created from, exposed as GraveInfo.
 */
using UnityEngine;

namespace MoonscarsUI
{
    public class MapGraveIndicator : MapElement
    {
        private SaveSystem.WorldData.PlayerGraveData _graveData;
        public SaveSystem.WorldData.PlayerGraveData GraveInfo => _graveData;

        public override void Init(object meta, float magnetRadius)
        {
            base.Init(meta, magnetRadius);
            _graveData = (SaveSystem.WorldData.PlayerGraveData)meta;
        }
    }
}
