/*
 * Same delayed load as LoadSceneWithFiniteState, with the scene name taken from a shared string.
 * Entering the state stages the load, and Update counts frame time up to the delay. The string is
 * read at load time, so a value changed during the delay wins. With delay 0 the load starts on the
 * first Update after entry.
 */
using Lorvezo.FiniteState;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvezo.UIUtils
{
    public class LoadSceneWithFiniteStateFromSharedString : MonoBehaviour
    {
        [SerializeField] protected LoadSceneMode loadSceneMode = LoadSceneMode.Additive;
        [SerializeField] protected SharedString sceneName;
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
                SceneManager.LoadSceneAsync(sceneName.Value, loadSceneMode);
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
