/*
 * Enum of three movement modes: unrestricted, elastic and clamped.
 */
namespace UnityEngine.UI.Extensions
{
    public enum MovementType
    {
        Unrestricted,
        Elastic,
        Clamped
    }
}
