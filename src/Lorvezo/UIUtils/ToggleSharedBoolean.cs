/*
 * Toggle flips a shared boolean by writing back the negation of its current value, so false
 * becomes true.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Primitives.Variables;
using UnityEngine;

namespace Lorvezo.UIUtils
{
    public class ToggleSharedBoolean : MonoBehaviour
    {
        [SerializeField, NonNull] SharedBoolean sharedBoolean;

        public void Toggle()
        {
            sharedBoolean.Value = !sharedBoolean.Value;
        }
    }
}
