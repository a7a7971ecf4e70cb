/*
 * Enum of the two scroll axes, vertical and horizontal; no logic.
 */
namespace UnityEngine.UI.Extensions
{
    public enum ScrollDirection
    {
        Vertical,
        Horizontal
    }
}
