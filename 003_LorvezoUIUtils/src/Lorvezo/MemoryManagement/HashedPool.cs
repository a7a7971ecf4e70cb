using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Lorvezo.MemoryManagement
{
    /// <summary>
    /// Copies of templates under one parent, kept per template: a released copy is deactivated and
    /// handed out again by the next Pop of its template.
    /// </summary>
    public class HashedPool<T> where T : Component
    {
        readonly Transform parent;
        readonly Dictionary<T, List<T>> live = new Dictionary<T, List<T>>();
        readonly Dictionary<T, Stack<T>> released = new Dictionary<T, Stack<T>>();

        public HashedPool(Transform parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// A released copy of the template, else a new one; the caller activates it.
        /// </summary>
        public T Pop(T template)
        {
            var instance = Released(template).Count > 0 ? Released(template).Pop() : Object.Instantiate(template, parent);
            Live(template).Add(instance);
            return instance;
        }

        /// <summary>
        /// The live copies of the template, in pop order.
        /// </summary>
        public ReadOnlyCollection<T> Iter(T template) => Live(template).AsReadOnly();

        public void ReleaseFrom(T template)
        {
            foreach (var instance in Live(template))
            {
                instance.gameObject.SetActive(false);
                Released(template).Push(instance);
            }

            Live(template).Clear();
        }

        public void ReleaseAll() => live.Keys.ToList().ForEach(ReleaseFrom);

        List<T> Live(T template) => live.TryGetValue(template, out var list) ? list : live[template] = new List<T>();

        Stack<T> Released(T template) => released.TryGetValue(template, out var stack) ? stack : released[template] = new Stack<T>();
    }
}
