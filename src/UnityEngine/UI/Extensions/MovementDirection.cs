/*
 * Enum of the four directions: left, right, up and down.
 */
namespace UnityEngine.UI.Extensions
{
    public enum MovementDirection
    {
        Left,
        Right,
        Up,
        Down

    }
}
