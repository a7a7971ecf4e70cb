// Stand-in for xNode's NodeGraph: a graph asset holding its nodes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        /// <summary>
        /// Adds a node as the editor does while the graph is authored: its ports exist, but it is
        /// enabled (and so initialised) only when the graph is loaded.
        /// </summary>
        public T AddNode<T>() where T : Node
        {
            var node = (T)Activator.CreateInstance(typeof(T), true);
            node.graph = this;
            Serialized.FillDefaults(node);
            node.UpdatePorts();
            nodes.Add(node);
            return node;
        }

        /// <summary>Stand-in only: what Unity does when it loads the graph asset; each node is enabled in order.</summary>
        public void Load()
        {
            foreach (var node in nodes)
            {
                EngineLoop.Send(node, "Awake");
                EngineLoop.Send(node, "OnEnable");
            }
        }
    }
}
