/*
 * The entry node. Its start output reads true once after each Restart and false after that, so the
 * first state node to read it can enter.
 */
using System;
using UnityEngine;
using XNode;

namespace Lorvezo.FiniteState
{
    [CreateNodeMenu("Root/Start")]
    [NodeTint(.8f, 1f, .5f)]
    public class StartNode : Node
    {
        /// <summary>
        /// Override replaces any existing connection, so the output keeps at most one link.
        /// </summary>
        [Output(connectionType = ConnectionType.Override)] public bool start;

        private const string DisplayName = "Start";
        [NonSerialized]
        private bool state;

        protected override void Init()
        {
            name = DisplayName;
        }

        public override object GetValue(NodePort port)
        {
            if (port.fieldName == nameof(start)) {
                // Reading consumes the flag. A second read in the same frame gets false.
                if (state) {
                    state = false;
                    return true;
                }
                else {
                    return false;
                }
            }
            return null;
        }

        public void Restart() => state = true;
    }
}
