// Stand-in for Unity's UnityEngine.Events: the host adds listeners as a scene file's persistent calls would.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Calls every listener in the order added; one added or removed meanwhile takes effect next time.</summary>
        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}
