/*
 * Base for components that rebuild with Reload and clear with an optional Reset override. Both are
 * also offered in the inspector context menu.
 */
using UnityEngine;

namespace Lorvezo.UIUtils
{
    public abstract class AReloadable : MonoBehaviour
    {
        public abstract void Reload();

        [ContextMenu(nameof(Reload))]
        void ReloadContextMenu()
        {
            Reload();
        }

        [ContextMenu(nameof(Reset))]
        void ResetContextMenu()
        {
            Reset();
        }

        public virtual void Reset() { }
    }
}
