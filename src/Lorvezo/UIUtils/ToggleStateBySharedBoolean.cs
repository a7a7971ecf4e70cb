/*
 * Mirrors a dynamic boolean onto a UI toggle. Reload copies its value and Reset turns the toggle
 * off, both without notifying, so the toggle's onValueChanged listeners do not fire.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.UIUtils
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleStateBySharedBoolean : AReloadable
    {
        [SerializeField, NonNull] DynamicBoolean audioEnabled;
        [SerializeField, NonNull] Toggle toggle;

        public override void Reload()
        {
            toggle.SetIsOnWithoutNotify(audioEnabled.Value);
        }

        public override void Reset()
        {
            toggle.SetIsOnWithoutNotify(false);
        }
    }
}
