using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Lorvezo.MemoryManagement
{
    /// <summary>
    /// Copies of templates under one parent, kept per template: a released copy is deactivated and
    /// handed out again, first released first, by the next Pop of its template, so a reload refills
    /// the same copies in the same order.
    /// </summary>
    public class HashedPool<T> where T : Component
    {
        readonly Transform parent;
        readonly Dictionary<T, List<T>> live = new Dictionary<T, List<T>>();
        readonly Dictionary<T, Queue<T>> released = new Dictionary<T, Queue<T>>();

        public HashedPool(Transform parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// A released copy of the template, else a new one; the caller activates it.
        /// </summary>
        public T Pop(T template)
        {
            var instance = Released(template).Count > 0 ? Released(template).Dequeue() : Object.Instantiate(template, parent);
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
                Released(template).Enqueue(instance);
            }

            Live(template).Clear();
        }

        public void ReleaseAll() => live.Keys.ToList().ForEach(ReleaseFrom);

        List<T> Live(T template) => live.TryGetValue(template, out var list) ? list : live[template] = new List<T>();

        Queue<T> Released(T template) => released.TryGetValue(template, out var queue) ? queue : released[template] = new Queue<T>();
    }
}
