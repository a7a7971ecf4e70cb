/*
 * Runs the state machine. Start collects the updatable nodes and the first StartNode, clears
 * Current and arms the start node. Each Update clears the staged requests, updates the other
 * nodes, then updates the FiniteStateNode instances. It then exits the current state and enters
 * the staged state with the highest priority. A staged null clears Current and rearms the start
 * node. FiniteStateNodeGraphUpdater calls Start, Update and OnDestroy from a scene component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XNode;

namespace Lorvezo.FiniteState
{
    [CreateAssetMenu(menuName = "Lorvezo/Finite State/Node Graph", fileName = "NewFiniteStateNodeGraph", order = 0)]
    public class FiniteStateNodeGraph : NodeGraph
    {
        public event Action OnChangedState;
        public FiniteState Current { get; protected set; }
        public FiniteState Next { get; protected set; }
        public FiniteState Previous { get; protected set; }

        [NonSerialized]
        protected List<IUpdatable> updatables;
        [NonSerialized]
        protected List<Tuple<FiniteState, int>> staged;
        [NonSerialized]
        protected StartNode startNode;

        [NonSerialized]
        private List<int> delayedDispatch;

        /// <summary>
        /// The staged list exists only after Start has run.
        /// </summary>
        public void Stage(FiniteState state, int priority)
        {
            staged.Add(Tuple.Create(state, priority));
        }

        public void Start()
        {
            // Start must run before Stage or Update, because the lists are created here.
            staged = new List<Tuple<FiniteState, int>>(nodes.Count);
            updatables = new List<IUpdatable>(nodes.Count);
            delayedDispatch = new List<int>(nodes.Count);

            for (int i = 0; i < nodes.Count; i++) {
                IUpdatable updatable = nodes[i] as IUpdatable;
                if (updatable != null) {
                    updatables.Add(updatable);

                }
                else if (startNode == null && nodes[i] as StartNode != null) {
                    startNode = (StartNode)nodes[i];
                }
            }

            Current = null;
            startNode?.Restart();
            OnChangedState?.Invoke();
        }

        public void Update()
        {
            staged.Clear();
            delayedDispatch.Clear();

            for (int i = 0; i < updatables.Count; i++) {
                // Comparing the exact type defers only plain state nodes. Condition nodes such as
                // TimedCondition have already updated their outputs by the time state nodes read
                // them.
                if (updatables[i].GetType() == typeof(FiniteStateNode)) {
                    delayedDispatch.Add(i);
                }
                else {
                    updatables[i].Update();
                }
            }
            
            for (int i = 0; i < delayedDispatch.Count; i++) {
                updatables[delayedDispatch[i]].Update();
            }

            if (staged.Count > 0) {
                // The search uses a strict comparison starting from 0, so ties keep the earliest
                // entry. Priorities [0, 3, 3] pick index 1, and [-5, -2] pick index 0, because
                // neither beats 0.
                int highest = 0;
                int priority = 0;
                
                for (int i = 0; i < staged.Count; i++) {
                    if (priority < staged[i].Item2) {
                        priority = staged[i].Item2;
                        highest = i;
                    }
                }

                Next = staged[highest].Item1;

                Current?.ExitState();
                if(Next != null) {
                    Previous = Current;
                    Current = Next;
                    Next = null;
                    Current.EnterState();
                }
                else {
                    // A staged null, as RestartNode stages, leaves no current state and rearms
                    // the start node.
                    Previous = Current;
                    Current = null;
                    startNode.Restart();
                }
                OnChangedState?.Invoke();
            }
        }

        public void OnDestroy()
        {
            // Resets every state node's asset, clearing its listeners and its active flag.
            for (int i = 0; i < nodes.Count; i++) {
                (nodes[i] as FiniteStateNode)?.State?.ResetState();
            }
        }
    }

    /// <summary>
    /// Ties the graph asset's lifecycle to a scene object.
    /// </summary>
    public class FiniteStateNodeGraphUpdater : MonoBehaviour
    {
        [SerializeField]
        protected FiniteStateNodeGraph graph;
        public FiniteStateNodeGraph Graph => graph;

        private void Start() =>
            graph.Start();

        /// <summary>
        /// LateUpdate lets the graph advance after the frame's Update calls.
        /// </summary>
        private void LateUpdate() =>
            graph.Update();

        private void OnDestroy() =>
            graph.OnDestroy();

    }
}
