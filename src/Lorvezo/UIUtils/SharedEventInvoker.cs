/*
 * Invokes every configured SharedEvent whose entry key matches a requested string, unless that
 * string is listed in the ignore list. Entries are checked in Inspector list order.
 */
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.Primitives.Events;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lorvezo.UIUtils
{
    [System.Serializable]
    public class SharedEventInvokerEntry
    {
        [SerializeField, NonEmpty]
        private string key = string.Empty;
        [SerializeField, NonNull]
        private SharedEvent value;

        public string Key => key;
        public SharedEvent Value => value;
    }

    public class SharedEventInvoker : MonoBehaviour
    {
        [SerializeField]
        private List<string> ignore = new List<string>();
        [SerializeField]
        private List<SharedEventInvokerEntry> events = new List<SharedEventInvokerEntry>();

        public void InvokeEventByKey(string key)
        {
            // The ignore check runs before the lookup, so an ignored key fires nothing even when
            // entries match it.
            if (ignore.Contains(key)) return;

            // String.Equals is ordinal and case-sensitive. Duplicate keys fire each of their
            // events, and an unknown key does nothing.
            events
                .Where(e => e.Key.Equals(key))
                .ForEach(e =>
                {
                    e.Value.Invoke();
                });
        }

        private void OnValidate()
        {
            events
                .ValidateNonEmpty();
        }
    }
}
