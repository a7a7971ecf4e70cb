/*
 * Loads one scene after a delay when a finite state is entered or exited. Once that load
 * completes, it unloads whichever scenes listed for that transition are still loaded. Entry and
 * exit share one timer, so each restarts it. An empty load name means the transition is ignored,
 * unload list included.
 */
using System;
using Lorvezo.FiniteState;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvezo.UIUtils
{
    [Obsolete(nameof(LoadUnloadSceneWithFiniteState) + " is deprecated, use " + nameof(LoadSceneWithFiniteState) +
              " and/or " + nameof(UnloadSceneWithFiniteState) + ".")]
    public class LoadUnloadSceneWithFiniteState : MonoBehaviour
    {
        [SerializeField] protected LoadSceneMode loadSceneModeEnter = LoadSceneMode.Additive;
        [SerializeField] protected LoadSceneMode loadSceneModeExit = LoadSceneMode.Additive;
        [SerializeField] protected string loadSceneOnEnter;
        [SerializeField] protected string[] unloadScenesOnEnter;
        [SerializeField] protected string loadSceneOnExit;
        [SerializeField] protected string[] unloadScenesOnExit;
        [SerializeField] protected FiniteState.FiniteState state;
        [SerializeField] protected float delay;
        float time;
        bool entered;
        bool exited;

        void Awake()
        {
            state.OnEnterState += StateEntered;
            state.OnExitState += StateExited;
        }

        void OnDestroy()
        {
            state.OnEnterState -= StateEntered;
            state.OnExitState -= StateExited;
        }

        void Update()
        {
            if (!entered && !exited) return;

            // Example: with delay 1 at a steady 0.25 s per frame, time reaches 1 after four
            // Updates and the load starts on the fifth.
            if (time >= delay)
            {
                // If both flags are set when the delay passes, only the entry load starts, and
                // both flags are cleared.
                if (entered)
                {
                    SceneManager.LoadSceneAsync(loadSceneOnEnter, loadSceneModeEnter).completed += EnterSceneLoaded;
                }
                else
                {
                    SceneManager.LoadSceneAsync(loadSceneOnExit, loadSceneModeExit).completed += ExitSceneLoaded;
                }
                
                entered = false;
                exited = false;
            }
            else
            {
                time += Time.deltaTime;
            }
        }

        void StateEntered()
        {
            // Without a load scene nothing is staged, because the unloads only run from the load's
            // completion.
            if (string.IsNullOrEmpty(loadSceneOnEnter)) return;
            
            time = 0f;
            entered = true;
        }

        void StateExited()
        {
            if (string.IsNullOrEmpty(loadSceneOnExit)) return;
            
            time = 0f;
            exited = true;
        }

        void EnterSceneLoaded(AsyncOperation loading)
        {
            // Detaches itself so the handler runs once for this load. Empty names and scenes that
            // are not loaded are skipped.
            loading.completed -= EnterSceneLoaded;

            foreach (var s in unloadScenesOnEnter)
            {
                if (string.IsNullOrEmpty(s)) continue;

                if (SceneManager.GetSceneByName(s).isLoaded) SceneManager.UnloadSceneAsync(s);
            }
        }

        /// <summary>
        /// Same as EnterSceneLoaded, for the exit list.
        /// </summary>
        void ExitSceneLoaded(AsyncOperation loading)
        {
            loading.completed -= ExitSceneLoaded;

            foreach (var s in unloadScenesOnExit)
            {
                if (string.IsNullOrEmpty(s)) continue;

                if (SceneManager.GetSceneByName(s).isLoaded) SceneManager.UnloadSceneAsync(s);
            }
        }
    }
}
