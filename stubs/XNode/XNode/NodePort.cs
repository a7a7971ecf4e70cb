// Stand-in for xNode's NodePort: a connection end on a node's field.
using System.Collections.Generic;

namespace XNode
{
    public class NodePort
    {
        private readonly List<NodePort> connections = new List<NodePort>();
        private readonly Node.ConnectionType connectionType;

        internal NodePort(string fieldName, Node node, bool isInput, Node.ConnectionType connectionType)
        {
            this.fieldName = fieldName;
            this.node = node;
            IsInput = isInput;
            this.connectionType = connectionType;
        }

        public string fieldName { get; }
        public Node node { get; }
        public bool IsInput { get; }
        public bool IsOutput => !IsInput;
        public int ConnectionCount => connections.Count;

        /// <summary>The port at the other end of the i-th connection.</summary>
        public NodePort GetConnection(int i) => connections[i];

        /// <summary>An output port's value, computed by its node.</summary>
        public object GetOutputValue() => IsOutput ? node.GetValue(this) : null;

        /// <summary>Connects an output to an input, either way round; an Override port drops its old connection.</summary>
        public void Connect(NodePort port)
        {
            if (port == this || port.IsInput == IsInput || connections.Contains(port)) return;
            if (connectionType == Node.ConnectionType.Override) ClearConnections();
            if (port.connectionType == Node.ConnectionType.Override) port.ClearConnections();
            connections.Add(port);
            port.connections.Add(this);
        }

        public void ClearConnections()
        {
            foreach (var other in connections) other.connections.Remove(this);
            connections.Clear();
        }
    }
}
