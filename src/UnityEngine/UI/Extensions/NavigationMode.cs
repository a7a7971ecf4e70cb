/*
 * Enum choosing automatic or manual navigation; it holds no logic.
 */
namespace UnityEngine.UI.Extensions
{
    public enum NavigationMode
    {
        Auto,
        Manual
    }
}
