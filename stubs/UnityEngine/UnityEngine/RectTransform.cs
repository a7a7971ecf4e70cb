// Stand-in for Unity's Rect, RectTransform and Sprite.
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
    }

    /// <summary>A transform with a size; its rect is centred on the pivot.</summary>
    public class RectTransform : Transform
    {
        [field: SerializeField] public Vector2 sizeDelta { get; set; }
        [field: SerializeField] public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }

    /// <summary>A screen-space overlay canvas: its RectTransforms are laid out in screen pixels.</summary>
    public class Canvas : Behaviour
    {
        [field: SerializeField] public float scaleFactor { get; set; } = 1f;
    }

    /// <summary>Missing art: a sprite is a blank placeholder known by its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }
}
