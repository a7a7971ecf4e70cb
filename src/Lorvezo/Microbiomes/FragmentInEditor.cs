/*
 * Design-time updater for the FragmentView that RequireComponent keeps on this object.
 */
using UnityEngine;

using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    [RequireComponent(typeof(FragmentView))]
    public class FragmentInEditor : ViewUpdaterAtDesignTime<FragmentView>
    {
    }
}
