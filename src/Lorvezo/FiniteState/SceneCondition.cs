/*
 * A condition node that passes its inputs through only while a named scene is loaded. Init reads
 * the scene's current loaded status and subscribes to scene load and unload events, which keep
 * that flag up to date. The output ORs the connected inputs while the flag is set and is false
 * otherwise. The node is evaluated only when read and has no per-frame update.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using XNode;

namespace Lorvezo.FiniteState
{
    [CreateNodeMenu("Condition/Scene Loaded")]
    public class SceneCondition : Node
    {
        [Input()] public bool input;
        [Output()] public bool output;
        [SerializeField]
        protected string sceneName;
        private const string DisplayName = "Condition: Scene Loaded";
        [NonSerialized]
        protected NodePort inputPort;
        [NonSerialized]
        protected int inputCount;
        [NonSerialized]
        private bool value;
        protected override void Init()
        {
            name = DisplayName;
            
            inputPort = GetInputPort(nameof(input));
            inputCount = inputPort.ConnectionCount;

            value = false;
            int sceneCount = SceneManager.sceneCount;
            // Stops at the first scene with a matching name by moving i past the end. A match that
            // is not yet loaded leaves the flag false.
            for (int i = 0; i < sceneCount; i++) {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.name == sceneName) {
                    if (scene.isLoaded) {
                        value = true;
                    }
                    i = sceneCount;
                }
            }

            // Subscribed on every Init and removed in OnDisable.
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        public override object GetValue(NodePort port)
        {
            if (port.fieldName == nameof(output)) {
                // A scene that is not loaded blocks the output whatever the inputs are.
                if (!value) {
                    return false;
                }

                bool condition = false;
                for (int i = 0; i < inputCount; i++) {
                    // A single true input is enough for a true output.
                    condition |= (bool)inputPort.GetConnection(i).GetOutputValue();
                }

                return condition;
            }

            return null;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Matched by name only, and loading a scene marks it present.
            if (scene.name == sceneName) {
                value = true;
            }
        }

        private void OnSceneUnloaded(Scene scene)
        {
            if (scene.name == sceneName) {
                value = false;
            }
        }

        private void OnDisable()
        {
            // Removes the handlers added in Init so that scene events no longer reach this node.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }
    }
}
