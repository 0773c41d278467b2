// Stand-in for the ClockStone Audio Toolkit's AudioItem: the settings of one playable sound, known by name.
using System;

namespace ClockStone
{
    [Serializable]
    public class AudioItem
    {
        public enum LoopMode
        {
            DoNotLoop,
            LoopSubitem,
            LoopSequence,
        }

        public string Name;

        /// <summary>
        /// The item's own volume; a played object starts at this times the volume asked for.
        /// </summary>
        public float Volume = 1f;

        /// <summary>
        /// An item that does not loop stops by itself when its clip has played through.
        /// </summary>
        public LoopMode Loop = LoopMode.DoNotLoop;
    }
}
