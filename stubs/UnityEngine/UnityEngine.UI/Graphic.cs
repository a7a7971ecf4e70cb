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
}
