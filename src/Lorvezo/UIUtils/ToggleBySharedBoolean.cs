using Lorvezo.Primitives.Variables;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.UIUtils
{
    public class ToggleBySharedBoolean : MonoBehaviour
    {
        [SerializeField]
        private SharedBoolean sharedBoolean;
        [SerializeField]
        private Toggle toggle;

        /// <summary>
        /// SetIsOnWithoutNotify copies the value without firing the Toggle's onValueChanged
        /// listeners.
        /// </summary>
        public void Reload ()
        {
            toggle.SetIsOnWithoutNotify(sharedBoolean.Value);
        }
    }
}
