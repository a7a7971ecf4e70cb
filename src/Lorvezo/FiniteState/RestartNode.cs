/*
 * A graph node that stages a null state at the highest priority whenever any connected finish
 * input is true during its update. The graph then drops the current state and rearms its start
 * node.
 */
using System;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using XNode;

namespace Lorvezo.FiniteState
{
    [CreateNodeMenu("Root/Restart")]
    [NodeTint(1f, .5f, .5f)]
    public class RestartNode : Node, IUpdatable
    {
        [Input()] public bool finish;

        private const string DisplayName = "Restart";
        
        [NonSerialized]
        protected FiniteStateNodeGraph stateGraph;
        [NonSerialized]
        protected NodePort inputPort;
        [NonSerialized]
        protected int inputCount;
        [NonSerialized]
        private bool anyInputTrue;

        protected override void Init()
        {
            name = DisplayName;
            stateGraph = graph as FiniteStateNodeGraph;

            inputPort = GetInputPort(nameof(finish));
            inputCount = inputPort.ConnectionCount;
        }

        /// <summary>
        /// The node has no outputs.
        /// </summary>
        public override object GetValue(NodePort port) => null;

        public void Update()
        {
            anyInputTrue = false;
            for (int i = 0; i < inputCount; i++) {
                anyInputTrue |= (bool)inputPort.GetConnection(i).GetOutputValue();
            }

            if (anyInputTrue) {
                // int.MaxValue beats any lower priority in the graph's strict comparison, so a
                // restart wins over state transitions staged in the same frame.
                stateGraph?.Stage(null, int.MaxValue);
            }
        }
    }
}
