/*
 * Enum choosing between ArraySort and Linq searching; no logic here.
 */
namespace UnityEngine.UI.Extensions
{
    //------------------------------
    // AutoCompleteSearchType
    //------------------------------
    public enum AutoCompleteSearchType
    {
        ArraySort,
        Linq
    }
}
