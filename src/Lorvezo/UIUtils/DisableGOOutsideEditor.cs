/*
 * In Start, deactivates its own GameObject unless the app runs inside the editor.
 */
using UnityEngine;

namespace Lorvezo.UIUtils
{
    public class DisableGOOutsideEditor : MonoBehaviour
    {
        void Start()
        {
            if (!Application.isEditor) gameObject.SetActive(false);
        }
    }
}
