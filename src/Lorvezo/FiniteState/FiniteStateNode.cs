/*
 * A graph node standing for one finite state. On each update while its state is not current, it
 * ORs its enter connections and, if any is true, stages its state with its priority. The graph's
 * change event sets the active flag. The exit output is true while the state is current and not
 * locked, so it can feed other nodes' enter inputs.
 */
using System;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using XNode;

namespace Lorvezo.FiniteState
{
    [CreateNodeMenu("Finite State")]
    [NodeTint(.5f, .8f, 1f)]
    public class FiniteStateNode : Node, IUpdatable
    {
        [Input()] public bool enter;
        [Output()] public bool exit;
        
        [SerializeField]
        protected FiniteState finiteState;
        [SerializeField]
        protected int priority;
        [SerializeField]
        protected StateChangeMode changeMode;

        public FiniteState State => finiteState;
        /// <summary>
        /// Locks count only in Manual mode. In Auto mode the exit opens as soon as the state is
        /// current.
        /// </summary>
        public bool Locked => changeMode == StateChangeMode.Manual ? finiteState?.Locked ?? false : false;

        [NonSerialized]
        protected FiniteStateNodeGraph stateGraph;
        [NonSerialized]
        protected NodePort inputPort;
        [NonSerialized]
        protected int inputCount;
        [NonSerialized]
        private bool active;
        [NonSerialized]
        private bool anyInputTrue;

        protected override void Init()
        {
            Rename();

            stateGraph = graph as FiniteStateNodeGraph;
            if (stateGraph != null) {
                // Removing before adding keeps a repeated Init from subscribing twice.
                stateGraph.OnChangedState -= ChangeStateHandler;
                stateGraph.OnChangedState += ChangeStateHandler;
            }

            if(finiteState == null) {
                Debug.LogError("[Finite State] State node missing an assigned finite state!");
            }

            inputPort = GetInputPort(nameof(enter));
            // The connection count is cached here, so connections added later are not read until
            // Init runs again.
            inputCount = inputPort.ConnectionCount;
        }
        
        public void Lock() =>
            finiteState.Lock();

        public void Unlock() =>
            finiteState.Unlock();

        public override object GetValue(NodePort port)
        {
            if (stateGraph == null) {
                return null;
            }
            
            if (port.fieldName == nameof(exit)) {
                return active && !Locked;
            }
            return null;
        }

        public void Update()
        {
            if (!active) {
                anyInputTrue = false;
                for (int i = 0; i < inputCount; i++) {
                    // OR over every connection, so a single true input is enough to stage the
                    // state.
                    anyInputTrue |= (bool)inputPort.GetConnection(i).GetOutputValue();
                }

                if (anyInputTrue) {
                    // The graph picks among all staged states by priority, so staging does not
                    // guarantee a transition.
                    stateGraph?.Stage(finiteState, priority);
                }
            }
        }

        [ContextMenu("Rename")]
        protected virtual void Rename()
        {
            name = finiteState?.name ?? "<unassigned>";
        }
        
        private void ChangeStateHandler()
        {
            if (finiteState == null) {
                return;
            }

            // Only the node whose asset equals the graph's current state becomes active.
            active = stateGraph?.Current == finiteState;
        }


        private void OnDisable()
        {
            if (stateGraph != null) {
                stateGraph.OnChangedState -= ChangeStateHandler;
            }
        }
    }
}
