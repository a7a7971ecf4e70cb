/*
 * Loads a scene a set delay after a finite state is entered. Entering stages the load and restarts
 * the timer. Update adds frame time until the timer reaches the delay, then starts one async load.
 * Because the subscription is made in Awake, entries are caught while the component is disabled,
 * but Update, and so the load, waits until it is enabled again.
 */
using Lorvezo.FiniteState;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvezo.UIUtils
{
    public class LoadSceneWithFiniteState : MonoBehaviour
    {
        [SerializeField] protected LoadSceneMode loadSceneMode = LoadSceneMode.Additive;
        [SerializeField] protected string sceneName;
        [SerializeField] protected FiniteState.FiniteState state;
        [SerializeField] protected float delay;
        float time;
        bool staged;

        void Awake()
        {
            state.OnEnterState += StateEntered;
        }

        void OnDestroy()
        {
            state.OnEnterState -= StateEntered;
        }

        void Update()
        {
            if (!staged) return;

            if (time >= delay)
            {
                SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
                staged = false;
            }
            else
            {
                time += Time.deltaTime;
            }
        }

        void StateEntered()
        {
            time = 0f;
            staged = true;
        }
    }
}
