// Stand-in for Unity's UnityEngine.Playables.PlayableDirector: there are no timeline assets, so a director never plays here and stopped is never raised.
using System;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public event Action<PlayableDirector> stopped;
    }
}
