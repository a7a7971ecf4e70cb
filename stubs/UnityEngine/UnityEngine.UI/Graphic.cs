// Stand-in for uGUI's graphics and controls: they hold the state the code sets and reads; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = new Color(1f, 1f, 1f);
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class Toggle : MonoBehaviour
    {
        [field: SerializeField] public bool isOn { get; private set; }

        public void SetIsOnWithoutNotify(bool value) => isOn = value;
    }

    public class Selectable : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    /// <summary>A click delivered through the event system invokes onClick while the button is interactable.</summary>
    public class Button : Selectable, EventSystems.IPointerClickHandler
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();

        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class ScrollRect : MonoBehaviour
    {
    }
}
