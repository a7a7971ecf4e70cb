// Stand-in for Unity's Timeline PlayableDirector: it records playing; no timeline content is evaluated.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; } = PlayState.Paused;
        public double time { get; set; }
        public event Action<PlayableDirector> played;

        public void Play()
        {
            time = 0;
            state = PlayState.Playing;
            played?.Invoke(this);
        }
    }
}
