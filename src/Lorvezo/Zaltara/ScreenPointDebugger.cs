/*
 * Small camera and screen helpers: a fullscreen toggle, and a component that turns to face the
 * main camera about the vertical axis. A third, debugging component has context-menu commands that
 * log corner positions, screen and canvas sizes, and whether one RectTransform lies inside
 * another.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.ScriptableObjects;
using UnityEngine;

namespace Lorvezo.Zaltara
{
    public class ToggleFullscreen : MonoBehaviour
    {
        public void Toggle()
        {
            // Going fullscreen also sets the display's current resolution; leaving fullscreen
            // keeps whatever resolution is set.
            if (Screen.fullScreen == false)
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            else
                Screen.fullScreen = false;
        }
    }
}

namespace Lorvezo.UIUtils
{
    public class LookAtCamera : MonoBehaviour
    {
        [System.NonSerialized]
        private Camera camera = null!;
        [System.NonSerialized]
        private Vector3 up;
        [System.NonSerialized]
        private Vector3 original;

        void Start()
        {
            camera = Camera.main;
            up = transform.up;
            original = transform.rotation.eulerAngles;
        }

        void Update()
        {
            // If there was no main camera at Start, the object is never rotated.
            if (camera != null)
            {
                // The target uses this object's own height, so LookAt only turns it about the
                // vertical axis.
                Vector3 targetPosition = new(camera.transform.position.x, transform.position.y, camera.transform.position.z);
                transform.LookAt(targetPosition);
                // Reapplies the starting Euler angles as a local offset on top of the look
                // direction every frame.
                transform.Rotate(original);
            }
        }
    }

    public class ScreenPointDebugger : MonoBehaviour
    {
        [SerializeField, NonNull]
        private RectTransform rectTransform = null!;

        [SerializeField, NonNull]
        private RectTransform viewport = null!;

        [SerializeField, NonNull]
        private Camera cam = null!;

        [ContextMenu("Debug")]
        private void DebugScreenPoint()
        {
            var v = new Vector3[4];
            rectTransform.GetWorldCorners(v);
            Debug.Log(v[0]);
            Debug.Log(cam.WorldToScreenPoint(v[0]));
            Debug.Log(cam.WorldToScreenPoint(v[0] / FindObjectOfType<Canvas>().scaleFactor));
            // Logs the corner divided by the canvas scale before projection and after it, so the
            // two orders can be compared.
            Debug.Log(cam.WorldToScreenPoint(v[0]) / FindObjectOfType<Canvas>().scaleFactor);
        }

        [ContextMenu("Screensize")]
        private void Screensize()
        {
            Debug.Log(new System.Numerics.Vector2(Screen.width, Screen.height));
        }

        [ContextMenu("CanvasScale")]
        private void CanvasScale()
        {
            Debug.Log(FindObjectOfType<Canvas>().scaleFactor);
        }

        [ContextMenu("CanvasSize")]
        private void CanvasSize()
        {
            var v = new Vector3[4];
            FindObjectOfType<Canvas>().GetComponent<RectTransform>().GetWorldCorners(v);
            Debug.Log(v[0]);
            Debug.Log(v[1]);
            Debug.Log(v[2]);
            Debug.Log(v[3]);
        }

        [ContextMenu("Contains")]
        private void Contains()
        {
            Debug.Log(RectContainsAnother(viewport, rectTransform));
        }

        private static bool RectContainsAnother(RectTransform rct, RectTransform another)
        {
            Vector3[] v1 = new Vector3[4];
            rct.GetWorldCorners(v1);
            Vector3[] v2 = new Vector3[4];
            another.GetWorldCorners(v2);

            // GetWorldCorners puts bottom-left at index 0 and top-right at index 2. Only world x
            // and y are compared, z is ignored, and shared edges count as inside.
            return v2[0].x >= v1[0].x && v2[2].x <= v1[2].x
                && v2[0].y >= v1[0].y && v2[2].y <= v1[2].y;
        }
    }
}
