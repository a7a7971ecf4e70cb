/*
 * Two small components: one shows or hides a panel by platform at start, and the other quits the
 * application and raises a configurable event when it quits.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Lorvezo.UIUtils
{
    public class HideOnMobile : MonoBehaviour
    {
        [SerializeField, Internal.NonNull.NonNull]
        private Panels.Panel panel = null!;

        private void Start()
        {
            // On console platforms the panel is left in its current state.
            if (Application.isMobilePlatform)
                panel.Close();
            else if (!Application.isConsolePlatform)
                panel.Open();
        }
    }

    public class QuitApp : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent? onApplicationQuit;

        public void Quit()
        {
            Application.Quit();
        }

        private void OnApplicationQuit()
        {
            onApplicationQuit?.Invoke();
        }
    }
}
