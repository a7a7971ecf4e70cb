/*
 * TileView specialization of the design-time base, with no members of its own.
 */
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class TileInEditor : ViewUpdaterAtDesignTime<TileView>
    {
    }
}
