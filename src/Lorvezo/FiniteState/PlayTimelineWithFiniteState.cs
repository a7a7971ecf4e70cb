/*
 * Plays the attached PlayableDirector each time one finite state is entered. Awake subscribes,
 * Start plays again if the state is already active, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Lorvezo.FiniteState
{
    [RequireComponent(typeof(PlayableDirector))]
    public class PlayTimelineWithFiniteState : MonoBehaviour
    {
        [SerializeField]
        protected FiniteState state;

        protected PlayableDirector director;
        
        private void StateEntered()
        {
            director.Play();
        }

        private void Awake()
        {
            // The director is fetched before subscribing, because the enter accessor calls
            // StateEntered immediately when the state is active.
            director = GetComponent<PlayableDirector>();

            if(state == null) {
                return;
            }

            state.OnEnterState += StateEntered;
        }

        private void Start()
        {
            // Also plays here when the state is active at Start, after every Awake has run.
            if (state != null && state.IsActive) {
                StateEntered();
            }

        }

        private void OnDestroy()
        {
            if (state == null) {
                return;
            }

            state.OnEnterState -= StateEntered;
        }
    }
}
