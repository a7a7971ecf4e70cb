// Stand-in for xNode's Node: ports built from [Input]/[Output] fields, values pulled through GetValue.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        public enum ConnectionType
        {
            Multiple,
            Override
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute
        {
            public ConnectionType connectionType = ConnectionType.Multiple;
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute
        {
            public ConnectionType connectionType = ConnectionType.Multiple;
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class CreateNodeMenuAttribute : Attribute
        {
            public string menuName;

            public CreateNodeMenuAttribute(string menuName) => this.menuName = menuName;
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeTintAttribute : Attribute
        {
            public Color color;

            public NodeTintAttribute(float r, float g, float b) => color = new Color(r, g, b);
        }

        public NodeGraph graph;
        private readonly Dictionary<string, NodePort> ports = new Dictionary<string, NodePort>();

        /// <summary>Ports are built before Init, as when the node asset is enabled.</summary>
        protected void OnEnable()
        {
            UpdatePorts();
            Init();
        }

        protected virtual void Init()
        {
        }

        internal void UpdatePorts()
        {
            foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Ports already present are kept as they are and none is ever removed here,
                // whereas xNode's port update also drops ports whose fields no longer exist.
                if (ports.ContainsKey(field.Name)) continue;
                var input = field.GetCustomAttribute<InputAttribute>();
                var output = field.GetCustomAttribute<OutputAttribute>();
                if (input != null) ports[field.Name] = new NodePort(field.Name, this, true, input.connectionType);
                else if (output != null) ports[field.Name] = new NodePort(field.Name, this, false, output.connectionType);
            }
        }

        public NodePort GetPort(string fieldName) => ports.TryGetValue(fieldName, out var port) ? port : null;

        public NodePort GetInputPort(string fieldName) => GetPort(fieldName) is NodePort port && port.IsInput ? port : null;

        public NodePort GetOutputPort(string fieldName) => GetPort(fieldName) is NodePort port && !port.IsInput ? port : null;

        /// <summary>The value of one of this node's output ports.</summary>
        public virtual object GetValue(NodePort port)
        {
            Debug.LogWarning($"No GetValue(NodePort port) override defined for {GetType()}");
            return null;
        }
    }
}
