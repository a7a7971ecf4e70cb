/*
 * Design-time updater for the LevelView that RequireComponent keeps on this object.
 */
using UnityEngine;

using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    [RequireComponent(typeof(LevelView))]
    public class LevelInEditor : ViewUpdaterAtDesignTime<LevelView>
    {
    }
}
