/*
 * A map element that keeps the save-data custom mark it was created from, so the controller can
 * remove that exact record from the save.
 */
using MoonscarsUI;
using UnityEngine;

namespace MoonscarsUI
{
    public class MapCustomMark : MapElement
    {
        private SaveSystem.WorldData.MapCustomMark _markInfo;
        public SaveSystem.WorldData.MapCustomMark MarkInfo => _markInfo;
        public override void Init(object meta, float magnetRadius)
        {
            base.Init(meta, magnetRadius);
            _markInfo = (SaveSystem.WorldData.MapCustomMark)meta;
        }
    }
}
