/*
 * Drives one Animator parameter from a set of finite states. Entering a listed state raises the
 * parameter and exiting one clears it. A bool becomes true, an int becomes 1, a float becomes 1,
 * and any other type is treated as a trigger. Awake looks the parameter up by name, subscribes
 * both handlers on every state, and sets the parameter at once if a state is already active.
 * OnDestroy removes the handlers.
 */
using UnityEngine;

namespace Lorvezo.FiniteState
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorParameterWithFiniteState : MonoBehaviour
    {
        [SerializeField]
        protected FiniteState[] states;
        [SerializeField]
        protected string parameter;

        protected Animator animator;
        protected AnimatorControllerParameter aParam;
        
        private void SetParameter()
        {
            // The default branch covers trigger parameters, the one type not listed.
            switch (aParam.type) {
                case AnimatorControllerParameterType.Bool: animator.SetBool(parameter, true); break;
                case AnimatorControllerParameterType.Int: animator.SetInteger(parameter, 1); break;
                case AnimatorControllerParameterType.Float: animator.SetFloat(parameter, 1); break;
                default: animator.SetTrigger(parameter); break;
            }
        }
        
        private void ResetParameter()
        {
            switch (aParam.type) {
                case AnimatorControllerParameterType.Bool: animator.SetBool(parameter, false); break;
                case AnimatorControllerParameterType.Int: animator.SetInteger(parameter, 0); break;
                case AnimatorControllerParameterType.Float: animator.SetFloat(parameter, 0); break;
                default: animator.ResetTrigger(parameter); break;
            }
        }

        /// <summary>
        /// With no states array, Awake returns before the Animator is even fetched, so nothing is
        /// ever driven.
        /// </summary>
        private void Awake()
        {
            if (states == null) {
                return;
            }

            animator = GetComponent<Animator>();

            AnimatorControllerParameter[] parameters = animator.parameters;
            // Setting i to the length ends the loop at the first parameter whose name matches.
            for (int i = 0; i < parameters.Length; i++) {
                if (parameters[i].name == parameter) {
                    aParam = parameters[i];
                    i = parameters.Length;
                }
            }

            // If no parameter has the configured name, no state is subscribed.
            if (aParam == null) {
                return;
            }

            bool setParam = false;
            for (int i = 0; i < states.Length; i++) {
                states[i].OnEnterState += SetParameter;
                states[i].OnExitState += ResetParameter;
                if (states[i].IsActive) {
                    setParam = true;
                }
            }

            if (setParam) {
                SetParameter();
            }
        }

        /// <summary>
        /// Removing a handler that was never added leaves a C# event unchanged, so this also works
        /// when Awake returned early.
        /// </summary>
        private void OnDestroy()
        {
            if (states == null) {
                return;
            }

            for (int i = 0; i < states.Length; i++) {
                states[i].OnEnterState -= SetParameter;
                states[i].OnExitState -= ResetParameter;
            }
        }
    }
}
