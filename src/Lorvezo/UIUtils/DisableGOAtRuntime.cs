/*
 * Deactivates its own GameObject in Start, so it is hidden once play begins.
 */
using UnityEngine;

namespace Lorvezo.UIUtils
{
    public class DisableGOAtRuntime : MonoBehaviour
    {
        void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
