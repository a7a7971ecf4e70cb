using System;

namespace Lorvezo.Primitives.Events
{
    /// <summary>
    /// Event channel that hands a value to its listeners.
    /// </summary>
    public class SharedEvent<T> : SharedEvent
    {
        private Action<T> valueListeners;

        public void Invoke(T value) => valueListeners?.Invoke(value);

        public void AddListener(Action<T> listener) => valueListeners += listener;
    }
}
