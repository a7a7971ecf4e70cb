/*
 * Contract exposing settable selected and preSelected flags plus the item's Transform.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public interface IBoxSelectable
    {
        bool selected { get; set; }
        bool preSelected { get; set; }
        Transform transform { get; }
    }
}
