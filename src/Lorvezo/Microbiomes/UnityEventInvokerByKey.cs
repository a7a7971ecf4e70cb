/*
 * Stores inspector-set key and UnityEvent pairs and invokes every event whose key equals the given
 * string, using an ordinal, case-sensitive match. Duplicate keys all fire, and an unmatched key
 * does nothing. OnValidate runs ValidateNonEmpty over the entries when they are edited.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [System.Serializable]
    public class UnityEventInvokerByKeyEntry
    {
        [SerializeField, NonEmpty] private string key = string.Empty;
        [SerializeField, NonNull] private UnityEngine.Events.UnityEvent unityEvent = new();

        public string Key => key;
        public UnityEngine.Events.UnityEvent UnityEvent => unityEvent;
    }
    
    public class UnityEventInvokerByKey : MonoBehaviour
    {
        [SerializeField]
        private List<UnityEventInvokerByKeyEntry> events = new();

        public void InvokeEventByKey(string key) => events
            .Where(e => e.Key.Equals(key))
            .ForEach(e => e.UnityEvent.Invoke());

        private void OnValidate()
            => events.ValidateNonEmpty();
    }
}
