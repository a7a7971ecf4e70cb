/*
 * Unloads a scene a set delay after a finite state is entered. Entry restarts the timer and stages
 * the unload. Update adds frame time until the timer reaches the delay, then unloads the scene if
 * it is loaded at that moment and clears the stage either way. A disabled component keeps the
 * stage until Update runs again.
 */
using Lorvezo.FiniteState;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvezo.UIUtils
{
    public class UnloadSceneWithFiniteState : MonoBehaviour
    {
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
                if (SceneManager.GetSceneByName(sceneName).isLoaded) SceneManager.UnloadSceneAsync(sceneName);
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
