/*
 * Restores this object's local position, rotation and scale, captured in Awake, whenever any
 * listed state is entered. OnEnable subscribes and OnDisable unsubscribes.
 */
using UnityEngine;

namespace Lorvezo.FiniteState
{
    public class TransformResetWithFiniteState : MonoBehaviour
    {
        [SerializeField]
        protected FiniteState[] states;

        private Vector3 position;
        private Quaternion rotation;
        private Vector3 scale;

        private void StateEntered()
        {
            transform.localPosition = position;
            transform.localRotation = rotation;
            transform.localScale = scale;
        }

        private void Awake()
        {
            // Captured once, so every reset returns to the pose the object had when Awake ran.
            position = transform.localPosition;
            rotation = transform.localRotation;
            scale = transform.localScale;
        }

        private void OnEnable()
        {
            for (int i = 0; i < states.Length; i++) {
                // The enter accessor calls StateEntered at once for an active state, so enabling
                // the component during that state resets the transform immediately.
                states[i].OnEnterState += StateEntered;

                if (states[i].IsActive) {
                    StateEntered();
                }
            }
        }

        private void OnDisable()
        {
            // Removes the enter handlers added in OnEnable, so state changes while the component
            // is disabled leave the transform alone.
            for (int i = 0; i < states.Length; i++) {
                states[i].OnEnterState -= StateEntered;
            }
        }
    }
}
