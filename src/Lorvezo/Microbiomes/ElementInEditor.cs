/*
 * Design-time updater for the ElementView that RequireComponent keeps on this object.
 */
using UnityEngine;

using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    [RequireComponent(typeof(ElementView))]
    public class ElementInEditor : ViewUpdaterAtDesignTime<ElementView>
    {
    }
}
