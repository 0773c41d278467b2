// Stand-in for Unity's UnityEngine.Playables.PlayableDirector: there are no timeline assets, so a director never reaches a timeline's end by itself; Stop() stops it and raises stopped, as the engine does when the timeline ends or is stopped.
using System;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public event Action<PlayableDirector> stopped;

        public void Stop()
        {
            stopped?.Invoke(this);
        }
    }
}
