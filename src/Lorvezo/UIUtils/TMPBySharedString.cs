/*
 * Mirrors a SharedObservableString into a TextMeshPro label, writing each new value while this
 * component is enabled.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Primitives.Variables;
using TMPro;
using UnityEngine;

namespace Lorvezo.UIUtils
{
    public class TMPBySharedString : MonoBehaviour
    {
        [SerializeField, NonNull]
        private TextMeshProUGUI text;
        [SerializeField, NonNull]
        private SharedObservableString sharedObservableString;

        /// <summary>
        /// The text is not set here, so the label keeps its old text until the next change.
        /// </summary>
        private void OnEnable()
        {
            sharedObservableString.OnChange += Reload;
        }

        private void OnDisable()
        {
            sharedObservableString.OnChange -= Reload;
        }

        private void Reload(string value)
        {
            text.text = value;
        }
    }
}
