/*
 * A condition node whose output turns true once its connected inputs have stayed true for the
 * configured time. Each update ORs the inputs, resets the timer to -1 when none is true, starts it
 * at 0 when one becomes true, and then adds frame time until the threshold is reached. With
 * asTrigger set, the inputs are not read once the timer runs, so the output latches.
 */
using System;
using UnityEngine;
using Lorvezo.Primitives.Variables;
using XNode;

namespace Lorvezo.FiniteState
{
    [CreateNodeMenu("Condition/Time")]
    public class TimedCondition : Node, IUpdatable
    {
        [Input()] public bool input;
        [Output()] public bool output;

        [SerializeField]
        protected FlexibleFloat time = new FlexibleFloat(1f);
        [SerializeField]
        protected FlexibleBoolean asTrigger = new FlexibleBoolean(false);

        
        private const string DisplayName = "Condition: Time";
        
        [NonSerialized]
        protected NodePort inputPort;
        [NonSerialized]
        protected int inputCount;
        [NonSerialized]
        private bool value;

        /// <summary>
        /// A negative value means the timer is not running.
        /// </summary>
        [NonSerialized]
        private float t = -1;
        
        
        
        protected override void Init()
        {
            name = DisplayName;
            inputPort = GetInputPort(nameof(input));
            inputCount = inputPort.ConnectionCount;
        }

        public override object GetValue(NodePort port)
        {
            if (port.fieldName == nameof(output)) {
                return value;
            }

            return null;
        }

        public void Update()
        {
            // While latched as a trigger with a running timer, the inputs are skipped entirely.
            if (!asTrigger.Value || t < 0) {
                bool condition = false;
                for (int i = 0; i < inputCount; i++) {
                    condition |= (bool)inputPort.GetConnection(i).GetOutputValue();
                }

                // When every input is false, both the output and the timer are cleared.
                if (!condition) {
                    value = false;
                    t = -1;
                }
                else if (t < 0) {
                    // Starts at zero and counts this frame's delta below, so with time = 1 and 0.25 s
                    // frames the output turns true on the fifth update.
                    t = 0;
                }        
            }
            
            // Once the threshold is reached, the timer stops growing and the output stays true.
            if (t >= time) {
                value = true;
            }
            else if (t >= 0) {
                t += Time.deltaTime;
            }
        }
    }
}
